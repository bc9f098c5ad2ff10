/*
 * Makes deep copies of parsed SQL statements: nested parts are copied through their own Clone,
 * flags are assigned as they are, and null parts or list entries stay null.
 */
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public static class SQLStatementExtensions
    {
        /// <summary>
        /// The copy keeps the compound type and holds a clone of the inner statement, or null when
        /// there is none.
        /// </summary>
        public static CompoundSelectStatement Clone(this CompoundSelectStatement statement)
        {
            return new CompoundSelectStatement()
            {
                CompoundType = statement.CompoundType,
                Statement = statement.Statement?.Clone()
            };
        }

        public static SelectStatement Clone(this SelectStatement statement)
        {
            return new SelectStatement()
            {
                IsDistinct = statement.IsDistinct,
                Columns = statement.Columns?.Select(c => ((IExpression)c)?.Clone() as ColumnExpression).ToList(),
                CompoundStatements = statement.CompoundStatements?.Select(cs => cs == null ? null : cs.Clone()).ToList(),
                Groupby = statement.Groupby?.Clone(),
                IsCompound = statement.IsCompound,
                IsJoin = statement.IsJoin,
                JoinTables = statement.JoinTables?.Select(t => t == null ? null : t.Clone()).ToList(),
                Limit = statement.Limit,
                Offset = statement.Offset,
                Orderby = statement.Orderby?.Select(o => o == null ? null : o.Clone()).ToList(),
                TableOrSubquery = statement.TableOrSubquery?.Clone(),
                Where = statement.Where?.Clone(),
            };
        }
    }
}
