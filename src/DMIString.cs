namespace DMI
{
    using System;

    public static class DMIString
    {
        /// <summary>
        /// The text with every listed character removed.
        /// </summary>
        public static string RemoveChars(string text, char[] chars)
        {
            return String.Join("", text.Split(chars));
        }
    }
}
