using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// A join tree: FirstTable is the root, and each relation in order joins one more table onto
    /// it.
    /// </summary>
    public class TableJoinQueryViewModel
    {
        public TableViewModel FirstTable { get; set; }

        public List<JoinRelationViewModel> JoinRelations { get; set; }
    }

    /// <summary>
    /// Joins Table onto the tables before it using JoinType and the listed conditions.
    /// </summary>
    public class JoinRelationViewModel
    {
        public string JoinType { get; set; }

        public TableViewModel Table { get; set; }

        /// <summary>
        /// Each condition compares one column on the left with one column on the right through
        /// Operator.
        /// </summary>
        public List<JoinConditionViewModel> Conditions { get; set; }
    }

    /// <summary>
    /// A table reference. Depending on TableType it can be a plain table, a custom SQL table or a
    /// union of nested Tables.
    /// </summary>
    public class TableViewModel
    {
        /// <summary>
        /// Held as a string even though it carries an index.
        /// </summary>
        public string Id { get; set; } // custom table reference Id in dataset doc, the value is the index of table in dataset doc except the index is 0 reference to top level

        public string TableType { get; set; } // // TableModelTypeNames.TableRelationInfo

        public string TableName { get; set; } // // e.g. : dbo.table

        public string Sql { get; set; } // for model create

        public string DataSourceId { get; set; } // for model create

        public string UnionType { get; set; } // for union

        public List<Dictionary<string, string>> UnionMap { get; set; } // for union

        public List<FilterExpression> Filters { get; set; } // list of filters for this table CDB-4504

        public List<FieldViewModel> SQlExpressions { get; set; } // list of sqlExpressions for this table CDB-4817

        /// <summary>
        /// Member tables of a union, combined through UnionType and UnionMap.
        /// </summary>
        public List<TableViewModel> Tables { get; set; }
    }

    public class JoinConditionViewModel
    {
        public JoinColumnViewModel LeftColumn { get; set; }

        public string Operator { get; set; }

        public JoinColumnViewModel RightColumn { get; set; }
    }

    /// <summary>
    /// Column reference. TableName is needed to tell apart columns with the same name in joined
    /// tables.
    /// </summary>
    public class JoinColumnViewModel
    {
        public string ColumnName { get; set; }

        public string TableName { get; set; }
    }
}
