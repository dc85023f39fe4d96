/*
 * Reverses a key-based character shift: the Base64 input is read as Latin-1 (code page 28591),
 * then a key character is subtracted from each character. DecodeDateTime reads the decoded text as
 * Unix seconds and returns the matching UTC DateTime.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Assets.Dranolio.PanCryptography
{
    public static class PanCryptography
    {
        public static string Decode(string text, string key)
        {
            var modified = string.Empty;
            text = Base64Decode(text);

            for (var i = 0; i < text.Length; i++)
            {
                var textChar = Convert.ToChar(Substr(text, i, 1));
                // The key index runs one behind: i = 0 gives -1, which Substr wraps to the last
                // key character, so with a three-character key the order is 3rd, 1st, 2nd, 3rd,
                // 1st and so on.
                var keyChar = Convert.ToChar(Substr(key, (i % key.Length) - 1, 1));
                // The subtraction wraps within the 16-bit char range when the key character is
                // larger.
                textChar = (char)(textChar - keyChar);
                modified += textChar;
            }

            return modified;
        }

        public static DateTime DecodeDateTime(string text, string key)
        {
            var current = Decode(text, key);
            return UnixTimeStampToDateTime(Convert.ToDouble(current));
        }


        public static string Base64Decode(string data)
        {
            var todecode_byte = Convert.FromBase64String(data);
            return Encoding.GetEncoding(28591).GetString(todecode_byte);
        }

        private static string Substr(string text, int start, int length)
        {
            var result = string.Empty;

            // Negative starts wrap from the end: for "abc", -1 becomes 2.
            while (start < 0)
            {
                start += text.Length;
            }

            // A slice past the end continues from the start: "abc" from 2 with length 2 gives
            // "ca".
            if (start + length > text.Length)
            {
                result = text.Substring(start, text.Length - start) + text.Substring(0, start + length - text.Length);
            }
            else
            {
                result = text.Substring(start, length);
            }

            return result;
        }
        private static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
            return dtDateTime;
        }
    }

}
