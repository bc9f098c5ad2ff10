/*
 * Passes the first two argument expressions, in order, to FormatTrunc. No type is given to the
 * base constructor. Instead, the reported result type copies the first argument's, so truncating a
 * Decimal yields Decimal and an Int32 yields Int32.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Math {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class TruncFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    internal TruncFunctionBuilder(SqlFunction formatter)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Trunc";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatTrunc(arguments[0].SqlExpression, arguments[1].SqlExpression);
    }

    protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
    {
      return arguments[0].ExpressionReturnType;
    }
  }
}
