/*
 * Returns true when the digits from baseValue up to, but not including, i are all zero, or when
 * that range is empty.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.NumberToWords
{
    static class FormatterCultureHelper
    {
        internal static bool WriteLongUnit(IReadOnlyList<int> digits, int i, int baseValue)
        {
            var allZero = true;
            for (var j = baseValue; j < i; j++)
            {
                if (digits[j] != 0)
                {
                    allZero = false;

                    break;
                }
            }

            return allZero;
        }
    }
}
