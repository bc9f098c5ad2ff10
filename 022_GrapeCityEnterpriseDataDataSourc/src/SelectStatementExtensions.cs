/*
 * Collects the names of the tables that a SELECT statement reads. It walks the main FROM source,
 * then each joined source, then each member of a compound statement. Subqueries and compound
 * members recurse through the public entry point, so each nested level is de-duplicated on its own
 * before the outer level merges it. Table-valued function sources add no names.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// SelectStatement的扩展方法
    /// </summary>
    public static class SelectStatementExtensions
    {
        /// <summary>
        /// 获取SELECT语句中引用的表名
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        public static IReadOnlyList<string> GetReferencedSourceTableNames(this SelectStatement statement)
        {
            // Distinct uses the default string comparer, which is case-sensitive, so "Orders" and
            // "orders" both remain.
            return ParseSelectStatement(statement).Distinct().ToList();
        }

        /// <summary>
        /// 解析 SelectStatement
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        private static IEnumerable<string> ParseSelectStatement(SelectStatement statement)
        {
            if (statement != null)
            {
                // A missing FROM source stops the whole statement: its joins and compound members
                // are not visited either.
                if (statement.TableOrSubquery is null)
                    yield break;

                foreach (var tableName in ParseTableOrSubQuery(statement.TableOrSubquery))
                {
                    yield return tableName;
                }

                // A null join list or an empty one is skipped.
                if (statement.JoinTables?.Any() == true)
                {
                    foreach (var joinTable in statement.JoinTables)
                    {
                        foreach (var tableName in ParseTableOrSubQuery(joinTable.Table))
                        {
                            yield return tableName;
                        }
                    }
                }

                // Compound members are walked only when IsCompound is true, even if
                // CompoundStatements has entries.
                if (statement.IsCompound)
                {
                    if (statement.CompoundStatements?.Any() == true)
                    {
                        foreach (var compoundStatement in statement.CompoundStatements)
                        {
                            foreach (var tableName in GetReferencedSourceTableNames(compoundStatement.Statement))
                            {
                                yield return tableName;
                            }
                        }
                    }
                }
            }
        }

        private static IEnumerable<string> ParseTableOrSubQuery(TableOrSubquery tableOrSubquery)
        {
            if (tableOrSubquery != null)
            {
                // A table-valued function source yields nothing, even if SubQueryStatement or Name
                // is also set.
                if (tableOrSubquery.TableValuedFunctionQuery != null)
                {
                    yield break;
                }

                // A subquery takes precedence over Name, so a name set on a subquery source is not
                // returned.
                if (tableOrSubquery.SubQueryStatement != null)
                {
                    foreach (var tableName in GetReferencedSourceTableNames(tableOrSubquery.SubQueryStatement))
                    {
                        yield return tableName;
                    }
                }
                else if (!string.IsNullOrEmpty(tableOrSubquery.Name))
                {
                    yield return tableOrSubquery.Name;
                }
            }
        }
    }
}
