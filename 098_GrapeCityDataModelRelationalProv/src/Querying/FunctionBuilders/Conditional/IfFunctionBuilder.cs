/*
 * Builds the SQL for a three-argument conditional: the first argument is the condition, and the
 * second and third are the two branch expressions. All three are handed in order to the
 * formatter's FormatIf. The reported result type is copied from the second argument, so the third
 * argument's type has no say in it.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conditional {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class IfFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    internal IfFunctionBuilder(SqlFunction formatter)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "If";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      // A Bit condition is a value, not a predicate, so it is compared with 1 before use; for
      // example a Bit column [Active] becomes "1 = [Active]". The condition is then passed through
      // WrapNullable.
      var expressionDescriptor = arguments[0];
      if (expressionDescriptor.ExpressionReturnType == SqlDataType.Bit)
        expressionDescriptor.SqlExpression = "1 = " + expressionDescriptor.SqlExpression;
      expressionDescriptor = WrapNullable(expressionDescriptor);
      var sqlExpressionDescriptor1 = arguments[1];
      var sqlExpressionDescriptor2 = arguments[2];
      return _formatter.FormatIf(expressionDescriptor.SqlExpression, sqlExpressionDescriptor1.SqlExpression, sqlExpressionDescriptor2.SqlExpression);
    }

    protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
    {
      return arguments[1].ExpressionReturnType;
    }
  }
}
