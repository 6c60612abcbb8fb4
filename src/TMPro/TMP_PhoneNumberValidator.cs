/*
 * An input validator that accepts only digits and builds the text into the shape "(555) 555-5555",
 * inserting punctuation as the length requires. Each digit is appended at the end of the current
 * text, never at pos, and pos is set to just after what was added.
 */
using UnityEngine;

namespace TMPro {
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {

        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every keystroke that reaches the validator.
            Debug.Log("Trying to validate...");
            // Check for valid characters and if NOT return 0
            if (ch < '0' || ch > '9') return (char)0;

            // Determine the current length of the string.
            int length = text.Length;

            // Format input as a phone number as follows: (555) 555-5555
            for (int i = 0; i < length + 1; i++)
            {
                // Every case up to the current length runs and sets pos, but only the case whose
                // index equals the length appends, so the last case run decides the final pos.
                switch (i)
                {
                    case 0:
                        // Adding a number to empty string
                        if (i == length) text = "(" + ch;
                        // Trace: empty text and '5' give "(5" with pos 2; the next digit gives
                        // "(55" with pos 3.
                        pos = 2;
                        break;
                    case 1:
                        // Adding a second number to the string
                        if (i == length) text += ch;
                        pos = 2;
                        break;
                    case 2:
                        // Adding a third number to the string
                        if (i == length) text += ch;
                        pos = 3;
                        break;
                    case 3:
                        // Adding a fourth number to the string
                        if (i == length) text += ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // Adding a fifth number to the string
                        if (i == length) text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        // Adding a sixth number to the string
                        if (i == length) text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        // Adding a seventh number to the string
                        if (i == length) text += ch;
                        pos = 7;
                        break;
                    case 7:
                        // Adding an eighth number to the string
                        if (i == length) text += ch;
                        pos = 8;
                        break;
                    case 8:
                        // Adding a nineth number to the string
                        if (i == length) text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        // Adding a tenth number to the string
                        if (i == length) text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        // Adding a eleventh number to the string
                        if (i == length) text += ch;
                        pos = 11;
                        break;
                    case 11:
                        // Adding a twelth number to the string
                        if (i == length) text += ch;
                        pos = 12;
                        break;
                    case 12:
                        // Adding a thirteenth number to the string
                        if (i == length) text += ch;
                        pos = 13;
                        break;
                    case 13:
                        // Adding a fourteenth number to the string
                        if (i == length) text += ch;
                        pos = 14;
                        break;
                }
            }
            // At length 14 or more, no case appends, so the text stays unchanged, pos ends at 14
            // and the digit is still returned.
            return ch;
        }
    }
}
