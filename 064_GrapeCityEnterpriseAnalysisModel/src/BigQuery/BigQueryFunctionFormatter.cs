/*
 * Renders BigQuery SQL expressions from argument fragments, overriding only functions whose syntax
 * differs from FunctionFormatter's. Most date parts use EXTRACT(part FROM x). Date construction
 * joins the parts with the || operator and parses the resulting text back. A shared helper
 * unquotes interval keywords before DATE_ADD or TIMESTAMPDIFF receives them.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.BigQuery
{
    internal sealed class BigQueryFunctionFormatter : FunctionFormatter
    {
        /// <summary>
        /// For example, interval N'DAY', units 2 and datetime d yield (DATE_ADD(d, INTERVAL 2
        /// DAY)).
        /// </summary>
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            return string.Format("(DATE_ADD({0}, INTERVAL {1} {2}))", datetime, units, ConvertToBigQueryInterval(interval));
        }

        /// <summary>
        /// The N' prefix goes before the plain quotes, so N'DAY' becomes DAY; in the other order it
        /// would become NDAY.
        /// </summary>
        private static string ConvertToBigQueryInterval(string interval)
        {
            return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            return string.Format("(TIMESTAMPDIFF({0}, {1}, {2}))", ConvertToBigQueryInterval(interval), startDate, endDate);
        }

        public override string FormatNow()
        {
            return "(NOW())";
        }

        public override string FormatToday()
        {
            return "(DATE(NOW()))";
        }

        public override string FormatYear(string date)
        {
            return string.Format("(EXTRACT(YEAR FROM {0}))", date);
        }

        public override string FormatQuarter(string date)
        {
            return string.Format("(EXTRACT(QUARTER FROM {0}))", date);
        }

        public override string FormatMonth(string date)
        {
            return string.Format("(EXTRACT(MONTH FROM {0}))", date);
        }

        public override string FormatDay(string date)
        {
            return string.Format("(EXTRACT(DAY FROM {0}))", date);
        }

        public override string FormatHour(string date)
        {
            return string.Format("(EXTRACT(HOUR FROM {0}))", date);
        }

        public override string FormatMinute(string date)
        {
            return string.Format("(EXTRACT(MINUTE FROM {0}))", date);
        }

        public override string FormatSecond(string date)
        {
            return string.Format("(EXTRACT(SECOND FROM {0}))", date);
        }

        protected override string FormatISOWeek(string date)
        {
            return string.Format("(EXTRACT(ISOWEEK FROM {0}))", date);
        }


        /// <summary>
        /// BigQuery's DAYOFWEEK runs from Sunday 1 to Saturday 7. Shifting the date back one day
        /// makes Monday read as 1 and Sunday as 7. The ISO variant below uses the identical
        /// expression.
        /// </summary>
        public override string FormatDayOfWeek(string date)
        {
            return string.Format("(EXTRACT(DAYOFWEEK FROM DATE_SUB({0}, INTERVAL 1 DAY)))", date);
        }

        protected override string FormatDayOfISOWeek(string date)
        {
            return string.Format("(EXTRACT(DAYOFWEEK FROM DATE_SUB({0}, INTERVAL 1 DAY)))", date);
        }

        public override string FormatDayOfYear(string date)
        {
            return string.Format("(EXTRACT(DAYOFYEAR FROM {0}))", date);
        }

        public override string FormatDateOnly(string date)
        {
            return string.Format("(EXTRACT(DATE FROM {0}))", date);
        }

        public override string FormatDate(string year, string month, string day)
        {
            // The parts are joined with hyphens, so parts y, 3 and 5 give y-3-5, which PARSE_DATE
            // reads with the %Y-%m-%d pattern.
            return string.Format("(PARSE_DATE('%Y-%m-%d',{0} || '-' || {1} || '-' || {2}))", year, month, day);
        }

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
        {
            // Builds year-month-day hour:minute text for PARSE_DATETIME, so the seconds are always
            // zero.
            return string.Format("(PARSE_DATETIME('%Y-%m-%d %H:%M',{0} || '-' || {1} || '-' || {2} || ' ' || {3} || ':' || {4} ))", year, month, day, hour, minute);
        }

        /// <summary>
        /// The length argument is not used, and the cast targets an unbounded STRING.
        /// </summary>
        public override string FormatText(string value, string length)
        {
            return string.Format("(CAST({0} AS STRING))", value);
        }

        public override string FormatInt(string value)
        {
            return string.Format("(CAST({0} AS INTEGER))", value);
        }

        public override string FormatDecimal(string value)
        {
            return string.Format("(CAST({0} AS BIGNUMERIC))", value);
        }

        /// <summary>
        /// {0} is substring and {1} is value, so INSTR looks for substring inside value; an empty
        /// substring yields 0 instead of a match.
        /// </summary>
        public override string FormatFind(string value, string substring)
        {
            return string.Format("(CASE WHEN (LENGTH({0}) = 0) THEN 0 ELSE INSTR({1}, {0}) END)", substring, value);
        }

        public override string FormatMod(string number, string divisor)
        {
            return string.Format("(MOD({0},{1}))", number, divisor);
        }
    }
}
