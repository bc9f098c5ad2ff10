/*
 * An expression descriptor that also carries a LiteralValue string, set after construction; the
 * three-argument constructor marks it non-aggregate.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using GrapeCity.DataModel.SemanticModeling.Extensibility;

  class SqlLiteralExpressionDescriptor : SqlExpressionDescriptor
  {
    public SqlLiteralExpressionDescriptor(string sqlExpression, SqlDataType expressionReturnType, bool isNullable)
      : base(sqlExpression, expressionReturnType, isNullable, false) { }

    public SqlLiteralExpressionDescriptor(string sqlExpression, SqlDataType expressionReturnType, bool isNullable, bool isAggregate) : base(sqlExpression, expressionReturnType, isNullable, isAggregate) { }

    public string LiteralValue { get; set; }
  }
}
