/*
 * Passes the first three argument expressions, in order, to FormatDateAdd and reports DateTime as
 * the result type through the base constructor. Any further arguments are ignored, and fewer than
 * three throw IndexOutOfRangeException.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DateAddFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    public DateAddFunctionBuilder(SqlFunction formatter) : base(SqlDataType.DateTime)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "DateAdd";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDateAdd(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
    }
  }
}
