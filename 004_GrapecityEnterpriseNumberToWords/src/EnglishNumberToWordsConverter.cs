/*
 * Spells a double in English words. Fraction digits are named one by one after 'point', the
 * integer part comes from InternalConvert, and 'minus' leads for negatives; the list is built back
 * to front and reversed before joining with spaces. InternalConvert divides by descending scales
 * from quintillion down to hundred, spells each quotient through a recursive call to Convert, and
 * finishes with the 0–99 remainder.
 */
using System.Linq;
using System.Collections.Generic;
using System;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     英语大写数字转换器。
    /// </summary>
    class EnglishNumberToWordsConverter : INumberToWordsConverter
    {
        private static readonly string[] _units = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
            "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
        private static readonly string[] _tens = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

        public string Convert(double number)
        {
            double number0 = double.Parse(Math.Abs(number).ToString("G15"));
            long num = (long)Math.Truncate(number0);

            var temp = NumberFormatNumberAnalysis
                .GetDecimalPartDigits(number0)
                .Select(digit => _units[digit])
                .ToList();

            if (temp.Any())
                temp.Add("point");

            // InternalConvert returns one already-joined string, so it is a single entry in the
            // reversed list; -12.5 ends as 'minus twelve point five'.
            temp.Add(InternalConvert(num));

            if (number < 0)
                temp.Add("minus");

            temp.Reverse();
            return string.Join(" ", temp.ToArray());
        }

        private string InternalConvert(long number)
        {
            if (number == 0)
            {
                return _units[0];
            }

            var sbl = new List<string>();
            // Each scale takes off its quotient, spells it recursively and keeps the remainder; a
            // zero quotient writes nothing, so 1000005 gives 'one million and five'.
            if ((number / 1000000000000000000) > 0)
            {
                sbl.Add(string.Format("{0} quintillion", Convert((number / 1000000000000000000))));
                number %= 1000000000000000000;
            }
            if ((number / 1000000000000000) > 0)
            {
                sbl.Add(string.Format("{0} quadrillion", Convert((number / 1000000000000000))));
                number %= 1000000000000000;
            }
            if ((number / 1000000000000) > 0)
            {
                sbl.Add(string.Format("{0} trillion", Convert((number / 1000000000000))));
                number %= 1000000000000;
            }
            if ((number / 1000000000) > 0)
            {
                sbl.Add(string.Format("{0} billion", Convert((number / 1000000000))));
                number %= 1000000000;
            }
            if ((number / 1000000) > 0)
            {
                sbl.Add(string.Format("{0} million", Convert((number / 1000000))));
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                sbl.Add(string.Format("{0} thousand", Convert(number / 1000)));
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                sbl.Add(string.Format("{0} hundred", Convert(number / 100)));
                number %= 100;
            }
            if (number > 0)
            {
                // 'and' precedes the last two digits whenever a larger part was written: 120 gives
                // 'one hundred and twenty'.
                if (sbl.Count != 0)
                    sbl.Add("and");
                if (number < 20)
                {
                    sbl.Add(_units[(int)number]);
                }
                else
                {
                    // From 20 to 99 the tens word is hyphenated with any units word: 42 gives
                    // 'forty-two'.
                    var temp = _tens[(int)(number / 10)];
                    if ((number % 10) > 0)
                    {
                        temp += string.Format("-{0}", _units[(int)number % 10]);
                    }
                    sbl.Add(temp);
                }
            }
            return string.Join(" ", sbl.ToArray());
        }
    }
}
