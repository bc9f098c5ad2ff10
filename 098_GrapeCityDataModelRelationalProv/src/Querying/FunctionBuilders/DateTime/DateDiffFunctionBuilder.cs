/*
 * Passes the first three argument expressions, in order, to FormatDateDiff and reports Int32 as
 * the result type through the base constructor. Extra arguments are ignored, and fewer than three
 * throw IndexOutOfRangeException.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DateDiffFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    internal DateDiffFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Int32)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "DateDiff";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDateDiff(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
    }
  }
}
