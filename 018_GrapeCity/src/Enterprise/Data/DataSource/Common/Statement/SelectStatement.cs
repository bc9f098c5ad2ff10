using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Statement
{
    /// <summary>
    /// Model of a SELECT. TableOrSubquery is the first source; JoinTables follow it when IsJoin is
    /// set, and CompoundStatements (UNION / UNION ALL) follow the whole select when IsCompound is set.
    /// </summary>
    public class SelectStatement : ISQLStatement
    {
        #region Properties
        public StatementType Type => StatementType.Select;

        public bool IsDistinct { get; set; }

        public System.Collections.Generic.IList<ColumnExpression> Columns { get; set; }

        public TableOrSubquery TableOrSubquery { get; set; }

        public bool IsJoin { get; set; }

        public System.Collections.Generic.IList<JoinTable> JoinTables { get; set; }

        public IExpression Where { get; set; }

        public GroupbyClause Groupby { get; set; }

        public System.Collections.Generic.IList<OrderbyColumn> Orderby { get; set; }

        public int? Limit { get; set; }

        public int? Offset { get; set; }

        public bool IsCompound { get; set; }

        public System.Collections.Generic.IList<CompoundSelectStatement> CompoundStatements { get; set; }
        #endregion Properties
    }
}
