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

        /// <summary>True when a column of that name was found and removed.</summary>
        public bool RemoveColumn(string name)
        {
            var column = GetColumn(name);
            return column != null && _queryColumns.Remove(column);
        }

        public bool RemoveColumn(QueryColumn column)
        {
            return _queryColumns.Remove(column);
        }

        /// <summary>The column of that name, compared ignoring case; null when there is none.</summary>
        public QueryColumn GetColumn(string name)
        {
            return QueryColumns.FirstOrDefault(column => string.Equals(column.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The column equal to the given one, else the column of the same name.</summary>
        public QueryColumn GetColumn(QueryColumn column)
        {
            return QueryColumns.FirstOrDefault(c => c.Equals(column)) ?? GetColumn(column.Name);
        }

        /// <summary>The group-by columns of the outer query that this table's rows are filtered by.</summary>
        public GroupByContext GroupFilter { get; } = new GroupByContext();

        /// <summary>Tables whose rows filter the rows of this table; each becomes a child of it.</summary>
        public IReadOnlyList<QueryTable> FilterTables => _filterTables;

        private readonly List<QueryTable> _filterTables = new List<QueryTable>();

        public void AddFilterTable(QueryTable table)
        {
            table.Parent = this;
            _filterTables.Add(table);
        }

        public void AddFilterTables(IEnumerable<QueryTable> tables)
        {
            foreach (var table in tables.ToList())
            {
                AddFilterTable(table);
            }
        }

        /// <summary>Makes the table read from the named entity; a null or empty name keeps it.</summary>
        public virtual void ChangeBaseEntity(string entityName)
        {
            if (!string.IsNullOrEmpty(entityName) && entityName != BaseEntity)
            {
                throw new System.NotSupportedException($"The base entity of a {GetType().Name} cannot be changed.");
            }
        }

        /// <summary>
        /// Copies the columns, filter, order, group filter, filter tables and paging of this table to the
        /// given one; a column bound to a query context cannot be copied and is handed on as it is.
        /// </summary>
        internal void CopyStateTo(QueryTable table)
        {
            table.AddColumns(QueryColumns.Select(column => column is CalculatedColumn { QueryContext: not null } ? column : column.CloneColumn()));
            table._filterContext = new FilterContext(FilterContext.Expressions);
            table.OrderByContext = new OrderByContext();
            table.OrderByContext.Merge(OrderByContext.Columns);
            table.GroupFilter.Merge(GroupFilter);
            table.AddFilterTables(FilterTables.Select(CalculatedTable.CloneTable));
            table.Distinct = Distinct;
            table.IsValueTable = IsValueTable;
            table.LocalFilterParameters = LocalFilterParameters;
            table.Limit = Limit;
            table.Offset = Offset;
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
