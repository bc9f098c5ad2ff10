/*
 * One class serves several date-part functions. The name given at construction is reported as
 * FunctionName and, at format time, selects which formatter method receives the first argument's
 * expression. Every name reports Int32 as the result type. Week is the only part that also depends
 * on culture. Names outside the switch are accepted by the constructor and fail only when
 * formatted.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DatepartFunctionBuilder : FunctionBuilder
  {
    private readonly string _functionName;
    private readonly SqlFunction _formatter;
    private readonly System.Globalization.CultureInfo _culture;

    private const SqlDataType _returnType = SqlDataType.Int32;

    internal DatepartFunctionBuilder(string functionName, SqlFunction formatter, IServiceProvider serviceProvider) : base(SqlDataType.Int32)
    {
      _functionName = functionName;
      _formatter = formatter;

      // The culture is fixed here, once. A null service provider, or one returning no
      // ICultureInfoProvider, falls back to the current thread's culture at construction time.
      var culture = serviceProvider?.Get<ICultureInfoProvider>();
      _culture = culture != null ? culture.Culture : System.Threading.Thread.CurrentThread.CurrentCulture;
    }

    public override string FunctionName => _functionName;

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      // String switch matching is ordinal and case-sensitive, so "day" does not match "Day" and
      // reaches the default case.
      switch (_functionName)
      {
        case "Day":
          return _formatter.FormatDay(arguments[0].SqlExpression);
        case "DayOfWeek":
          return _formatter.FormatDayOfWeek(arguments[0].SqlExpression);
        case "DayOfYear":
          return _formatter.FormatDayOfYear(arguments[0].SqlExpression);
        case "Hour":
          return _formatter.FormatHour(arguments[0].SqlExpression);
        case "Minute":
          return _formatter.FormatMinute(arguments[0].SqlExpression);
        case "Month":
          return _formatter.FormatMonth(arguments[0].SqlExpression);
        case "Quarter":
          return _formatter.FormatQuarter(arguments[0].SqlExpression);
        case "Second":
          return _formatter.FormatSecond(arguments[0].SqlExpression);
        case "Week":
          // Week numbering depends on which weekday starts a week, so the stored culture's
          // FirstDayOfWeek is passed along; for example a culture starting weeks on Monday passes
          // DayOfWeek.Monday.
          return _formatter.FormatWeek(arguments[0].SqlExpression, _culture.DateTimeFormat.FirstDayOfWeek);
        case "Year":
          return _formatter.FormatYear(arguments[0].SqlExpression);
        default:
          throw new System.NotSupportedException(string.Format("Function {0} is not supported.", _functionName));
      }
    }
  }
}
