/*
 * Holds the context of a query over one base table: filter tables, a filter context, and group-by
 * and order-by contexts. The filter context starts null and is created on the first merge.
 * PassContext carries all of this over to a new base table, and CloneContext does the same with
 * the current base table. Equality checks the base table by reference and the filter tables by
 * count plus membership. The filter, order and group contexts are compared by their own ordered
 * equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class QueryContext : ModelNode
    {
        private List<QueryTable> _filterTables;

        public QueryTable BaseTable { get; private set; }


        public FilterContext FilterContext { get; set; }

        /// <summary>
        /// Groups by the base table's attribute columns; columns already grouped are skipped.
        /// </summary>
        public void GroupByBaseTableColumns()
        {
            GroupByContext.Merge(BaseTable.GetRowContext().Columns);
        }

        public void GroupByBaseTablePartialColumns(IEnumerable<QueryColumn> Columns)
        {
            GroupByContext.Merge(Columns);
        }


        public GroupByContext GroupByContext { get; private set; } = new GroupByContext();

        public OrderByContext OrderByContext { get; private set; } = new OrderByContext();

        public QueryContext(QueryTable baseTable)
        {
            BaseTable = baseTable;
            // The table's parent becomes this context, so the table's IsCTE becomes true.
            BaseTable.Parent = this;
            _filterTables = new List<QueryTable>();
        }

        public IEnumerable<QueryTable> FilterTables => _filterTables;

        public void ClearFilterTables()
        {
            _filterTables.Clear();
        }

        public void AddFilterTable(QueryTable filterTable)
        {
            _filterTables.Add(filterTable);
        }

        public void AddFilterTables(IEnumerable<QueryTable> filterTables)
        {
            _filterTables.AddRange(filterTables);
        }

        public QueryContext PassContext(QueryTable newBaseTable)
        {
            QueryContext context = new QueryContext(newBaseTable);
            // Filter tables are shared by reference, not copied.
            _filterTables.ForEach(filterTable => context.AddFilterTable(filterTable));

            if (FilterContext != null)
            {
                // The conditions are folded into one and expression, so [a, b] here becomes
                // [and(a, b)] there. Under Equals the two contexts are therefore unequal.
                context.MergeFilterContext(FilterContext.Filter);
            }
            // Group and order entries are shared objects, and the merge keeps them distinct.
            context.GroupByContext.Merge(GroupByContext.Columns);
            context.OrderByContext.Merge(OrderByContext.Columns);

            return context;
        }

        public QueryContext CloneContext()
        {
            // This reuses the base table, so that table's parent becomes the new context.
            return PassContext(BaseTable);
        }

        /// <summary>
        /// Groups by every attribute column of the base table; the filter context is left as it is.
        /// </summary>
        public void ConvertRowContextToFilterContext()
        {
            GroupByBaseTableColumns();
        }


        public void MergeFilterContext(IEnumerable<ExpressionItem> filters)
        {
            foreach (var filter in filters)
            {
                MergeFilterContext(filter);
            }
        }

        public void MergeFilterContext(ExpressionItem filter)
        {
            // Creating the context with a null filter gives an empty one, because the base
            // constructor's merge skips nulls.
            if (FilterContext == null)
            {
                FilterContext = new FilterContext(filter);
            }
            else
            {
                FilterContext.Merge(filter);
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is QueryContext ctx))
            {
                return false;
            }

            // Compared by reference: equal contexts must share one table object.
            if (!(BaseTable == ctx.BaseTable))
            {
                return false;
            }

            // Order does not matter, so [t1, t2] equals [t2, t1].
            if (_filterTables.Count != ctx.FilterTables.Count())
            {
                return false;
            }

            foreach (var filterTable in ctx.FilterTables)
            {
                if (!_filterTables.Contains(filterTable))
                {
                    return false;
                }
            }

            if (FilterContext == null)
            {
                if (ctx.FilterContext != null)
                {
                    return false;
                }
            }
            else if (!FilterContext.Equals(ctx.FilterContext))
            {
                return false;
            }

            if (OrderByContext == null)
            {
                if (ctx.OrderByContext != null)
                {
                    return false;
                }
            }
            else
            {
                if (!OrderByContext.Equals(ctx.OrderByContext))
                {
                    return false;
                }
            }

            // Group columns are compared in order.
            if (!GroupByContext.Equals(ctx.GroupByContext))
            {
                return false;
            }
            return true;
        }
    }
}
