/*
 * Offers two reversible text transforms: a fixed character substitution built once by the static
 * constructor, and Base64 of UTF-8 text wrapped in a marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Grapecity.Enterprise.Server.Utils
{
    public static class  DataProtector
    {
        private static readonly Dictionary<char, char> _encodeDic = new Dictionary<char, char>();
        private static readonly Dictionary<char, char> _deccodeDic = new Dictionary<char, char>();

        static DataProtector()
        {
            string text = @"YTtWqfj1xVc9ISpEawJNoHl2dF73PXhD5uz6RvC0kGg8erKOQiLBbMU4AmsnyZ";

            var chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                var value = chars[i];
                // Each table character maps to the one after it, with the last wrapping to the
                // first; Add throws if a character repeats.
                var key = chars[i == (chars.Length - 1) ? 0 : i + 1];
                _encodeDic.Add(value, key);
                _deccodeDic.Add(key, value);
            }
        }


        public static string Protect(string token)
        {
            // Characters outside the table pass through unchanged, so Unprotect's reverse map
            // restores the input; a null token throws.
            return string.Join("", token.ToCharArray().Select(c => _encodeDic.Keys.Contains(c) ? _encodeDic[c] : c));
        }


        public static string Unprotect(string encodedToken)
        {
            return string.Join("", encodedToken.ToCharArray().Select(c => _deccodeDic.Keys.Contains(c) ? _deccodeDic[c] : c));
        }

        public static string TextDecode(string textInfo)
        {
            // Drops the two-character prefix, then the character TextEncode inserted at index 1;
            // inputs shorter than four characters throw. The decoded text is also URL-decoded.
            string target = textInfo.Substring(2).Remove(1, 1);
            return System.Web.HttpUtility.UrlDecode(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(target)));
        }

        public static string TextEncode(string textInfo)
        {
            if (string.IsNullOrEmpty(textInfo))
            {
                return null;
            }
            string targetBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(textInfo));
            string head = targetBase64[0].ToString();
            string tail = targetBase64.Substring(1);
            // Example: "Hi" gives Base64 "SGk=", so the result is "DPSSGk=".
            return "DP" + head + "S" + tail;
        }
    }
}
