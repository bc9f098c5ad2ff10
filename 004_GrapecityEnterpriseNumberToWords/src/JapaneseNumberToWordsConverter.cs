/*
 * Spells a double in Japanese formal numerals. Fraction digits, '.', the integer words and '-' are
 * reversed once and joined without separators. Integer digits come from
 * NumberFormatNumberGroup.ParseMany, ones place first, and non-zero runs take place words from
 * _ranks. FormatterCultureHelper.WriteLongUnit places 萬 and 億 once per section, and zero runs
 * write nothing. Integers of more than 13 digits raise NotSupportedException.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     日语大写 数字转换器。
    /// </summary>
    class JapaneseNumberToWordsConverter : INumberToWordsConverter
    {
        private static readonly string[] _units = new[] { "〇", "壱", "弐", "参", "四", "伍", "六", "七", "八", "九" };
        private static readonly string[] _ranks = new[] { "拾", "百", "阡", "萬", "億" };

        public string Convert(double number)
        {
            double number0 = double.Parse(Math.Abs(number).ToString("G15"));
            long num = (long)Math.Truncate(number0);

            var temp = NumberFormatNumberAnalysis
                .GetDecimalPartDigits(number0)
                .Select(digit => _units[digit])
                .ToList();

            if (temp.Any())
                temp.Add(".");

            temp.AddRange(InternalConvert(num));

            if (number < 0)
                temp.Add("-");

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
                        case NumberFormatNumberGroupKind.Zero:
                            // Zero runs are silent, so 1001 gives 壱阡壱 with no zero marker; only a
                            // one-digit list writes 〇 here.
                            if (digits.Count == 1)
                                ret.Add(_units[0]);
                            break;
                        case NumberFormatNumberGroupKind.IsNaN:
                            // unexpected
                            break;
                        case NumberFormatNumberGroupKind.NonZero:
                            for (var index = group.StartIndex; index <= group.EndIndex; index++)
                                switch (index)
                                {
                                    case 0:
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 1:
                                    case 2:
                                    case 3:
                                    case 4:
                                        // Indices 1–4 take 拾, 百, 阡, 萬 straight from the table; the
                                        // digit is added after its word and lands before it once
                                        // reversed.
                                        ret.Add(_ranks[index - 1]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 5:
                                    case 6:
                                    case 7:
                                        // In the 萬 section, indices 5–7, 萬 is written only at the
                                        // section's lowest non-zero digit; 100001 gives 壱拾萬壱.
                                        if (FormatterCultureHelper.WriteLongUnit(digits, index, 4))
                                            ret.Add(_ranks[3]); // 萬
                                        ret.Add(_ranks[index - 5]);
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 8:
                                        // 億 is written without a check here, since a digit in the
                                        // 億 place is itself the lowest of its section.
                                        ret.Add(_ranks[4]); // 億
                                        ret.Add(_units[digits[index]]);
                                        break;
                                    case 9:
                                    case 10:
                                    case 11:
                                    case 12:
                                        // Indices 9–12 reuse 拾, 百, 阡, 萬 after 億, written only when
                                        // digits 8 up to this one are zero; 1000000000 gives 壱拾億.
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
