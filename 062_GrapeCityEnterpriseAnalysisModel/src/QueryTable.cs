using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    /// <summary>
    /// Base of all model tables: owns its columns, filter, ordering, distinct flag and limit and
    /// offset.
    /// </summary>
    public abstract class QueryTable : ModelNode
    {
        protected QueryColumnCollections _queryColumns;

        protected FilterContext _filterContext;

        public abstract string BaseEntity { get; }

        public abstract IEnumerable<QueryColumn> QueryColumns { get; }

        public abstract RowContext GetRowContext();

        public OrderByContext OrderByContext { get; set; } = new OrderByContext();

        public bool Distinct { get; set; } = false;

        /// <summary>
        /// Internal flag, stored only; it is read nowhere in this class.
        /// </summary>
        internal bool IsValueTable { get; set; } = false;

        public QueryTable()
        {
            _queryColumns = new QueryColumnCollections(this);
            _filterContext = new FilterContext();
        }

        public IParameterCollection LocalFilterParameters { get; set; }

        public void AddColumn(QueryColumn col)
        {
            _queryColumns.Add(col);
        }

        public void AddColumns(IEnumerable<QueryColumn> columns)
        {
            _queryColumns.AddRange(columns);
        }

        public virtual FilterContext FilterContext
        {
            get => _filterContext;
        }

        public void SetFilterContext(FilterContext filterContext) => _filterContext = filterContext;

        /// <summary>
        /// Both limit and offset are null when not set.
        /// </summary>
        public long? Limit { get; set; }

        public long? Offset { get; set; }

        public bool IsAggregateTable()
        {
            // These checks read only the columns added to this table; columns that subclasses
            // compute in QueryColumns are not counted.
            return _queryColumns.Any(c => c.IsAggregate());
        }

        public bool IsNeedEvaluate()
        {
            return _queryColumns.Count != 0;
        }

        /// <summary>
        /// A table counts as a CTE once anything has taken it as a child.
        /// </summary>
        public bool IsCTE => Parent != null;

        public bool IsOnDataModel()
        {   
            // True only if every column is an attribute column naming a model attribute by string;
            // an empty table returns true.
            return this.QueryColumns.All(column =>
            {
                if (column is AttributeColumn col)
                {
                    if (col.QueryItem.Value is string)
                    {
                        return true;
                    }
                }
                return false;
            });
        }
    }
}
