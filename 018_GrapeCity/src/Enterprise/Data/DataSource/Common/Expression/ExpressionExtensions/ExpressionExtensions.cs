/*
 * Extension methods that pick the name used to refer to a table: the alias when one is set,
 * otherwise the table name. One works on table sources, the other on column references.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression.ExpressionExtensions
{
    public static class ExpressionExtensions
    {
        public static string TableIdentifier(this TableOrSubquery tableOrSubquery)
        {
            // An empty alias counts as absent, so the result falls back to Name, which may itself
            // be null.
            if (!string.IsNullOrEmpty(tableOrSubquery.Alias))
            {
                return tableOrSubquery.Alias;
            }
            else
            {
                return tableOrSubquery.Name;
            }
        }

        public static string TableIdentifier(this ColumnExpression columnExpression)
        {
            if (!string.IsNullOrEmpty(columnExpression.TableAlias))
            {
                return columnExpression.TableAlias;
            }
            else
            {
                return columnExpression.TableName;
            }
        }
    }
}
