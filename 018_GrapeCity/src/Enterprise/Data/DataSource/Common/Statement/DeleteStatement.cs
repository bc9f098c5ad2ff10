/*
 * Plain data holders for the parts of parsed SQL statements. DELETE, INSERT and UPDATE statements
 * are ISQLStatement types with a fixed StatementType, so callers can switch on Type before
 * casting. Helper pieces describe compound selects, joined tables, ORDER BY columns and GROUP BY
 * clauses with an optional HAVING. None of these classes checks its contents.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Statement
{
    public class DeleteStatement : ISQLStatement
    {
        #region Properties
        public StatementType Type => StatementType.Delete;

        public QualifiedTableName Table { get; set; }
        public IExpression Where { get; set; }
        #endregion Properties
    }

    public class InsertStatement : ISQLStatement
    {
        #region Properties
        public StatementType Type => StatementType.Insert;

        public QualifiedTableName Table { get; set; }

        public System.Collections.Generic.IList<string> Columns { get; set; }

        /// <summary>
        /// Each inner list holds the value expressions of one row, so VALUES (1, 2), (3, 4) gives
        /// two inner lists of two expressions each.
        /// </summary>
        public System.Collections.Generic.IList<System.Collections.Generic.IList<IExpression>> Values { get; set; }
        #endregion Properties
    }

    public class CompoundSelectStatement
    {
        #region Properties
        public SelectStatement Statement { get; set; }
        /// <summary>
        /// A new instance is a UNION ALL unless CompoundType is set.
        /// </summary>
        public CompoundType CompoundType { get; set; } = CompoundType.UnionAll;
        #endregion Properties
    }

    public class JoinTable
    {
        #region Properties
        public TableOrSubquery Table { get; set; }
        public JoinType JoinType { get; set; }
        public IExpression JoinContraints { get; set; }
        #endregion Properties
    }

    public class OrderbyColumn
    {
        #region Properties
        public ColumnExpression Column { get; set; }

        /// <summary>
        /// The sort direction is kept as free text, and nothing here checks its value.
        /// </summary>
        public string Order { get; set; }
        #endregion Properties
    }

    public class GroupbyClause
    {
        #region Properties
        public System.Collections.Generic.IList<ColumnExpression> Columns { get; set; }

        public IExpression Having { get; set; }
        #endregion Properties
    }

    public class UpdateStatement : ISQLStatement
    {
        #region Properties
        public StatementType Type => StatementType.Update;

        public System.Collections.Generic.IList<AssignExpression> Assignments { get; set; }

        public QualifiedTableName Table { get; set; }

        /// <summary>
        /// An UPDATE and a DELETE both keep their filter as an expression tree, the same kind of
        /// tree that InferColumnType walks.
        /// </summary>
        public IExpression Where { get; set; }
        #endregion Properties
    }
}
