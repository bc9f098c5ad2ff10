using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    /// <summary>
    /// Derived table wrapping another table; its columns start as clones of the base columns, so
    /// their Parent becomes this table.
    /// </summary>
    public class CalculatedTable : QueryTable
    {
        private QueryTable _baseEntity;

        public CalculatedTable(QueryTable baseEntity)
        {
            _baseEntity = baseEntity;
            _queryColumns.AddRange(_baseEntity.QueryColumns.Select(c => c.CloneColumn()));
        }

        /// <summary>
        /// Only the entity name is known here, so no columns are copied.
        /// </summary>
        public CalculatedTable(string tableName)
        {
            _baseEntity = new AttributeQueryTable(tableName);
        }

        public CalculatedTable(QueryTable baseEntity, IEnumerable<QueryColumn> queryItems)
        {
            _baseEntity = baseEntity;
            _queryColumns.AddRange(_baseEntity.QueryColumns.Select(c => c.CloneColumn()));
            _queryColumns.AddRange(queryItems);
        }

        /// <summary>
        /// A copy of the table that can be changed without changing the table: a table of the
        /// same kind over the same base, with copies of its columns (a measure column is shared) and
        /// its filter, order, group filter, filter tables and paging.
        /// </summary>
        public static QueryTable CloneTable(QueryTable table)
        {
            QueryTable clone;
            switch (table)
            {
                case null:
                    return null;
                case CalculatedTable calculated:
                    clone = new CalculatedTable(calculated._baseEntity, Enumerable.Empty<QueryColumn>(), false);
                    break;
                case AttributeQueryTable _:
                    clone = new AttributeQueryTable(table.BaseEntity);
                    break;
                case UnionTable union:
                    clone = new UnionTable(union.UnionTables.Prepend(union.BaseTable).Select(CloneTable), union.UnionAll);
                    break;
                default:
                    throw new System.NotSupportedException($"A {table.GetType().Name} cannot be cloned.");
            }
            table.CopyStateTo(clone);
            return clone;
        }

        private CalculatedTable(QueryTable baseEntity, IEnumerable<QueryColumn> queryItems, bool copyBaseColumns)
        {
            _baseEntity = baseEntity;
            _queryColumns.AddRange(queryItems);
        }

        /// <summary>A base given by entity name is switched to the named entity; a base table keeps its own.</summary>
        public override void ChangeBaseEntity(string entityName)
        {
            if (!string.IsNullOrEmpty(entityName) && _baseEntity is AttributeQueryTable)
            {
                // The base may be shared with a clone of this table, so a copy is changed.
                _baseEntity = CloneTable(_baseEntity);
                _baseEntity.ChangeBaseEntity(entityName);
            }
            else
            {
                base.ChangeBaseEntity(entityName);
            }
        }

        public override string BaseEntity
        {
            get
            {
                return _baseEntity?.BaseEntity;
            }    

        }

        public override IEnumerable<QueryColumn> QueryColumns => _queryColumns;

        public override RowContext GetRowContext()
        {
            RowContext context = new RowContext(this);
            // Row context is this table's attribute columns plus the base table's, with duplicates
            // dropped by Merge.
            context.Merge(_baseEntity.GetRowContext());
            return context;
        }
    }
}
