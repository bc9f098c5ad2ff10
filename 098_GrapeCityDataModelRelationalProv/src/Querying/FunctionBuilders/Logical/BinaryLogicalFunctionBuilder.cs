/*
 * Builds And and Or predicates from two operands. Bit operands are first made into predicates by
 * appending " = 1". If either operand's type is Unknown, the whole expression becomes the literal
 * NULL and the return type is also Unknown; otherwise the return type comes from the base. The
 * name is fixed at construction, and only And and Or are formatted; any other name throws
 * NotSupportedException at format time.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Logical {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;

  internal class BinaryLogicalFunctionBuilder : FunctionBuilder
  {
    private readonly string _functionName;
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Boolean;

    public BinaryLogicalFunctionBuilder(string functionName, SqlFunction formatter) : base(SqlDataType.Boolean)
    {
      _functionName = functionName;
      _formatter = formatter;
    }

    public override string FunctionName => _functionName;

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      var leftDescriptor = arguments[0];
      var rightDescriptor = arguments[1];

      // For example, a Bit [A] And a Boolean [B] passes "[A] = 1" and "[B]" to FormatAnd. Without
      // the suffix, a Bit value would stand where SQL expects a predicate.
      if (leftDescriptor.ExpressionReturnType == SqlDataType.Bit)
        leftDescriptor.SqlExpression = leftDescriptor.SqlExpression + " = 1";
      if (rightDescriptor.ExpressionReturnType == SqlDataType.Bit)
        rightDescriptor.SqlExpression = rightDescriptor.SqlExpression + " = 1";

      // OnCalculateReturnDataType applies the same Unknown test, so the NULL text and the Unknown
      // type stay in step. The suffix above cannot affect this test because it only changes text
      // for Bit operands.
      if (leftDescriptor.ExpressionReturnType == SqlDataType.Unknown
        || rightDescriptor.ExpressionReturnType == SqlDataType.Unknown)
        return "NULL";
      switch (_functionName)
      {
        case "And":
          return _formatter.FormatAnd(leftDescriptor.SqlExpression, rightDescriptor.SqlExpression);
        case "Or":
          return _formatter.FormatOr(leftDescriptor.SqlExpression, rightDescriptor.SqlExpression);
        default:
          throw new System.NotSupportedException(string.Format("Function {0} is not supported.", _functionName));
      }
    }

    protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
    {
      // An Unknown on either side makes the whole result Unknown; otherwise the type the base was
      // constructed with applies.
      if (arguments[0].ExpressionReturnType == SqlDataType.Unknown
        || arguments[1].ExpressionReturnType == SqlDataType.Unknown)
        return SqlDataType.Unknown;
      return base.OnCalculateReturnDataType(arguments);
    }
  }
}
