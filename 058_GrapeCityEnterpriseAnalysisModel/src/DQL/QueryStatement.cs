/*
 * Holds the parsed parts of one select query: base entity, selected items, ordering, grouping,
 * joins, filter, having clause, distinct flag and limit. The filter can only be written through
 * SetFilter, which replaces it, and MergeFilter, which combines a new condition with the existing
 * one. Copy appends another statement's parts onto this one, and Clear resets them.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    /// <summary>
    /// define query is select query
    /// </summary>
    public class QueryStatement
    {
        public AttributeMode AttributeModel { get; set; } = AttributeMode.FullPath;

        public bool Distinct { get; set; } = false;

        public decimal? Limit { get; set; }

        public string BaseEntity { get; set; }

        /// <summary>
        /// Backing store for Filter; null means there is no filter condition.
        /// </summary>
        private ExpressionItem _filter = null;

        public ExpressionItem Filter
        {
            get
            {
                return _filter;
            }
        }

        public ExpressionItem Having { get; set; }

        public IQueryInfor QueryInfor { get; set; }

        public List<ExpressionItem> QueryItems { get; } = new List<ExpressionItem>();

        public List<ExpressionItem> OrderList { get; } = new List<ExpressionItem>();

        public List<ExpressionItem> GroupList { get; } = new List<ExpressionItem>();

        public JoinItemCollection JoinRelations { get; } = new JoinItemCollection();

        /// <summary>
        /// Sets the scalar values and appends the source's list entries, so entries already here
        /// are kept and both statements then share the same ExpressionItem objects.
        /// </summary>
        public void Copy(QueryStatement stmt)
        {
            this.Distinct = stmt.Distinct;
            this.Limit = stmt.Limit;
            this.BaseEntity = stmt.BaseEntity;
            this.QueryItems.AddRange(stmt.QueryItems);
            this.OrderList.AddRange(stmt.OrderList);
            this.GroupList.AddRange(stmt.GroupList);
            this.JoinRelations.AddRang(stmt.JoinRelations);
            this.SetFilter(stmt.Filter);
            this.Having = stmt.Having;
            this.QueryInfor = stmt.QueryInfor;
        }

        public void Clear()
        {
            this.Distinct = false;
            this.Limit = null;
            this.BaseEntity = null;
            this.QueryItems.Clear();
            this.OrderList.Clear();
            this.GroupList.Clear();
            this.JoinRelations.Clear();
            this.SetFilter(null);
            this.Having = null;
            this.QueryInfor = null;
        }

        /// <summary>
        /// A null argument leaves the filter unchanged; otherwise conditions chain left-deep, e.g.
        /// merging A, then B, then C gives And(And(A, B), C).
        /// </summary>
        public void MergeFilter(ExpressionItem filter)
        {
            if (filter == null)
            {
            }
            else if (this._filter == null)
            {
                this._filter = filter;
            }
            else
            {
                this._filter = new ExpressionItem("And", ExpressionType.Operator, new ExpressionItem[] { _filter, filter });
            }
        }

        public void SetFilter(ExpressionItem filter)
        {
            this._filter = filter;
        }
    }
}
