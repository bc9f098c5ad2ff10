/*
 * Spells a double in Chinese capital numerals. Fraction digits, 点, the integer words and a '-' are
 * collected lowest-first, then reversed once and joined with no separator.
 * NumberFormatNumberGroup.ParseMany cuts the integer part into runs of zero and non-zero digits,
 * indexed from the ones place. Non-zero digits take place words from _ranks, and
 * FormatterCultureHelper.WriteLongUnit decides where the 万 and 亿 section words fall. Each interior
 * zero run becomes one 零, and integers longer than 13 digits raise NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     中文大写 数字转换器。
    /// </summary>
    class ChineseNumberToWordsConverter : INumberToWordsConverter
    {
        private static readonly string[] _units = new[] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
        /// <summary>
        /// Position 3 is the 万 section word and position 4 the 亿 section word; InternalConvert
        /// reaches the others with offsets such as index - 5 and index - 9.
        /// </summary>
        private static readonly string[] _ranks = new[] { "拾", "佰", "仟", "万", "亿" };

        public string Convert(double number)
        {
            // Rounding through a 15-significant-digit string drops binary noise: 0.1 + 0.2 becomes
            // 0.3 here, not 0.30000000000000004.
            double number0 = double.Parse(Math.Abs(number).ToString("G15"));
            long num = (long)Math.Truncate(number0);

            var temp = NumberFormatNumberAnalysis
                .GetDecimalPartDigits(number0)
                .Select(digit => _units[digit])
                .ToList();

            if (temp.Any())
                temp.Add("点");

            temp.AddRange(InternalConvert(num));

            if (number < 0)
                temp.Add("-");

            // Puts the list into reading order: for -23.5 the list 伍, 点, 叁, 拾, 贰, - becomes
            // -贰拾叁点伍.
            temp.Reverse();
            return string.Join("", temp.ToArray());
        }

        private IList<string> InternalConvert(double number)
        {
            var ret = new List<string>();

            if (number >= 0 && number < 1)
            {
                ret.Add(_units[0]);
            }
            else
            {
                foreach (var group in NumberFormatNumberGroup.ParseMany(number, out var digits))
                {
                    switch (group.Kind)
                    {
                        case NumberFormatNumberGroupKind.Unknown:
                            // unexpected
                            throw new InvalidOperationException();
                        // One 零 is written per interior run of zeros, however long, so 1001 gives
                        // 壹仟零壹; a run at the ones end has been relabelled IsNaN and writes
                        // nothing.
                        case NumberFormatNumberGroupKind.Zero:
                            ret.Add(_units[0]);
                            break;
                        case NumberFormatNumberGroupKind.IsNaN:
                            // unexpected
                            break;
                        case NumberFormatNumberGroupKind.NonZero:
                            // Each place word is added before its digit, so after the final
                            // reversal the digit comes first: 23 builds 叁, 拾, 贰.
                            for (var index = group.StartIndex; index <= group.EndIndex; index++)
                                switch (index)
                                {
                                    case 0:
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 1:
                                        ret.Add(_ranks[index - 1]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 2:
                                    case 3:
                                    case 4:
                                        ret.Add(_ranks[index - 1]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 5:
                                        // Writes 万 here only when the 万 place itself is zero,
                                        // because a non-zero digit there already wrote it under
                                        // case 4; 100000 gives 壹拾万.
                                        if (digits[4] == 0)
                                            ret.Add(_ranks[3]); // 万
                                        ret.Add(_ranks[index - 5]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 6:
                                    case 7:
                                        // True only when every digit from the 万 place up to this
                                        // one is zero, so 万 is written once per section: 3000000
                                        // gives 叁佰万.
                                        if (FormatterCultureHelper.WriteLongUnit(digits, index, 4))
                                            ret.Add(_ranks[3]); // 万
                                        ret.Add(_ranks[index - 5]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 8:
                                        ret.Add(_ranks[4]); // 亿
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 9:
                                        if (digits[8] == 0)
                                            ret.Add(_ranks[4]); // 亿
                                        ret.Add(_ranks[index - 9]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 10:
                                    case 11:
                                    case 12:
                                        if (FormatterCultureHelper.WriteLongUnit(digits, index, 8))
                                            ret.Add(_ranks[4]);
                                        ret.Add(_ranks[index - 9]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    default:
                                        throw new NotSupportedException();
                                }
                            break;
                    }
                }
            }
            return ret;
        }
    }
}
