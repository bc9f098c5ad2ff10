/*
 * Passes the first two argument expressions, in order, to FormatRound. No type is handed to the
 * base constructor. Instead, the result type copies the first argument's, so rounding a Decimal
 * reports Decimal and rounding a Double reports Double.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Math {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class RoundFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    internal RoundFunctionBuilder(SqlFunction formatter)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Round";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatRound(arguments[0].SqlExpression, arguments[1].SqlExpression);
    }

    protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
    {
      return arguments[0].ExpressionReturnType;
    }
  }
}
