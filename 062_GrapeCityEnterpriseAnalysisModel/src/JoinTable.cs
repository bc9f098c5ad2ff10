/*
 * Defines join types, their SQL keywords and a table that joins its base table with the others.
 * Unless columns were added directly, a join table builds its columns on first read. It takes the
 * base table's columns, then each joined table's columns whose name is not yet taken. Each one is
 * wrapped as an attribute column that refers to the source column, and the result is cached in the
 * table's own collection.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public enum JoinType
    {
        Inner,
        Left,
        Right,
        Cross
    }

    public static class JoinTypeExtension
    {
        public static string SqlKeyword(this JoinType jointype)
        {
            switch (jointype)
            {
                case JoinType.Left:
                    {
                        return "Left join";
                    }

                case JoinType.Right:
                    {
                        return "Right Join";
                    }

                case JoinType.Cross:
                    {
                        return "Cross Join";
                    }

                // Inner, and any other value, gives the inner join keyword.
                default:
                    {
                        return "inner Join";
                    }
            }
        }
    }

    public class JoinTable : CombinationTable
    {
        private JoinType _jointype;

        /// <summary>
        /// The two-table form defaults to a left join, while the list form defaults to inner.
        /// </summary>
        public JoinTable(QueryTable mainTable, QueryTable joinTable, JoinType jointype = JoinType.Left) : base(mainTable, joinTable)
        {
            _jointype = jointype;
        }

        public JoinTable(IEnumerable<QueryTable> joinTables, JoinType jointype = JoinType.Inner) : base(joinTables)
        {
            _jointype = jointype;
        }

        public JoinType JoinType
        {
            get => _jointype;
            set => _jointype = value;
        }

        public IEnumerable<QueryTable> JoinTables => AdditionalTables;
        
        public override IEnumerable<QueryColumn> QueryColumns
        {
            get
            {
                // Once filled, the cache is returned as it is, so columns added to member tables
                // afterwards do not show.
                if (_queryColumns.Any())
                {
                    return _queryColumns;
                }
                else if (BaseTable == null)
                {
                    // An empty array is returned without filling the cache.
                    return new QueryColumn[0];
                }
                List<QueryColumn> columns = BaseTable.QueryColumns.ToList();
                foreach (var table in JoinTables)
                {
                    foreach (var col in table.QueryColumns)
                    {
                        // The name match is case-sensitive. A base table with Id and Name joined
                        // to one with Id and Price gives Id, Name and Price, where Id comes from
                        // the base.
                        if (!columns.Any(c => c.Name == col.Name))
                        {
                            columns.Add(col);
                        }
                    }
                }

                // Adding sets the parent of each new wrapper to this join table, while each source
                // column keeps its own parent.
                _queryColumns.AddRange(columns.Select(c => new AttributeColumn(new ExpressionItem(c, ExpressionType.Column))));

                return _queryColumns;
            }
        }
    }
}
