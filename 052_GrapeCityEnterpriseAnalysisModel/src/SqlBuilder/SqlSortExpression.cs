/*
 * Wraps an expression together with a sort direction. It copies the expression's field name and
 * field flag into the base, so it reports the same field as the expression it wraps.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    class SqlSortExpression : SqlExpression
    {
        internal SqlExpression Expression { get; private set; }

        internal SortDirection Direction { get; private set; }

        public SqlSortExpression(SqlExpression expr, SortDirection sortDirection)
            : base(expr.FieldName, expr.IsField)
        {
            Expression = expr;
            Direction = sortDirection;
        }
    }
}
