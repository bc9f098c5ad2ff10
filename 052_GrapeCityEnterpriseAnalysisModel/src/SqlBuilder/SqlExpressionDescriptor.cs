using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>
    /// SQL text of an expression plus its result type, nullability and aggregate flag; descriptors
    /// can be chained through NextDescriptor.
    /// </summary>
    class SqlExpressionDescriptor
    {
        public SqlExpressionDescriptor(string sqlExpression, DataType expressionReturnType, bool isNullable)
            : this(sqlExpression, expressionReturnType, isNullable, false)
        {
        }

        public SqlExpressionDescriptor(string sqlExpression, DataType expressionReturnType, bool isNullable, bool isAggregate)
        {
            SqlExpression = sqlExpression ?? "NULL";
            ExpressionReturnType = expressionReturnType;
            IsNullable = isNullable;
            IsAggregate = isAggregate;
        }

        public string SqlExpression { get; set; }
        public DataType ExpressionReturnType { get; set; }
        public bool IsNullable { get; set; }
        public bool IsAggregate { get; set; }
        public SqlExpressionDescriptor NextDescriptor { get; set; }
    }

    /// <summary>A descriptor whose SQL text is a literal value.</summary>
    class SqlLiteralExpressionDescriptor : SqlExpressionDescriptor
    {
        public SqlLiteralExpressionDescriptor(string sqlExpression, DataType expressionReturnType, bool isNullable)
            : base(sqlExpression, expressionReturnType, isNullable, false)
        {
        }

        public string LiteralValue { get; set; }
    }
}
