/*
 * Rewrites "full" joins (and, for SQLite, "right" joins) into shapes the base generator can emit.
 * Each full join becomes a UNION of two join chains that differ only in their last join step. Any
 * other join type goes to ModelGeneratorDefault unchanged, and HandledJoinQuery is the only
 * override.
 */
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;
using dotDataDataset = System.Data.DataSet;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Holds a table's datasource id, display name, database name, schema and alias as settable
    /// properties with no logic.
    /// </summary>
    internal class TableMetaInfo
    {
        public string DatasourceId { get; set; }
        public string DisplayTableName { get; set; }
        public string DbTableName { get; set; }
        public string DbTableSchema { get; set; }

        public string TableAlias { get; set; }
    }

    /// <summary>
    /// 为MySql的full outer join兼容性添加
    /// </summary>
    internal class MySqlModelGenerator : ModelGeneratorDefault
    {
        public MySqlModelGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
        {

        }

        protected override ResultSet HandledJoinQuery(string joinType, List<JoinCondition> conditions, ResultSet leftSet, ResultSet rightSet)
        {

            if (joinType == "full")
            {
                // When leftSet is already a JoinResult, that same object is used, so the LEFT JOIN
                // added below is appended to the caller's own join list.
                var joinSetLeft = leftSet as JoinResult ?? new JoinResult() { FirstResultSet = leftSet, JoinedResultSets = new() };
                // The joined list is copied before the LEFT JOIN is added below; doing these steps
                // the other way round would give this branch both a LEFT and a RIGHT JOIN. The
                // list is new, but its items are shared with the left branch.
                var joinSetRight = new JoinResult()
                {
                    FirstResultSet = joinSetLeft.FirstResultSet,
                    JoinedResultSets = joinSetLeft.JoinedResultSets.Select(s => s).ToList()
                };
                joinSetLeft.JoinedResultSets.Add(new JoinedResultSetItem() { JoinType = "LEFT JOIN", RightResultSet = rightSet, Conditions = conditions });
                joinSetRight.JoinedResultSets.Add(new JoinedResultSetItem() { JoinType = "RIGHT JOIN", RightResultSet = rightSet, Conditions = conditions });

                // A plain UNION drops duplicate rows, so matched rows produced by both branches
                // appear once.
                UnionResult uresult = new() { UnionType = "UNION", UnionedResults = new List<ResultSet>() { joinSetLeft, joinSetRight } };

                return uresult;
            }

            return base.HandledJoinQuery(joinType, conditions, leftSet, rightSet);
        }
    }

    internal class SQLiteModelGenerator : ModelGeneratorDefault
    {
        public SQLiteModelGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
        {

        }

        protected override ResultSet HandledJoinQuery(string joinType, List<JoinCondition> conditions, ResultSet leftSet, ResultSet rightSet)
        {

            if (joinType == "full")
            {
                // Both inputs are copied into new JoinResult objects, so the lists of the caller's
                // joins are not changed.
                var joinSetLeft = leftSet is JoinResult leftJoin
                    ? new JoinResult() { FirstResultSet = leftJoin.FirstResultSet, JoinedResultSets = leftJoin.JoinedResultSets.ToList() }
                    : new JoinResult() { FirstResultSet = leftSet, JoinedResultSets = new() };
                var joinSetRight = rightSet is JoinResult rightJoin
                    ? new JoinResult() { FirstResultSet = rightJoin.FirstResultSet, JoinedResultSets = rightJoin.JoinedResultSets.ToList() }
                    : new JoinResult() { FirstResultSet = rightSet, JoinedResultSets = new() };

                joinSetLeft.JoinedResultSets.Add(new JoinedResultSetItem() { JoinType = "LEFT JOIN", RightResultSet = rightSet, Conditions = conditions });
                // This branch starts from the right side and left-joins the left side on the same
                // conditions, which yields the unmatched right rows without a RIGHT JOIN.
                joinSetRight.JoinedResultSets.Add(new JoinedResultSetItem() { JoinType = "LEFT JOIN", RightResultSet = leftSet, Conditions = conditions });

                UnionResult uresult = new() { UnionType = "UNION", UnionedResults = new List<ResultSet>() { joinSetLeft, joinSetRight } };

                return uresult;
            }
            else if (joinType == "right")
            {
                // A right join of L and R is passed to the base as a left join of R and L.
                return base.HandledJoinQuery("left", conditions, rightSet, leftSet);
            }

            return base.HandledJoinQuery(joinType, conditions, leftSet, rightSet);
        }
    }
}
