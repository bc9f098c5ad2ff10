/*
 * Swaps characters through a fixed substitution table so that text is not kept verbatim. Unprotect
 * reverses Protect, since both directions come from the same one-to-one pairs and other characters
 * are left alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    /// <summary>
    /// 保护机制避免私密内容外泄.
    /// </summary>
    /// <remarks>
    /// 通过一个固定的映射关系字符串配置.
    /// </remarks>
    public static class Protector
    {
        /// <summary>
        /// 字符加密字典.
        /// </summary>
        private static readonly Dictionary<char, char> _encodeDic;

        /// <summary>
        /// 字符解码字典.
        /// </summary>
        private static readonly Dictionary<char, char> _deccodeDic;

        static Protector()
        {
            _encodeDic = new Dictionary<char, char>();
            _deccodeDic = new Dictionary<char, char>();
            // Each table character maps to the one after it, and the last wraps to the first; the
            // decode dictionary holds the reverse pairs. Every character may appear only once,
            // because Dictionary.Add throws on a repeated key.
            char[] charToEncode = "YTtWqfj1xVc9ISpEawJNoHl2dF73PXhD5uz6RvC0kGg8erKOQiLBbMU4AmsnyZ".ToCharArray();
            for (int i = 0; i < charToEncode.Length; i++)
            {
                var key = charToEncode[i];
                var val = charToEncode[i == charToEncode.Length - 1 ? 0 : i + 1];
                _encodeDic.Add(key, val);
                _deccodeDic.Add(val, key);
            }
        }

        public static string Protect(string str)
        {
            // Characters outside the table pass through unchanged, and a null input gives an empty
            // string.
            return null == str ? "" : string.Join("", str.ToCharArray().Select(c => _encodeDic.Keys.Contains(c) ? _encodeDic[c] : c));
        }

        public static string Unprotect(string encodedStr)
        {
            return string.Join("", encodedStr.ToCharArray().Select(c => _deccodeDic.Keys.Contains(c) ? _deccodeDic[c] : c));
        }
    }
}
