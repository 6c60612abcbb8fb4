/*
 * An input validator that accepts only '0' to '9'. A digit is appended to the end of the text, the
 * caret moves on by one and the digit is returned. Any other character returns char 0 and leaves
 * the text unchanged.
 */
using UnityEngine;

namespace TMPro {
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {

        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
