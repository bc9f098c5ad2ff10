/*
 * Combines an ordered list of tables, and both constructors make this table the parent of every
 * member. The first member is the base table and supplies the base entity; the rest are the
 * additional tables. The row context holds only this table's own attribute columns, not those of
 * its members.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public abstract class CombinationTable : QueryTable
    {
        private List<QueryTable> _queryTables;

        protected CombinationTable(QueryTable mainTable, QueryTable joinTable)
        {
            _queryTables = new List<QueryTable>();
            _queryTables.Add(mainTable);
            _queryTables.Add(joinTable);
            SetParent();
        }

        protected CombinationTable(IEnumerable<QueryTable> queryTables)
        {
            _queryTables = new List<QueryTable>(queryTables);
            SetParent();
        }

        private void SetParent()
        {
            _queryTables.ForEach(t => t.Parent = this);
        }

        /// <summary>
        /// Null when the list is empty, which only the enumerable constructor allows; BaseEntity is
        /// then null too.
        /// </summary>
        public QueryTable BaseTable => _queryTables.FirstOrDefault();

        public IEnumerable<QueryTable> AdditionalTables => _queryTables.Skip(1);

        public override string BaseEntity => BaseTable?.BaseEntity;

        public override RowContext GetRowContext()
        {
            return new RowContext(this);
        }
    }
}
