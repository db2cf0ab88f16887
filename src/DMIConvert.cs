namespace DMI
{
    using System;
    using System.Globalization;
    using System.Text;

    public static class DMIConvert
    {
        /// <summary>
        /// Each character's code as two upper case hex digits: "ab" gives "61 62" with spaces, "6162" without.
        /// </summary>
        public static string AsciiStringToHexaString(string text, bool separateBySpace)
        {
            return CharCodesToString(text, "X2", separateBySpace);
        }

        /// <summary>
        /// Each character's code in decimal: "ab" gives "97 98" with spaces, "9798" without.
        /// </summary>
        public static string AsciiStringToDecimalString(string text, bool separateBySpace)
        {
            return CharCodesToString(text, "D", separateBySpace);
        }

        /// <summary>
        /// The reverse of AsciiStringToHexaString without spaces: "6162" gives "ab".
        /// Text that is not whole pairs of hex digits throws.
        /// </summary>
        public static string HexaStringToAsciiString(string hexa)
        {
            if (hexa.Length % 2 != 0)
            {
                throw new FormatException("nombre impair de chiffres hexa : " + hexa);
            }

            StringBuilder ascii = new StringBuilder();
            for (int i = 0; i < hexa.Length; i += 2)
            {
                ascii.Append((char)Byte.Parse(hexa.Substring(i, 2), NumberStyles.AllowHexSpecifier));
            }
            return ascii.ToString();
        }

        public static int HexToDec(string hexa)
        {
            return Int32.Parse(hexa, NumberStyles.AllowHexSpecifier);
        }

        public static long HexToDec64(string hexa)
        {
            return Int64.Parse(hexa, NumberStyles.AllowHexSpecifier);
        }

        private static string CharCodesToString(string text, string format, bool separateBySpace)
        {
            string[] codes = new string[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                codes[i] = ((int)text[i]).ToString(format);
            }
            return String.Join(separateBySpace ? " " : "", codes);
        }
    }
}
