// Stand-in for the ArabicSupport plugin's ArabicFixer: shapes Persian/Arabic text for a left-to-right
// renderer (joining forms from Arabic Presentation Forms-A/B, lam-alef ligatures) and lays each line
// out right to left, keeping runs of Latin letters and digits in their own order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // letter → (isolated presentation form; then final, initial, medial follow it) and joining type:
        // D joins both sides, R joins only the letter before it, U joins none, C (tatweel) joins both, no forms
        static readonly Dictionary<char, (int form, char type)> letters = Letters();

        static Dictionary<char, (int form, char type)> Letters()
        {
            var d = new Dictionary<char, (int form, char type)>();
            const string types = "URRRRDRDRDDDDDRRRRDDDDDDDDXXXXXCDDDDDDDRRD"; // U+0621..U+064A, in Forms-B order
            int form = 0xFE80;
            for (int i = 0; i < types.Length; i++)
            {
                char t = types[i];
                if (t == 'X') continue;
                d[(char)(0x621 + i)] = (t == 'C' ? 0x640 : form, t);
                form += t == 'D' ? 4 : t == 'R' ? 2 : t == 'U' ? 1 : 0;
            }
            d['\u067E'] = (0xFB56, 'D'); d['\u0686'] = (0xFB7A, 'D'); d['\u0698'] = (0xFB8A, 'R');
            d['\u06A9'] = (0xFB8E, 'D'); d['\u06AF'] = (0xFB92, 'D'); d['\u06CC'] = (0xFBFC, 'D');
            return d;
        }

        static bool IsMark(char c) { return c >= '\u064B' && c <= '\u0652' || c == '\u0670'; }

        static char Type(string s, int i)
        {
            (int form, char type) l;
            return i >= 0 && i < s.Length && letters.TryGetValue(s[i], out l) ? l.type : 'U';
        }

        static int Near(string s, int i, int step)
        {
            do i += step; while (i >= 0 && i < s.Length && IsMark(s[i]));
            return i;
        }

        static char Dir(char c)
        {
            if (char.IsDigit(c)) return 'L';
            if (c >= '\u0600' && c <= '\u06FF' || c >= '\uFB50' && c <= '\uFEFC') return 'R';
            return char.IsLetter(c) ? 'L' : 'N';
        }

        public static string Fix(string str) { return Fix(str, false, true); }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str)) return str;
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = FixLine(lines[i], showTashkeel, useHinduNumbers);
            return string.Join("\n", lines);
        }

        static string FixLine(string s, bool showTashkeel, bool useHinduNumbers)
        {
            // shape: one display unit (a glyph and its marks) per letter, in logical order
            var units = new List<string>();
            bool arabic = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (IsMark(c))
                {
                    if (showTashkeel && units.Count > 0) units[units.Count - 1] += c;
                    continue;
                }
                if (c == '\u200C') continue;
                if (useHinduNumbers && c >= '0' && c <= '9') c = (char)(c - '0' + 0x06F0);
                (int form, char type) l;
                if (letters.TryGetValue(c, out l))
                {
                    arabic = true;
                    int prev = Near(s, i, -1), next = Near(s, i, 1);
                    bool joinsPrev = l.type != 'U' && "DC".IndexOf(Type(s, prev)) >= 0;
                    int alef = c == '\u0644' && next < s.Length ? "\u0622\u0623\u0625\u0627".IndexOf(s[next]) : -1;
                    if (alef >= 0)
                    {
                        units.Add(((char)(0xFEF5 + 2 * alef + (joinsPrev ? 1 : 0))).ToString());
                        i = next;
                        continue;
                    }
                    bool joinsNext = "DC".IndexOf(l.type) >= 0 && "DRC".IndexOf(Type(s, next)) >= 0;
                    c = (char)(l.form + (l.type == 'C' ? 0 : joinsPrev ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0)));
                }
                units.Add(c.ToString());
            }
            if (!arabic) return s;

            // order: neutrals between two left-to-right units go with them, the rest reads right to left
            int n = units.Count;
            var dir = new char[n];
            for (int i = 0; i < n; i++) dir[i] = Dir(units[i][0]);
            for (int i = 0, j; i < n; i = j)
            {
                for (j = i + 1; dir[i] == 'N' && j < n && dir[j] == 'N'; j++) ;
                if (dir[i] == 'N')
                {
                    char d = i > 0 && j < n && dir[i - 1] == 'L' && dir[j] == 'L' ? 'L' : 'R';
                    for (int k = i; k < j; k++) dir[k] = d;
                }
            }
            const string mirrored = "()[]{}<>«»";
            var sb = new StringBuilder();
            for (int i = n - 1; i >= 0; i--)
            {
                if (dir[i] == 'L')
                {
                    int j = i;
                    while (j > 0 && dir[j - 1] == 'L') j--;
                    for (int k = j; k <= i; k++) sb.Append(units[k]);
                    i = j;
                    continue;
                }
                int m = mirrored.IndexOf(units[i][0]);
                sb.Append(m < 0 ? units[i] : mirrored[m ^ 1] + units[i].Substring(1));
            }
            return sb.ToString();
        }
    }
}
