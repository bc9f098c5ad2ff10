/*
 * Public entry point: picks a converter from a fixed table keyed by culture name, falling back to
 * English when no culture is given or none matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     为数字提供文本化的表示。
    /// </summary>
    public static class NumberFormatter
    {
        private static readonly IDictionary<string, INumberToWordsConverter> _collectionFormatters = new Dictionary<string, INumberToWordsConverter>
        {
            { "en", new EnglishNumberToWordsConverter() },
            { "zh-CN", new ChineseNumberToWordsConverter() },
            { "ja", new JapaneseNumberToWordsConverter() },
            { "pl", new PolishNumberToWordsConverter() }
        };

        /// <summary>
        /// Depends on _collectionFormatters being initialized first, which static field order in
        /// this class guarantees.
        /// </summary>
        private static readonly INumberToWordsConverter _defaultFormatters = _collectionFormatters["en"];

        /// <summary>
        /// 在由 <paramref name="culture"/> 指定的区域性格式中，用相应的大写数字替换此实例中数字的数字表示法。
        /// <para>如果未指定由 <paramref name="culture"/> 指定的区域性格式的数字表示，则默认使用英语数字表达式。</para>
        /// </summary>
        /// <param name="number">要转换的数字</param>
        /// <param name="culture">一个提供区域性特定的格式设置信息的对象。</param>
        /// <returns>此实例中数字的字符串表示形式。</returns>
        /// <exception cref="ArgumentException">指定的数字超出了范围</exception>
        public static string NumberToWords(double number, CultureInfo culture = null)
        {
            // NaN and infinities are refused here; finite values go to the converter unchecked.
            if (double.IsNaN(number) || double.IsInfinity(number))
                throw new ArgumentException("number");

            var converter = culture != null
                ? FindFormatters(culture)
                : _defaultFormatters;
            return converter.Convert(number);
        }

        private static INumberToWordsConverter FindFormatters(CultureInfo culture)
        {
            var temp = culture;
            // Walks up the parent chain until a name matches: en-US resolves through en. The
            // invariant culture has an empty name and ends the walk, so a chain that never meets a
            // table key falls back to English.
            while (!string.IsNullOrEmpty(temp?.Name))
            {
                if (_collectionFormatters.TryGetValue(temp.Name, out var ret))
                    return ret;

                temp = temp.Parent;
            }

            return _defaultFormatters;
        }
    }
}
