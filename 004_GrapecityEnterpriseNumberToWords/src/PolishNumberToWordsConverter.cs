/*
 * Spells the integer part of a double in Polish words, prefixed by 'minus' for negatives; any
 * fraction is dropped. The number is cut into three-digit triplets, each spelled from the
 * hundreds, tens, teens and units tables. Each triplet is then followed by its scale word from
 * _megas, in the grammatical form its value requires.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     波兰语大写数字转换器。
    /// </summary>
    class PolishNumberToWordsConverter : INumberToWordsConverter
    {
        /// <summary>
        /// Rows follow the triplet index; the columns hold the form for exactly one, the form for
        /// 2–4 and the form for other counts. Row 0 holds empty strings because the units triplet
        /// has no scale word.
        /// </summary>
        private static readonly string[,] _megas = new[,]
        {
            { "", "", "" },
            { "tysiąc", "tysiące", "tysięcy" },
            { "milion", "miliony", "milionów" },
            { "miliard", "miliardy", "miliardów" },
            { "bilion", "biliony", "bilionów" },
            { "biliard", "biliardy", "biliardów" },
            { "trylion", "tryliony", "trylionów" },
            { "tryliard", "tryliardy", "tryliardów" },
            { "kwadrylion", "kwadryliony", "kwadrylionów" },
            { "kwintylion", "kwintyliony", "kwintylionów" },
            { "sekstylion", "sekstyliony", "sekstylionów" },
            { "septylion", "septyliony", "septylionów" },
            { "oktylion", "oktyliony", "oktylionów" },
            { "nonylion", "nonyliony", "nonylionów" },
            { "decylion", "decyliony", "decylionów" }
        };

        private static readonly string[] _units = new[] { "", "jeden", "dwa", "trzy", "cztery", "pięć", "sześć", "siedem", "osiem", "dziewięć" };
        private static readonly string[] _tens = new[] { "", "dziesięć", "dwadzieścia", "trzydzieści", "czterdzieści", "pięćdziesiąt", "sześćdziesiąt", "siedemdziesiąt", "osiemdziesiąt", "dziewięćdziesiąt" };
        private static readonly string[] _teens = new[] { "dziesięć", "jedenaście", "dwanaście", "trzynaście", "czternaście", "piętnaście", "szesnaście", "siedemnaście", "osiemnaście", "dziewiętnaście" };
        private static readonly string[] _hundreds = new[] { "", "sto", "dwieście", "trzysta", "czterysta", "pięćset", "sześćset", "siedemset", "osiemset", "dziewięćset" };

        public string Convert(double number)
        {
            // Only the truncated integer part is spelled; 12.9 reads as 'dwanaście'.
            long num = (long)Math.Truncate(double.Parse(Math.Abs(number).ToString("G15")));

            var temp = new List<string>();
            temp.Add(InternalConvert(num));

            if (number < 0)
                temp.Add("minus");

            temp.Reverse();

            return string.Join(" ", temp.ToArray());
        }

        private IReadOnlyList<int> ToTriplets(long number)
        {
            var ret = new List<int>();
            while (number > 0)
            {
                // Triplets come ones group first: 1234567 gives 567, 234, 1.
                ret.Add((int)(number % 1000));
                number /= 1000;
            }

            return ret;
        }

        private string InternalConvert(long number)
        {
            var triplets = ToTriplets(number);
            if (!triplets.Any())
                return "zero";

            var res = new List<string>();
            for (int triplet = triplets.Count - 1; triplet >= 0; --triplet)
            {
                int v = triplets[triplet];
                // A zero triplet also skips its scale word: 1000000 gives 'jeden milion'.
                if (v == 0)
                    continue;

                int v1 = (v / 100) % 10;
                int v2 = (v / 10) % 10;
                int v3 = v % 10;

                if (v1 > 0)
                    res.Add(_hundreds[v1]);

                if (v2 != 0 || v3 != 0)
                    switch (v2)
                    {
                        case 0:
                            res.Add(_units[v3]);
                            break;
                        case 1:
                            // The values 10–19 are read from _teens by their units digit.
                            res.Add(_teens[v3]);
                            break;
                        default:
                            if (v3 > 0)
                                res.Add(string.Format("{0} {1}", _tens[v2], _units[v3]));
                            else
                                res.Add(_tens[v2]);
                            break;
                    }

                // A triplet of exactly 1 takes the singular form; for the units triplet that form
                // is empty, and the trailing space it leaves is removed by the final Trim.
                if (v == 1)
                    res.Add(_megas[triplet, 0]);
                else
                {
                    // Worked values: 22000 gives 'dwadzieścia dwa tysiące', but 12000 gives
                    // 'dwanaście tysięcy' and 5000 gives 'pięć tysięcy'.
                    int mi = v2 != 1 && v3 >= 2 && v3 <= 4 ? 1 : 2;
                    string m = _megas[triplet, mi];
                    if (!string.IsNullOrEmpty(m))
                        res.Add(m);
                }
            }

            return string.Join(" ", res.ToArray()).Trim();
        }
    }
}
