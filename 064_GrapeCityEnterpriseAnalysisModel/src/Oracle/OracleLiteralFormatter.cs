namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Oracle
{
	using System;
	using System.Globalization;
	using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

	internal sealed class OracleLiteralFormatter : LiteralFormatter
	{
		protected override string FormatDateTime(DateTime value)
		{
			string format;
			string sql;
			// DATE has no fractional seconds, so only values with milliseconds become a TIMESTAMP
			// with an FF3 mask.
			if (value.Millisecond == 0)
			{
				format = "yyyy-MM-dd HH:mm:ss";
				sql = "to_date({0}, 'YYYY-MM-DD HH24:MI:SS')";
			}
			else
			{
				format = "yyyy-MM-dd HH:mm:ss.fff";
				sql = "to_timestamp({0}, 'YYYY-MM-DD HH24:MI:SS.FF3')";
			}
			// The invariant culture keeps the digits and separators in line with the fixed Oracle
			// mask whatever the thread culture is.
			string datetimeExpression = string.Format("'{0}'", value.ToString(format, CultureInfo.InvariantCulture));
			return string.Format(sql, datetimeExpression);
		}
	}
}
