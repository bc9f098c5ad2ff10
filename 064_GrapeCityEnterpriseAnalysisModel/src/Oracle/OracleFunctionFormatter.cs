using System;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Oracle
{
	using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

	internal sealed class OracleFunctionFormatter : FunctionFormatter
	{
		#region TypeConversion

		public override string FormatText(string value, string length)
		{
			return string.Format("(CAST({0} AS VARCHAR2({1})))", value, length);
		}

		public override string FormatBinary(string value)
		{
			return string.Format("(utl_raw.cast_to_raw({0}))", value);
		}

		#endregion

		#region DateTimes

		public override string FormatDateAdd(string interval, string units, string datetime)
		{
			// The interval arrives as a SQL string literal, so N' and ' are stripped first:
			// N'month' becomes month and then matches MONTH.
			interval = interval.Replace("N'", string.Empty).Replace("'", string.Empty);
			// Oracle DATE arithmetic counts in days, so sub-day units are divided into fractions
			// of a day, for example 6 hours gives 6/24 = 0.25. Any unknown interval is treated as
			// days.
			switch (interval.ToUpper())
			{
				case "YEAR":
					return string.Format("(ADD_MONTHS({0}, (12 * {1})))", datetime, units);
				case "QUARTER":
					return string.Format("(ADD_MONTHS({0}, (3 * {1})))", datetime, units);
				case "MONTH":
					return string.Format("(ADD_MONTHS({0}, {1}))", datetime, units);
				case "WEEK":
					return string.Format("({0} + (7 * {1}))", datetime, units);
				case "DAYOFYEAR":
				case "WEEKDAY":
				case "DAY":
					return string.Format("({0} + {1})", datetime, units);
				case "HOUR":
					return string.Format("({0} + ({1} / 24))", datetime, units);
				case "MINUTE":
					return string.Format("({0} + ({1} / (24 * 60)))", datetime, units);
				case "SECOND":
					return string.Format("({0} + ({1} / (24 * 60 * 60)))", datetime, units);
				case "MILLISECOND":
					return string.Format("({0} + ({1} / (24 * 60 * 60 * 1000)))", datetime, units);
				default:
					return string.Format("({0} + {1})", datetime, units);
			}
		}

		public override string FormatDateDiff(string interval, string startDate, string endDate)
		{
			interval = interval.Replace("N'", string.Empty).Replace("'", string.Empty);
			switch (interval.ToUpper())
			{
				case "YEAR":
					// MONTHS_BETWEEN takes the end date first and returns a fractional value, so
					// years and quarters are not rounded here.
					return string.Format("(MONTHS_BETWEEN({0}, {1}) / 12)", endDate, startDate);
				case "QUARTER":
					return string.Format("(MONTHS_BETWEEN({0}, {1}) / 3)", endDate, startDate);
				case "MONTH":
					return string.Format("(MONTHS_BETWEEN({0}, {1}))", endDate, startDate);
				case "WEEK":
					// Subtracting two dates gives a day count. The CAST to INTEGER turns that
					// fraction into whole units, for example 10 days / 7 gives 1 week.
					return string.Format("(CAST((({0} - {1}) / 7) AS INTEGER))", endDate, startDate);
				case "DAYOFYEAR":
				case "WEEKDAY":
				case "DAY":
					return string.Format("(CAST(({0} - {1}) AS INTEGER))", endDate, startDate);
				case "HOUR":
					return string.Format("(CAST((({0} - {1}) * 24) AS INTEGER))", endDate, startDate);
				case "MINUTE":
					return string.Format("(CAST((({0} - {1}) * 24 * 60) AS INTEGER))", endDate, startDate);
				case "SECOND":
					return string.Format("(CAST((({0} - {1}) * 24 * 60 * 60) AS INTEGER))", endDate, startDate);
				case "MILLISECOND":
					return string.Format("(CAST((({0} - {1}) * 24 * 60 * 60 * 1000) AS INTEGER))", endDate, startDate);
				default:
					return string.Format("(CAST(({0} - {1}) AS INTEGER))", endDate, startDate);
			}
		}

		public override string FormatNow()
		{
			return "(SYSDATE)";
		}

		public override string FormatToday()
		{
			// Formatting to text and parsing back drops the time part, leaving midnight of the
			// current date.
			return "(TO_DATE(TO_CHAR(SYSDATE, 'DD-MM-YYYY'), 'DD-MM-YYYY'))";
		}


		public override string FormatDay(string date)
		{
			return string.Format("(EXTRACT(DAY FROM {0}))", date);
		}

		public override string FormatMonth(string date)
		{
			return string.Format("(EXTRACT(MONTH FROM {0}))", date);
		}

		public override string FormatYear(string date)
		{
			return string.Format("(EXTRACT(YEAR FROM {0}))", date);
		}


		public override string FormatDayOfWeek(string date)
		{
			// TO_CHAR 'D' depends on the session NLS territory. With Sunday as 1, the shift gives
			// Monday 2 to (2+5) mod 7 + 1 = 1, and Sunday 1 to 7.
			return string.Format("(MOD(CAST(TO_CHAR({0}, 'D') AS INTEGER) + 5, 7) + 1)", date);
		}

		public override string FormatDayOfYear(string date)
		{
			return string.Format("(CAST(TO_CHAR({0}, 'DDD') AS INTEGER))", date);
		}

		public override string FormatQuarter(string date)
		{
			// Month 1-3 gives quarter 1 and 10-12 gives quarter 4, for example (11-1)/3 = 3.33,
			// truncated to 3, plus 1 gives 4.
			return string.Format("(TRUNC ((EXTRACT(MONTH FROM {0}) - 1) / 3 ) + 1)", date);
		}

		public override string FormatHour(string date)
		{
			return string.Format("(CAST(TO_CHAR({0}, 'HH24') AS INTEGER))", date);
		}

		public override string FormatMinute(string date)
		{
			return string.Format("(CAST(TO_CHAR({0}, 'MI') AS INTEGER))", date);
		}

		public override string FormatSecond(string date)
		{
			return string.Format("(CAST(TO_CHAR({0}, 'SS') AS INTEGER))", date);
		}


		public override string FormatDateOnly(string date)
		{
			return string.Format("(TO_DATE(TO_CHAR({0}, 'DD-MM-YYYY'), 'DD-MM-YYYY'))", date);
		}

		public override string FormatDate(string year, string month, string day)
		{
			// The arguments go into the string in day, month, year order to match the 'DD-MM-YYYY'
			// mask, so {2} is the day.
			return string.Format("(TO_DATE(CAST({2} AS VARCHAR(2))||'-'||CAST({1} AS VARCHAR(2))||'-'||CAST({0} AS VARCHAR(4)), 'DD-MM-YYYY'))", year, month, day);
		}

		public override string FormatDateTime(string year, string month, string day, string hour, string minute)
		{
			return string.Format("(TO_DATE(CAST({2} AS VARCHAR(2))||'-'||CAST({1} AS VARCHAR(2))||'-'||CAST({0} AS VARCHAR(4))||' '||CAST({3} AS VARCHAR(2))||':'||CAST({4} AS VARCHAR(2)), 'DD-MM-YYYY HH24:MI'))", year, month, day, hour, minute);
		}

		#endregion

		#region Math

		public override string FormatMod(string number, string divisor)
		{
			return string.Format("(MOD({0}, {1}))", number, divisor);
		}

		public override string FormatTrunc(string number, string digits)
		{
			return string.Format("(TRUNC({0}, {1}))", number, digits);
		}

		#endregion

		#region Strings

		public override string FormatConcat(string value1, string value2)
		{
			return string.Format("(CONCAT({0}, {1}))", value1, value2);
		}


		public override string FormatSubstring(string source, string start, string length)
		{
			return string.Format("(SUBSTR({0}, {1}, {2}))", source, start, length);
		}

		public override string FormatLeft(string value, string length)
		{
			return string.Format("(SUBSTR({0}, 1, {1}))", value, length);
		}

		public override string FormatRight(string value, string length)
		{
			// The start position counts back from the end. For length 5 and 2 characters it gives
			// 5-2+1 = 4, which covers characters 4 and 5.
			return string.Format("(SUBSTR({0}, LENGTH({0}) - {1} + 1, {1}))", value, length);
		}


		public override string FormatLeftTrim(string value)
		{
			return string.Format("(LTRIM({0}, ' '))", value);
		}

		public override string FormatRightTrim(string value)
		{
			return string.Format("(RTRIM({0}, ' '))", value);
		}


		public override string FormatFind(string value, string substring)
		{
			// A NULL substring gives 0 rather than letting INSTR return NULL.
			return string.Format("(CASE WHEN ({1} is NULL) THEN 0 ELSE (INSTR({0}, {1})) END)", value, substring);
		}

		#endregion

		#region Aggregation

		public override string FormatStDev(string aggregate)
		{
			return string.Format("(STDDEV({0}))", aggregate);
		}

		public override string FormatStDevP(string aggregate)
		{
			return string.Format("(STDDEV_POP({0}))", aggregate);
		}

		public override string FormatVar(string aggregate)
		{
			return string.Format("(VARIANCE({0}))", aggregate);
		}

		public override string FormatVarP(string aggregate)
		{
			return string.Format("(VAR_POP({0}))", aggregate);
		}

		#endregion

		#region Comparison

		public override string FormatEqualTo(string leftExpression, string rightExpression)
		{
			// Oracle stores an empty string as NULL, and LENGTH of NULL is NULL. Comparing with
			// N'' therefore also tests IS NULL, which is what the empty values are held as.
			if (rightExpression.Equals("N''", StringComparison.InvariantCultureIgnoreCase))
			{
				return FormatOr(
					FormatOr(
						base.FormatEqualTo(FormatLength(leftExpression), "0"),
						base.FormatEqualTo(leftExpression, rightExpression)),
					string.Format("{0} IS NULL", leftExpression));
			}
			return base.FormatEqualTo(leftExpression, rightExpression);
		}

		public override string FormatNotEqualTo(string leftExpression, string rightExpression)
		{
			if (rightExpression.Equals("N''", StringComparison.InvariantCultureIgnoreCase))
			{
				// Oracle holds an empty string as NULL, so NULL values are the empty ones and stay
				// out; only values of non-zero LENGTH count as not equal to the empty literal.
				return FormatOr(
					base.FormatNotEqualTo(FormatLength(leftExpression), "0"),
					base.FormatNotEqualTo(leftExpression, rightExpression));
			}
			return base.FormatNotEqualTo(leftExpression, rightExpression);
		}

		#endregion
	}
}
