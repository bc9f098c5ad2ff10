using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers
{
    /// <summary>
    /// Evaluates dynamic date values in the context of the provided <see cref="DateTime"/> value.
    /// </summary>
    public static class DynamicDateEvaluator
    {
        /// <summary>
        /// Gets the patterns for dynamic dates evaluation.
        /// </summary>
        private static readonly Regex[] Patterns;

        private const int FixedYear = 1970;

        private enum Range
        {
            Invalid = 0,
            Day,
            Week,
            Month,
            Quarter,
            Year,
        }

        private static readonly Dictionary<string, Range> Ranges;

        /// <summary>
        /// Initializes the static data of the DynamicDateEvaluator class.
        /// </summary>
        static DynamicDateEvaluator()
        {
            // map of date periods search strings
            Ranges = new Dictionary<string, Range>(StringComparer.OrdinalIgnoreCase)
            {
                { "d", Range.Day },
                { "w", Range.Week },
                { "m", Range.Month },
                { "q", Range.Quarter },
                { "y", Range.Year },
            };

            var dtf = CultureInfo.InvariantCulture.DateTimeFormat;
            // Month names are lowercased and joined as alternatives; the patterns are
            // case-insensitive, so "@Jan" and "@JAN" both match.
            var abbrMonths = string.Join("|", dtf.AbbreviatedMonthNames.Select(x => $"({x.ToLower()})").ToArray());
            var months = string.Join("|", dtf.MonthNames.Select(x => $"({x.ToLower()})").ToArray());

            // regexp patterns for date period defined as a single letter
            const string PatternTmpl1 = @"@(?<shift>[-+]?\d*)?(?<range>{0}){{1}}(?<end>_[be])?";
            // The letter class is built from the Ranges keys, so a key added to Ranges becomes a
            // valid single letter here as well.
            var pattern1 = string.Format(PatternTmpl1, $"[{string.Join(string.Empty, Ranges.Keys.ToArray())}]");

            // regexp pattern for date period defined as abbreviation of three letters
            const string PatternTmpl2 = @"@(?<shift>[-+]?\d*)?(?<range>{0}){{1}}(?<end>_[be])?";
            var pattern2 = string.Format(PatternTmpl2, abbrMonths);

            // regexp pattern for date period defined as month name
            const string PatternTmpl3 = @"@(?<shift>[-+]?\d*)?(?<range>{0}){{1}}(?<end>_[be])?";
            var pattern3 = string.Format(PatternTmpl3, months);

            Patterns = new Regex[]
            {
                new Regex(pattern1,
                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline),
                new Regex(pattern2,
                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline),
                new Regex(pattern3,
                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline)
            };

            var monthValues = new[]
            {
                Month.January, Month.February, Month.March, Month.April, Month.May, Month.June, Month.July, Month.August,
                Month.September, Month.October, Month.November, Month.December
            };

            Months = new Dictionary<string, Month>(StringComparer.OrdinalIgnoreCase);

            for (var i = 0; i < monthValues.Length; i++)
            {
                var month = monthValues[i];

                // AbbreviatedMonthNames and MonthNames hold 13 entries with an empty last one, and
                // only the first twelve are read, so index i lines up with monthValues[i].
                var abbrev = dtf.AbbreviatedMonthNames[i].ToLower();
                var full = dtf.MonthNames[i].ToLower();

                Months.Add(abbrev, month);
                // Where an abbreviation equals the full name, as "may" does, the full name is
                // skipped so Add does not throw on a duplicate key.
                if (!Months.ContainsKey(full))
                {
                    Months.Add(full, month);
                }
            }
        }

        private enum Month
        {
            January = 1,
            February,
            March,
            April,
            May,
            June,
            July,
            August,
            September,
            October,
            November,
            December
        }

        private static readonly Dictionary<string, Month> Months;

        /// <summary>
        /// Evalustes dynamic date and returns the result as a string.
        /// </summary>
        /// <param name="value">Date value to evaluate.</param>
        /// <param name="from">Base point for evaluation.</param>
        /// <param name="domain">Evaluation domain.</param>
        /// <param name="culture">Culture to evaluate in.</param>
        /// <returns>
        /// Returns result of evaluation. Returns null if <paramref name="value"/> is not a valid dynamic date expression.
        /// </returns>
        public static string EvaluateAsString(string value, DateTime from, DateDomain domain, CultureInfo culture)
        {
            var result = Evaluate(value, from, domain, culture);
            return result?.ToString(culture);
        }

        /// <summary>
        /// Evalustes dynamic date and returns the result.
        /// </summary>
        /// <param name="value">Date value to evaluate.</param>
        /// <param name="from">Base point for evaluation.</param>
        /// <param name="domain">Evaluation domain.</param>
        /// <param name="culture">Culture to evaluate in.</param>
        /// <returns>Returns result of evaluation. Returns null if <paramref name="value"/> is not a valid dynamic date expression.</returns>
        public static DateTime? Evaluate(string value, DateTime from, DateDomain domain, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // detect pattern
            var match = (from p in Patterns
                select p.Match(value)).FirstOrDefault(m => m.Success && m.Value == value);

            if (match == null)
            {
                return null;
            }

            var rangeString = match.Groups["range"].Value;
            if (string.IsNullOrEmpty(rangeString))
            {
                return null;
            }

            Month month = 0;
            // A letter range leaves month at zero; a month name leaves range as Invalid, and the
            // switch below relies on that split.
            if (!Ranges.TryGetValue(rangeString, out var range))
            {
                // rangeString is not a letter
                range = Range.Invalid;

                // check on abbreviation or month name
                if (!Months.TryGetValue(rangeString, out month))
                {
                    return null;
                }
            }

            var shiftString = match.Groups["shift"].Value;
            var endString = match.Groups["end"].Value;
            var end = string.Compare(endString, "_e", StringComparison.OrdinalIgnoreCase) == 0;

            // sift parsing
            var shift = 0;
            if (!string.IsNullOrEmpty(shiftString))
            {
                // A bare sign means one step, so "@-m" is last month and "@+q" is next quarter; a
                // number that does not fit in an int makes the whole expression invalid.
                if (shiftString == "-")
                {
                    shift = -1;
                }
                else if (shiftString == "+")
                {
                    shift = 1;
                }
                else if (!int.TryParse(shiftString, out shift))
                {
                    return null;
                }
            }

            // checks on input parameters are over
            switch (range)
            {
                case Range.Day:
                    return EvalDay(from, domain, shift, end);

                case Range.Week:
                    return EvalWeek(from, culture, domain, shift, end);

                case Range.Month:
                    return EvalMonth(from, domain, shift, end, null);

                case Range.Quarter:
                    return EvalQuarter(from, domain, shift, end);

                case Range.Year:
                    return EvalYear(from, domain, shift, end);

                case Range.Invalid:
                default:
                    // check for valid abbreviation or month name
                    if (month >= Month.January && month <= Month.December)
                    {
                        return EvalMonth(from, domain, shift, end, (int)month);
                    }

                    return null;
            }
        }

        /// <summary>
        /// Truncates a start date to the precision of the domain; MonthFixedYear keeps only the
        /// month and puts it in 1970.
        /// </summary>
        private static DateTime FixDate(DateTime date, DateDomain domain)
        {
            switch (domain)
            {
                case DateDomain.DateTime:
                case DateDomain.Day:
                    return date;
                case DateDomain.Month:
                    return new DateTime(date.Year, date.Month, 1);
                case DateDomain.MonthFixedYear:
                    return new DateTime(FixedYear, date.Month, 1);
                case DateDomain.Year:
                    return new DateTime(date.Year, 1, 1);
                default:
                    throw new ArgumentOutOfRangeException(nameof(domain));
            }
        }

        /// <summary>
        /// Evaluates date with dynamic date expression "d".
        /// </summary>
        /// <param name="from">The initial date.</param>
        /// <param name="domain">The domain of calculations.</param>
        /// <param name="shift">The shift value.</param>
        /// <param name="end">The flag to return the end of the day.</param>
        /// <returns>The resulting date.</returns>
        private static DateTime EvalDay(DateTime from, DateDomain domain, int shift, bool end)
        {
            var date = from.Date;

            if (shift != 0)
            {
                // Stepping back past the first day of year 1 would throw in AddDays, so the date
                // clamps to DateTime.MinValue instead.
                if (shift < 0 && date.Year == 1 && date.DayOfYear + shift <= 0)
                {
                    date = DateTime.MinValue;
                    if (end && domain == DateDomain.DateTime)
                    {
                        return date;
                    }
                }
                else
                {
                    date = date.AddDays(shift);
                }
            }

            date = end ? EndOfDay(date, domain) : FixDate(date, domain);

            return date;
        }

        /// <summary>
        /// Unlike FixDate, the DateTime domain returns the last tick of the day, e.g. 2024-03-05
        /// gives 2024-03-05 23:59:59.9999999.
        /// </summary>
        private static DateTime EndOfDay(DateTime date, DateDomain domain)
        {
            switch (domain)
            {
                case DateDomain.DateTime:
                    return date.AddDays(1).AddTicks(-1);
                case DateDomain.Day:
                    return date;
                case DateDomain.Month:
                    return new DateTime(date.Year, date.Month, 1);
                case DateDomain.MonthFixedYear:
                    return new DateTime(FixedYear, date.Month, 1);
                case DateDomain.Year:
                    return new DateTime(date.Year, 1, 1);
                default:
                    throw new ArgumentOutOfRangeException(nameof(domain));
            }
        }

        /// <summary>
        /// Evaluates date with dynamic date expression "w".
        /// </summary>
        /// <param name="from">The initial date.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="domain">The domain of calculations.</param>
        /// <param name="shift">Shift value.</param>
        /// <param name="end">Flag to return the end of the week.</param>
        /// <returns>Resulting date.</returns>
        private static DateTime EvalWeek(DateTime from, CultureInfo culture, DateDomain domain, int shift, bool end)
        {
            var date = from.Date;

            // first day of week from culture
            var startDay = (int)(culture?.DateTimeFormat.FirstDayOfWeek ?? CultureInfo.InvariantCulture.DateTimeFormat.FirstDayOfWeek);

            var currentDay = (int)date.DayOfWeek;

            // if date is not the first day of the week, find first day of the week
            // from the value date
            if (startDay != currentDay)
            {
                // Days back to the week start, e.g. Wednesday (3) with a Monday start (1) gives 2,
                // and Sunday (0) gives 6.
                var diff = (currentDay - startDay + 7) % 7;

                // Near DateTime.MinValue the week start can fall before year 1, so it is clamped
                // rather than computed.
                date = date.Year <= 1 && date.DayOfYear - diff <= 0 ? DateTime.MinValue : date.AddDays(-diff);
            }

            if (shift != 0)
            {
                try
                {
                    // An overflowing shift leaves the date at the week start, with no shift
                    // applied.
                    date = date.AddDays(shift * 7);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // overflow happened
                }
            }

            if (end)
            {
                // The end of a week is six days after its start; when the start was clamped to
                // MinValue (a Monday), only the days up to the culture's week end are added.
                var diff = 6;
                if (date == DateTime.MinValue)
                {
                    diff = startDay - 2;
                    diff = diff >= 0 ? diff + 4 : diff + 7;
                }

                date = date.AddDays(diff);
                date = EndOfDay(date, domain);
            }
            else
            {
                date = FixDate(date, domain);
            }

            return date;
        }

        /// <summary>
        /// Evaluates date with dynamic date expression "m".
        /// </summary>
        /// <param name="from">The initial date.</param>
        /// <param name="domain">The domain of calculations.</param>
        /// <param name="shift">The shift value.</param>
        /// <param name="end">The flag to return the end of the day.</param>
        /// <param name="month">The name of the month or null.</param>
        /// <returns>The resulting date.</returns>
        private static DateTime EvalMonth(DateTime from, DateDomain domain, int shift, bool end, int? month)
        {
            DateTime date;
            if (month != null)
            {
                // A named month is shifted by whole years, so "@-1jan" is January of last year.
                var year = from.Year + shift;
                if (year <= 0)
                {
                    if (end)
                    {
                        year = domain == DateDomain.MonthFixedYear ? FixedYear : 1;
                        return new DateTime(year, 1, 1);
                    }

                    return DateTime.MinValue;
                }

                date = new DateTime(year, month.Value, 1);
            }
            else
            {
                date = new DateTime(from.Year, from.Month, 1);
                if (shift != 0)
                {
                    // The month shift may cross several year boundaries: a result of 0 or less
                    // moves back by whole years, and one over 12 moves forward by whole years.
                    var mval = date.Month + shift;
                    if (mval <= 0)
                    {
                        var val = date.Year - 1 + mval / 12;
                        if (val <= 0)
                        {
                            if (end)
                            {
                                val = domain == DateDomain.MonthFixedYear ? FixedYear : 1;
                                return new DateTime(val, 1, 1);
                            }

                            return DateTime.MinValue;
                        }

                        date = new DateTime(val, mval % 12 + 12, 1);
                    }
                    else if (mval <= 12)
                    {
                        date = new DateTime(date.Year, mval, 1);
                    }
                    else
                    {
                        date = new DateTime(date.Year + (mval - 1) / 12, (mval - 1) % 12 + 1, 1);
                    }
                }
            }

            date = end ? EndOfMonth(date, domain) : FixDate(date, domain);

            return date;
        }

        /// <summary>
        /// Gives the last day of the month for Day, the last tick of that day for DateTime, and the
        /// first of the month or year for the coarser domains.
        /// </summary>
        private static DateTime EndOfMonth(DateTime date, DateDomain domain)
        {
            switch (domain)
            {
                case DateDomain.DateTime:
                case DateDomain.Day:
                    date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

                    if (domain == DateDomain.DateTime)
                    {
                        date = EndOfDay(date, DateDomain.DateTime);
                    }

                    break;
                case DateDomain.Month:
                    date = new DateTime(date.Year, date.Month, 1);
                    break;
                case DateDomain.MonthFixedYear:
                    date = new DateTime(FixedYear, date.Month, 1);
                    break;
                case DateDomain.Year:
                    date = new DateTime(date.Year, 1, 1);
                    break;
            }

            return date;
        }

        /// <summary>
        /// Evaluates date with dynamic date expression "q".
        /// </summary>
        /// <param name="from">The initial date.</param>
        /// <param name="domain">The domain of calculations.</param>
        /// <param name="shift">The shift value.</param>
        /// <param name="end">The flag to return the end of the day.</param>
        /// <returns>The resulting date.</returns>
        private static DateTime EvalQuarter(DateTime from, DateDomain domain, int shift, bool end)
        {
            var year = from.Year;

            // Quarter number from 1 to 4, e.g. May gives (5 + 2) / 3 = 2, then the shift is added.
            var quarter = (from.Month + 2) / 3 + shift;
            int month;

            // Any quarter below 1 or above 4 moves the year by as many whole years as the shift
            // spans, keeping the matching quarter within that year.
            if (quarter <= 0)
            {
                if (year - 1 + quarter / 4 <= 0)
                {
                    month = 1;
                    year = 1;
                    if (end && domain == DateDomain.MonthFixedYear)
                    {
                        year = FixedYear;
                    }

                    return new DateTime(year, month, 1);
                }

                month = (quarter % 4 + 4) * 3 - 2;
                year += quarter / 4 - 1;
            }
            else if (quarter <= 4)
            {
                month = (quarter - 1) * 3 + 1;
            }
            else
            {
                month = (quarter - 1) % 4 * 3 + 1;
                year += (quarter - 1) / 4;
            }

            if (end)
            {
                // The end form points at the quarter's last month, e.g. 10 + 2 = 12, and
                // EndOfMonth then moves to that month's end.
                month += 2;
            }

            var date = new DateTime(year, month, 1);
            date = end ? EndOfMonth(date, domain) : FixDate(date, domain);

            return date;
        }

        /// <summary>
        /// Evaluates date with dynamic date expression "y".
        /// </summary>
        /// <param name="date">The initial date.</param>
        /// <param name="domain">The domain of calculations.</param>
        /// <param name="shift">The shift value.</param>
        /// <param name="end">The flag to return the end of the day.</param>
        /// <returns>The resulting date.</returns>
        private static DateTime EvalYear(DateTime date, DateDomain domain, int shift, bool end)
        {
            date = new DateTime(date.Year, 1, 1);
            if (shift != 0)
            {
                var val = date.Year + shift;
                // A year before 1 clamps to January 1 of year 1, or of 1970 in the MonthFixedYear
                // domain, for both start and end forms.
                if (val <= 0)
                {
                    val = domain == DateDomain.MonthFixedYear ? FixedYear : 1;
                    return new DateTime(val, 1, 1);
                }

                date = new DateTime(val, 1, 1);
            }

            if (end)
            {
                switch (domain)
                {
                    case DateDomain.DateTime:
                        date = EndOfDay(new DateTime(date.Year, 12, 31), DateDomain.DateTime);
                        break;
                    case DateDomain.Day:
                        date = new DateTime(date.Year, 12, 31);
                        break;
                    case DateDomain.Month:
                        date = new DateTime(date.Year, 12, 1);
                        break;
                    case DateDomain.MonthFixedYear:
                        date = new DateTime(FixedYear, 12, 1);
                        break;
                    case DateDomain.Year:
                        date = new DateTime(date.Year, 1, 1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(domain));
                }
            }
            else
            {
                date = FixDate(date, domain);
            }

            return date;
        }
    }
}
