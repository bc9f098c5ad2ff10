namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public static class ColumnExpressionExtensions
    {
        /// <summary>
        /// True for the wildcard column (*, or table.*), which names no column of its own.
        /// </summary>
        public static bool IsKeywordExpr(this ColumnExpression columnExpression)
        {
            return !columnExpression.IsExpression && columnExpression.ColumnName == "*";
        }
    }
}
