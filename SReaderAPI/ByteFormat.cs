using System;
using System.Collections.Generic;
using System.Text;

namespace SReaderAPI
{
    public static class ByteFormat
    {
        /// <summary>
        /// Create a byte array from all hex character pairs
        /// </summary>
        /// <param name="hex">
        /// Hex string of even length (e.g. "123456")
        /// </param>
        /// <returns>
        /// Byte array containing values of hex parameter
        /// </returns>
        public static Byte[] FromHex(string hex)
        {
            /* default index starts at 0 if 
               hex string is pure 
               and 2 if it starts with 0X */
            int currIndex = 0;
            // The prefix check is case-sensitive on the letter only, so both "0x" and "0X" are
            // skipped. Leading whitespace is not trimmed.
            if (hex.StartsWith("0x") || hex.StartsWith("0X"))
                currIndex = 2;

            // Integer division drops an odd trailing character, so "0x12345" gives two bytes, 0x12
            // and 0x34. A null string throws at StartsWith above.
            Byte[] bytes = new Byte[(hex.Length - currIndex) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                String hexByte = hex.Substring(currIndex + 2 * i, 2);
                // A pair that is not valid hex throws FormatException, and no partial result is
                // returned.
                bytes[i] = Byte.Parse(hexByte, System.Globalization.NumberStyles.HexNumber);
            }

            return bytes;
        }

        /// <summary>
        /// Convert byte array to hex string with default prefix and no separator
        /// </summary>
        /// <param name="bytes">
        /// Byte array
        /// </param>
        /// <returns>
        /// Hex string
        /// </returns>
        public static String ToHex(Byte[] bytes)
        {
            // Produces text such as "0x0AFF", which FromHex accepts back because it skips the
            // prefix.
            return ToHex(bytes, "0x", "");
        }

        /// <summary>
        /// Convert byte array to to hex string starting with specific prefix and between elements with specific separator
        /// </summary>
        /// <param name="bytes">
        /// Byte array
        /// </param>
        /// <param name="prefix">
        /// Prefix
        /// </param>
        /// <param name="separator">
        /// Separator
        /// </param>
        /// <returns>
        /// Hex string
        /// </returns>
        public static String ToHex(Byte[] bytes, string prefix, string separator)
        {
            // A null array returns the literal text "null" instead of throwing; an empty array
            // returns just the prefix.
            if (bytes == null)
                return "null";

            List<String> hexStrings = new List<string>();
            foreach (Byte b in bytes)
            {
                // Two uppercase digits per byte, with a leading zero kept, so 10 becomes "0A".
                hexStrings.Add(b.ToString("X2"));
            }
            return prefix + String.Join(separator, hexStrings.ToArray());
        }

        /// <summary>
        /// Four uppercase digits per word with no prefix or separator, so {0x1, 0xABCD} gives
        /// "0001ABCD". A null array throws.
        /// </summary>
        public static String ToHex(UInt16[] words)
        {
            StringBuilder buf = new StringBuilder(4 * words.Length);
            foreach (UInt16 w in words)
            {
                buf.Append(w.ToString("X4"));
            }
            return buf.ToString();
        }
    }
}
