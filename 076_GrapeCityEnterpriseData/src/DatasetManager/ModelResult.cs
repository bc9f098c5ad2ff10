/*
 * Result-set tree the generators build: ResultSet subclasses for a raw table, an outer grouping
 * wrapper, a join and a union, each holding projected fields from NormalField and its subclasses.
 * Join and union results compute their Columns from their children instead of storing them.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// 字段简单投影
    /// </summary>
    public class NormalField
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 投影别名
        /// </summary>
        public string Alias { get; set; }

        public bool IsTemp { get; set; } = false;
    }

    public class SqlExpressionField : NormalField
    {
        public string Expression { get; set; }
        public bool IsGroupExpression { get; set; }
    }

    /// <summary>
    /// 聚合字段
    /// </summary>
    public class AggregationField : NormalField
    {
        public string Aggregation { get; set; }
    }

    /// <summary>
    /// 聚合表达式
    /// </summary>
    public class AggregationExpressionField : NormalField
    {
        public string Aggregation { get; set; }
        public string Expression { get; set; }
    }

    /// <summary>
    /// Columns and Name apply to every node; subclasses nest other result sets as children.
    /// </summary>
    public abstract class ResultSet
    {
        public virtual IList<NormalField> Columns { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Wraps InnerResultSet with aggregate and group-by lists applied on top of it.
    /// </summary>
    public class OuterTableResult : ResultSet
    {
        public ResultSet InnerResultSet { get; set; }
        public IList<string> Aggregate { get; set; }
        public IList<NormalField> GroupBy { get; set; }
    }

    public class RawTableResult : ResultSet
    {
        public IList<DataSetFilter> Filter { get; set; }
        public string TableName { get; set; }
        public string TableSchema { get; set; }
    }

    public class JoinResult : ResultSet
    {
        public override IList<NormalField> Columns
        {
            get
            {
                // Columns are the first set's columns followed by each joined right set's, in list
                // order, rebuilt on every read.
                return FirstResultSet.Columns.Concat(JoinedResultSets.SelectMany(s => s.RightResultSet.Columns)).ToList();
            }
            // The setter writes the base value, which this getter never reads.
            set => base.Columns = value;
        }
        public ResultSet FirstResultSet { get; set; }
        public List<JoinedResultSetItem> JoinedResultSets { get; set; }
    }

    public class JoinedResultSetItem
    {
        public string JoinType { get; set; }
        public ResultSet RightResultSet { get; set; }
        public List<JoinCondition> Conditions { get; set; }
    }

    class UnionResult:ResultSet
    {
        public override IList<NormalField> Columns
        {
            get
            {
                // The first member's columns stand for the whole union; with an empty list, First
                // throws.
                return this.UnionedResults.First().Columns;
            }
            set => base.Columns = value;
        }

        public IList<ResultSet> UnionedResults { get; set; }
        public string UnionType { get; set; }
    }

}
