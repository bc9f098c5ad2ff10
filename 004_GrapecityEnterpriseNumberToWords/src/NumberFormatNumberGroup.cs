/*
 * Splits a whole number's digits, ones place first, into alternating runs of zeros and non-zeros.
 * Each run is recorded as a kind plus inclusive start and end indices into the digit list returned
 * through the out parameter. ParseMany walks the digits once as a small state machine. The
 * converters then walk the runs in order, writing place words for NonZero runs and their own zero
 * marker, or nothing, for Zero runs. A zero run at the ones end is relabelled IsNaN so converters
 * can skip it.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     分析数字在相应的 <see cref="T:System.Globalization.NumberFormatInfo" /> 时间段上的表示规则。
    /// </summary>
    class NumberFormatNumberGroup
    {
        /// <summary>
        ///     初始化 <see cref="NumberFormatNumberGroup" /> 类的新实例。
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        public NumberFormatNumberGroup(
            NumberFormatNumberGroupKind kind,
            int startIndex,
            int endIndex)
        {
            Kind = kind;
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        /// <summary>
        ///     获取数字的类型。
        /// </summary>
        public NumberFormatNumberGroupKind Kind { get; set; }

        /// <summary>
        ///     获取起始索引。
        /// </summary>
        public int StartIndex { get; private set; }

        /// <summary>
        ///     获取结束索引。
        /// </summary>
        public int EndIndex { get; private set; }

        /// <summary>
        ///     将指定的整数部分拆解为数字在相应的 <see cref="T:System.Globalization.NumberFormatInfo" /> 时间段上表示的分析器。
        /// </summary>
        /// <param name="value">要分析的值。</param>
        /// <param name="digits">拆解出的数字列表。</param>
        /// <returns>分析结果。</returns>
        public static IReadOnlyList<NumberFormatNumberGroup> ParseMany(double value, out IReadOnlyList<int> digits)
        {
            digits = NumberFormatNumberAnalysis.GetIntegerDigits(value);

            var ret = new List<NumberFormatNumberGroup>();
            var kind = NumberFormatNumberGroupKind.Unknown;
            var start = 0;
            var end = 0;
            var i = 0;
            while (i < digits.Count)
            {
                switch (kind)
                {
                    // The first digit only sets the starting kind; continue re-reads it without
                    // advancing i.
                    case NumberFormatNumberGroupKind.Unknown:
                        kind = digits[i] == 0 ? NumberFormatNumberGroupKind.Zero : NumberFormatNumberGroupKind.NonZero;
                        continue;
                    case NumberFormatNumberGroupKind.Zero:
                        if (digits[i] == 0)
                        {
                            end++;
                        }
                        else
                        {
                            // end stays one past the current digit, so a closed run stores end -
                            // 1. On a change of kind, start and end jump to i and continue
                            // re-reads digit i under the new kind. For example, 1001 gives NonZero
                            // 0–0, Zero 1–2, NonZero 3–3.
                            ret.Add(new NumberFormatNumberGroup(kind, start, end - 1));
                            start = i;
                            end = i;
                            kind = NumberFormatNumberGroupKind.NonZero;
                            continue;
                        }
                        break;
                    case NumberFormatNumberGroupKind.NonZero:
                        if (digits[i] == 0)
                        {
                            ret.Add(new NumberFormatNumberGroup(kind, start, end - 1));
                            start = i;
                            end = i;
                            kind = NumberFormatNumberGroupKind.Zero;
                            continue;
                        }
                        else
                        {
                            end++;
                        }
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                i++;
            }
            // The last run is added with the one-past end, then its EndIndex is set to the last
            // digit index.
            ret.Add(new NumberFormatNumberGroup(kind, start, end));

            if (end + 1 != digits.Count)
                ret[ret.Count - 1].EndIndex = digits.Count - 1;

            // With 100 the runs are Zero 0–1 and NonZero 2–2; the first becomes IsNaN, so the
            // result reads 壹佰, not 壹佰零.
            if (ret.Count > 1 && ret[0].Kind == NumberFormatNumberGroupKind.Zero)
                ret[0].Kind = NumberFormatNumberGroupKind.IsNaN;
            return ret;
        }
    }
}
