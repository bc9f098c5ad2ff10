/*
 * Wraps another table with an extra filter. Columns, base entity and row context all come from the
 * original table. The filter context joins this table's own condition with the original's.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class FilterTable : QueryTable
    {
        private QueryTable _originalTable;

        public FilterTable(QueryTable originalTable, ExpressionItem filter)
        {
            _originalTable = originalTable;
            _filterContext.Merge(filter);
        }

        public override string BaseEntity
        {
            get
            {
                return _originalTable.BaseEntity;
            }
        }

        public override RowContext GetRowContext() => _originalTable.GetRowContext();


        public override FilterContext FilterContext
        {
            get
            {
                // A new context is built on every read, so adding to it changes neither table's
                // list. Own conditions come first, and a condition equal to one of the original's
                // appears once.
                var ctx = new FilterContext();
                ctx.Merge(_filterContext);
                ctx.Merge(_originalTable.FilterContext);
                return ctx;
            }
        }

        public override IEnumerable<QueryColumn> QueryColumns => _originalTable.QueryColumns;
    }
}
