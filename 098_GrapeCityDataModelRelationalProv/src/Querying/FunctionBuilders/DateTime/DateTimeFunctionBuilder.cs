/*
 * Passes the first five argument expressions, in their given order, to FormatDateTime and reports
 * DateTime as the result type through the base constructor. Extra arguments are ignored, and fewer
 * than five throw IndexOutOfRangeException before any formatting happens.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DateTimeFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.DateTime;

    public DateTimeFunctionBuilder(SqlFunction formatter) : base(SqlDataType.DateTime)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "DateTime";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDateTime(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression, arguments[3].SqlExpression, arguments[4].SqlExpression);
    }
  }
}
