using System.Globalization;
using System.Text;

/// <summary>
/// Number, time and text formatting for the UI.
/// </summary>
public static class MathHelper
{
    /// <summary>
    /// Groups thousands with commas, e.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string GetStringWithComma(int number)
    {
        return number.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "mm:ss", or "h:mm:ss" from an hour on, e.g. 75 gives "01:15" and 3725 gives "1:02:05".
    /// </summary>
    public static string GetTimeString(int seconds)
    {
        int hours = seconds / 3600;
        int minutes = seconds / 60 % 60;
        if (hours > 0)
            return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds % 60);
        return string.Format("{0:00}:{1:00}", minutes, seconds % 60);
    }

    /// <summary>
    /// Breaks the text at spaces into lines of at most lettersPerLine letters; a longer word
    /// keeps a line of its own.
    /// </summary>
    public static string BreakIntoLines(string text, int lettersPerLine)
    {
        StringBuilder result = new StringBuilder();
        int lineLength = 0;
        foreach (string word in text.Split(' '))
        {
            if (lineLength > 0 && lineLength + 1 + word.Length > lettersPerLine)
            {
                result.Append('\n');
                lineLength = 0;
            }
            else if (lineLength > 0)
            {
                result.Append(' ');
                lineLength++;
            }
            result.Append(word);
            lineLength += word.Length;
        }
        return result.ToString();
    }
}
