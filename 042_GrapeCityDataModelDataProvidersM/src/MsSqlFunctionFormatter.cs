/*
 * Turns SQL argument text that has already been formatted into Transact-SQL expressions for the
 * model's built-in functions. Each result is wrapped in parentheses so it can sit inside a larger
 * expression without precedence problems. Arguments are inserted verbatim, so callers must pass
 * valid SQL fragments. Date interval arguments arrive as quoted literals and are unquoted to
 * become DATEADD and DATEDIFF keywords.
 */
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  internal sealed class MsSqlFunctionFormatter : FunctionFormatter
  {
    public override string FormatText(string value, string length)
    {
      // The length is inserted as given, so ("x", "50") yields (CAST(x AS NVARCHAR(50))).
      return string.Format("(CAST({0} AS NVARCHAR({1})))", value, length);
    }

    public override string FormatGuid(string value)
    {
      return string.Format("(CAST({0} AS UNIQUEIDENTIFIER))", value);
    }

    public override string FormatDateAdd(string interval, string units, string datetime)
    {
      return string.Format("(DATEADD({0}, {1}, {2}))", MsSqlFunctionFormatter.ConvertToMsSqlInterval(interval), units, datetime);
    }

    public override string FormatDateDiff(string interval, string startDate, string endDate)
    {
      return string.Format("(DATEDIFF({0}, {1}, {2}))", MsSqlFunctionFormatter.ConvertToMsSqlInterval(interval), startDate, endDate);
    }

    /// <summary>
    /// "N'day'" becomes "day". N' must be removed before the single quotes, otherwise the result
    /// would keep a stray N, as in "Nday".
    /// </summary>
    private static string ConvertToMsSqlInterval(string interval)
    {
      return interval.Replace("N'", string.Empty).Replace("'", string.Empty);
    }

    public override string FormatNow()
    {
      return "(GETDATE())";
    }

    public override string FormatToday()
    {
      // Converting the current time to style 102 text (yyyy.mm.dd) and back drops the time of day,
      // which leaves midnight.
      return "(CONVERT(DATETIME, CONVERT(VARCHAR(10), GETDATE(), 102), 102))";
    }

    public override string FormatDay(string date)
    {
      return string.Format("(DATEPART(DAY, {0}))", date);
    }

    public override string FormatMonth(string date)
    {
      return string.Format("(DATEPART(MONTH, {0}))", date);
    }

    public override string FormatYear(string date)
    {
      return string.Format("(DATEPART(YEAR, {0}))", date);
    }

    public override string FormatDayOfWeek(string date)
    {
      // Cancels the effect of @@DATEFIRST, so Monday is always 1 and Sunday is 7. With @@DATEFIRST
      // 7, Sunday's WEEKDAY of 1 gives (1+7-2)%7+1 = 7 and Monday's WEEKDAY of 2 gives 1.
      return string.Format("((DATEPART(WEEKDAY, {0}) + @@DATEFIRST - 2) % 7 + 1)", date);
    }

    public override string FormatDayOfYear(string date)
    {
      return string.Format("(DATEPART(DAYOFYEAR, {0}))", date);
    }

    public override string FormatQuarter(string date)
    {
      return string.Format("(DATEPART(QUARTER, {0}))", date);
    }

    public override string FormatHour(string date)
    {
      return string.Format("(DATEPART(HOUR, {0}))", date);
    }

    public override string FormatMinute(string date)
    {
      return string.Format("(DATEPART(MINUTE, {0}))", date);
    }

    public override string FormatSecond(string date)
    {
      return string.Format("(DATEPART(SECOND, {0}))", date);
    }

    public override string FormatDateOnly(string date)
    {
      return string.Format("(CONVERT(DATETIME, CONVERT(CHAR(10), {0}, 102), 102))", date);
    }

    public override string FormatDate(string year, string month, string day)
    {
      // Joins year, month and day with dots and parses the text as style 102; single-digit months
      // and days are left unpadded.
      return string.Format("(CONVERT(DATETIME, CAST({0} AS VARCHAR(4)) + '.' + CAST({1} AS VARCHAR(2)) + '.' + CAST({2} AS VARCHAR(2)), 102))", year, month, day);
    }

    public override string FormatDateTime(string year, string month, string day, string hour, string minute)
    {
      // Builds text in style 121 (yyyy-mm-dd hh:mi:ss.mmm) with seconds and milliseconds fixed at
      // zero.
      return string.Format("(CONVERT(DATETIME, CAST({0} AS VARCHAR(4)) + '-' + CAST({1} AS VARCHAR(2)) + '-' + CAST({2} AS VARCHAR(2)) + ' ' + CAST({3} AS VARCHAR(2)) + ':' + CAST({4} AS VARCHAR(2)) + ':00.000', 121))", year, month, day, hour, minute);
    }

    public override string FormatPower(string number1, string number2)
    {
      // POWER returns the type of its first argument, so without the cast an integer base such as
      // POWER(2, -1) would yield 0.
      return string.Format("(POWER(CAST({0} AS DECIMAL(28,8)), {1}))", number1, number2);
    }

    public override string FormatTrunc(string number, string digits)
    {
      // A non-zero third ROUND argument truncates instead of rounding, so ROUND(2.57, 1, 1) gives
      // 2.50.
      return string.Format("(ROUND({0}, {1}, 1))", number, digits);
    }

    public override string FormatConcat(string value1, string value2)
    {
      // The + operator concatenates strings, but it adds numeric operands, and with the default
      // CONCAT_NULL_YIELDS_NULL setting a NULL operand makes the result NULL.
      return string.Format("({0} + {1})", value1, value2);
    }

    public override string FormatLength(string value)
    {
      // LEN ignores trailing spaces, so LEN('ab  ') is 2.
      return string.Format("(LEN({0}))", value);
    }

    public override string FormatStDev(string aggregate)
    {
      // STDEV is the sample standard deviation, while STDEVP below is the population one; VAR and
      // VARP follow the same split.
      return string.Format("(STDEV({0}))", aggregate);
    }

    public override string FormatStDevP(string aggregate)
    {
      return string.Format("(STDEVP({0}))", aggregate);
    }

    public override string FormatVar(string aggregate)
    {
      return string.Format("(VAR({0}))", aggregate);
    }

    public override string FormatVarP(string aggregate)
    {
      return string.Format("(VARP({0}))", aggregate);
    }
  }
}
