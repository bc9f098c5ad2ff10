using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Elements;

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
