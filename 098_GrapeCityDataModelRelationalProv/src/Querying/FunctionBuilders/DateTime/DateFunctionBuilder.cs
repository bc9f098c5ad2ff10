/*
 * Passes the first three argument expressions, in their given order, to FormatDate and reports
 * DateTime as the result type through the base constructor. Arguments beyond the third are
 * ignored, while fewer than three throw IndexOutOfRangeException.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DateFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.DateTime;

    public DateFunctionBuilder(SqlFunction formatter) : base(SqlDataType.DateTime)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Date";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDate(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
    }
  }
}
