/*
 * Builds a Not predicate from a single operand. A Bit operand first gets " = 1" appended so it
 * reads as a predicate. An operand of Unknown type yields the literal NULL, and the return type is
 * then Unknown as well; otherwise the base decides the type. The stored name is only reported and
 * never checked: every instance formats Not.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Logical {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class UnaryLogicalFunctionBuilder : FunctionBuilder
  {
    private readonly string _functionName;
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Boolean;

    internal UnaryLogicalFunctionBuilder(string functionName, SqlFunction formatter) : base(SqlDataType.Boolean)
    {
      _functionName = functionName;
      _formatter = formatter;
    }

    public override string FunctionName => _functionName;

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      var descriptor = arguments[0];
      // For example, Bit [Flag] becomes "[Flag] = 1" before FormatNot wraps it.
      if (descriptor.ExpressionReturnType == SqlDataType.Bit)
        descriptor.SqlExpression = descriptor.SqlExpression + " = 1";

      if (descriptor.ExpressionReturnType == SqlDataType.Unknown)
        return "NULL";
      return _formatter.FormatNot(descriptor.SqlExpression);
    }

    protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
    {
      if (arguments[0].ExpressionReturnType == SqlDataType.Unknown)
        return SqlDataType.Unknown;
      return base.OnCalculateReturnDataType(arguments);
    }
  }
}
