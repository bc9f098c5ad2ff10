using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    /// <summary>
    /// Questions the MongoDB command converter asks of parsed SQL expressions.
    /// </summary>
    internal static class MongoDBExpressionExtensions
    {
        /// <summary>
        /// The literal's value in its own type; a NULL literal gives <paramref name="nullValue"/>.
        /// </summary>
        public static object GetLiteralValue(this LiteralValueExpression literal, object nullValue)
        {
            var (value, _) = DataTypeHelper.GetLiteralValueAndType(literal);
            return value is DBNull ? nullValue : value;
        }

        /// <summary>
        /// A call of one of the aggregation functions MongoDB groups by (COUNT, SUM, MAX, MIN, AVG),
        /// alone or as the single content of a select column.
        /// </summary>
        public static bool IsAggregationFunc(this IExpression expression)
        {
            if (expression is ColumnExpression column)
            {
                return column.SubExpressions?.Count == 1 && column.SubExpressions[0].IsAggregationFunc();
            }
            return expression is FunctionExpression function
                && MongoDBConstants.SupportedAggregationFunctions.ContainsKey(function.FunctionName.ToUpperInvariant());
        }

        /// <summary>
        /// A select column that is a literal only.
        /// </summary>
        public static bool IsLiteralExpression(this ColumnExpression column)
        {
            return column.SubExpressions?.Count == 1 && column.SubExpressions[0] is LiteralValueExpression;
        }
    }
}
