/*
 * Breaks numbers into decimal digit lists for the converters, least significant first. Fraction
 * digits come from a formatted string; integer digits come from repeated division or, past the
 * long range, from a formatted string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.NumberToWords
{
    static class NumberFormatNumberAnalysis
    {
        internal static IReadOnlyList<int> GetDecimalPartDigits(double absDecimalPart)
        {
            if (absDecimalPart == 0)
                return Array.Empty<int>();

            // The '#' placeholders keep up to 15 fraction digits without trailing zeros; the
            // separator follows the current culture, hence '.' or ','. For example, 12.34 yields
            // 4, 3, and a whole number prints no separator and yields nothing.
            return absDecimalPart
                .ToString(".###############")
                .SkipWhile(c => c != '.' && c != ',')
                .Skip(1)
                .Select(ch => ch - '0')
                .Reverse()
                .ToArray();
        }

        internal static IReadOnlyList<int> GetIntegerDigits(double value)
        {
            if (value < 0.1)
                return Array.Empty<int>();

            if (value < long.MaxValue)
                return GetDigits((long)value);

            var ret = new List<int>(19);
            // Beyond the long range the digits are read from the string, most significant first,
            // then reversed to match GetDigits.
            var doublevalue = value.ToString("#");
            for (var i = 0; i < doublevalue.Length; i++)
                ret.Add(doublevalue[i] - '0');
            ret.Reverse();
            return ret;
        }

        private static IReadOnlyList<int> GetDigits(long value)
        {
            if (value < int.MaxValue - 1)
                return GetDigits((int)value);

            var ret = new List<int>(19);
            // Digits are emitted ones place first: 305 gives 5, 0, 3.
            while (value >= 10)
            {
                var rightValue = value / 10;
                var left = value - rightValue * 10;
                ret.Add((int)left);
                value = rightValue;
            }

            ret.Add((int)value);
            return ret;
        }

        private static IReadOnlyList<int> GetDigits(int value)
        {
            var ret = new List<int>(10);
            while (value >= 10)
            {
                var rightValue = value / 10;
                var left = value - rightValue * 10;
                ret.Add(left);
                value = rightValue;
            }

            ret.Add(value);
            return ret;
        }
    }
}
