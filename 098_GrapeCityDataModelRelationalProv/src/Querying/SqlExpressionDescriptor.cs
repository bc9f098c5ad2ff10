/*
 * Describes one translated SQL expression: its SQL text, return type, nullability and whether it
 * aggregates, with NextDescriptor linking a further descriptor.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using GrapeCity.DataModel.SemanticModeling.Extensibility;

  class SqlExpressionDescriptor
  {
    /// <summary>
    /// The three-argument form marks the expression as non-aggregate.
    /// </summary>
    public SqlExpressionDescriptor(string sqlExpression, SqlDataType expressionReturnType, bool isNullable):this(sqlExpression, expressionReturnType, isNullable, false)
    {
    }

    public SqlExpressionDescriptor(string sqlExpression, SqlDataType expressionReturnType, bool isNullable, bool isAggregate)
    {
      // A null text becomes the SQL keyword NULL, so construction never stores null text.
      if (sqlExpression == null)
        sqlExpression = "NULL"; 
      SqlExpression = sqlExpression;
      ExpressionReturnType = expressionReturnType;
      IsNullable = isNullable;
      IsAggregate = isAggregate;
    }

    public string SqlExpression { get; set; }
    public SqlDataType ExpressionReturnType { get; set; }
    public bool IsNullable { get; set; }
    public bool IsAggregate { get; set; }
    public SqlExpressionDescriptor NextDescriptor { get; set; } 
  }
}
