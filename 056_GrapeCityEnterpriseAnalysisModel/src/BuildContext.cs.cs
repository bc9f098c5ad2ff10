/*
 * Holds the state one DAX compile step works in: the base table the expression builds on, the
 * filter tables and filter expressions in force, the column and group-by dimensions, and an
 * optional cache of already compiled expressions. The second constructor makes a child context
 * from a parent and takes over only the parts its flags choose. DaxBuildEngine.Build reads the
 * cache through GetQueryNode before compiling and stores its result through AddQueryNode
 * afterwards. GetQueryContext turns the base table and the group dimension into a QueryContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal class BuildContext: IBuildContext
    {
        private IDaxExpressionBuilder               _builder;
        private IModelContext                       _dataModel;
        /// <summary>
        /// These are parallel lists: the compiled node for _expressions[i] is _queryNodes[i], which
        /// is why AddQueryNode always adds to both together.
        /// </summary>
        private List<DaxExpressionItem>             _expressions = new List<DaxExpressionItem>();
        private List<CompileNode>                   _queryNodes = new List<CompileNode>();

        private QueryTable                          _baseTable;
        private List<QueryTable>                    _filterTables;
        private List<DaxExpressionItem>             _filters;
        private ColumnContext                       _dimension;
        private GroupByContext                      _groupDimension;

        /// <summary>
        /// This is false unless a caller sets it. While it is false, AddQueryNode stores nothing
        /// and GetQueryNode always returns null, so every expression is compiled afresh.
        /// </summary>
        internal bool                               UseBuildCache { get; set; }
       
        internal BuildContext(IDaxExpressionBuilder builder, IModelContext dataModel, QueryTable baseTable)
        {
            _builder = builder;
            _dataModel = dataModel;
            _baseTable = baseTable;
            _filterTables = new List<QueryTable>();
            _filters = new List<DaxExpressionItem>();
            _dimension = new GroupByContext();
            _groupDimension = new GroupByContext();
        }

        /// <summary>
        /// Starts from the parent's compiler and data model with no base table, empty filter lists
        /// and empty dimensions, then copies in only the parts the flags ask for. The filter lists
        /// are new lists filled with the parent's entries, so adding filters here leaves the
        /// parent's lists unchanged. The build cache and UseBuildCache are not taken over.
        /// </summary>
        internal BuildContext(IBuildContext ctx, bool inheritBaseTable, bool transferFilterContext, bool transferDimensionFilter)
            : this(ctx.DaxCompiler, ctx.DataModel, null)
        {
            if (inheritBaseTable)
                _baseTable = CalculatedTable.CloneTable(ctx.BaseTable);

            if (transferFilterContext)
            {
                _filterTables.AddRange(ctx.FilterTables);
                _filters.AddRange(ctx.Filters);
                _dimension.Merge(ctx.Dimension);
            }
            if(transferDimensionFilter)
            {
                _groupDimension.Merge(ctx.GroupDimension);
            }
        }

        public IDaxExpressionBuilder DaxCompiler
        {            
            get
            {
                return _builder;
            }
        }

        public IModelContext DataModel
        {
            get
            {
                return _dataModel;
            }
        }

        public void AddQueryNode(DaxExpressionItem expr, CompileNode nodeDesc)
        {
            if (!UseBuildCache)
                return;

            _expressions.Add(expr);
            _queryNodes.Add(nodeDesc);
        }

        public CompileNode GetQueryNode(DaxExpressionItem expr)
        {
            if (!UseBuildCache)
                return null;

            // FindIndex returns the first match, so if an equal expression was stored twice, the
            // earlier node is returned.
            int n = _expressions.FindIndex( exp =>
            {
                return exp.ExpressionEquals(expr);
            });

            if (n < 0 || n >= _expressions.Count)
                return null;

            return _queryNodes[n];
        }
        /// <summary>
        /// collect the context to update
        /// </summary>
        public QueryContext GetQueryContext()
        {
            if (BaseTable == null)
                return null;

            // The steps below work on the CloneTable result rather than on BaseTable itself.
            QueryTable baseTable = CalculatedTable.CloneTable(BaseTable);
            QueryContext context = new QueryContext(baseTable);
            // This branch is taken only for a table on the data model whose group-filter columns
            // all have no CTE columns. A group-filter column is kept when its name is in
            // GroupDimension and the model has a consistent path from the table's base entity to
            // the column's entity. For example, with group-filter columns Region and Year and a
            // GroupDimension holding only Year, only Year is kept, and only if the path check
            // passes.
            if(baseTable.IsOnDataModel() && baseTable.GroupFilter.Columns.All(c => !c.HasCTEColumns())) 
            {
                GroupByContext groupContext = new GroupByContext();
                string entityName = baseTable.BaseEntity;
                foreach (var col in baseTable.GroupFilter.Columns)
                {

                    // A column with no EntityName falls back to its BaseEntity for the path check.
                    string entity = string.IsNullOrEmpty(col.EntityName) ? col.BaseEntity : col.EntityName;
                    
                    if (GroupDimension.Columns.Any(c => c.Name.IEquals(col.Name)) &&
                        DataModel.HasConsistentPath(entityName, entity))
                    {
                        groupContext.Add(col);
                    }
                }

                context.GroupByContext.Merge(groupContext);

                // On a table that is not on the raw model, each kept column that is missing by
                // name from the context's base table is added to it.
                if(!baseTable.IsOnRawModel())
                {
                    foreach(var col in context.GroupByContext.Columns)
                    {
                        if(context.BaseTable.GetColumn(col.Name) == null)
                        {
                            context.BaseTable.AddColumn(col);
                        }
                    }
                }
            }
            else
            {
                // Otherwise a group-filter column is kept only when the base table already has a
                // column of that name and the name is in GroupDimension. The base table's own
                // column object is added, not the group-filter one.
                GroupByContext groupContext = new GroupByContext();
                foreach (var col in baseTable.GroupFilter.Columns)
                {
                    var baseColumn = context.BaseTable.GetColumn(col.Name);
                    if (baseColumn != null && GroupDimension.Columns.Any(c => c.Name.IEquals(col.Name)))
                    {
                        groupContext.Add(baseColumn);
                    }
                }

                context.GroupByContext.Merge(groupContext);
            }

            return context;
        }

        public QueryTable BaseTable
        {
            get
            {
                return _baseTable;
            }
        }

        public void SetBaseTable(QueryTable baseTable)
        {
            _baseTable = baseTable;
        }

        public void AddFilter(QueryTable filterTable)
        {
            _filterTables.Add(filterTable);
        }

        public IReadOnlyList<QueryTable> FilterTables
        {
            get
            {
                return _filterTables;
            }
        }

        public void AddFilter(DaxExpressionItem filter)
        {
            _filters.Add(filter);
        }

        public IReadOnlyList<DaxExpressionItem> Filters
        {
            get
            {
                return _filters;
            }
        }

        /// <summary>
        /// Clears both filter lists but leaves Dimension and GroupDimension as they are.
        /// </summary>
        public void ClearAllFilters()
        {
            _filterTables.Clear();
            _filters.Clear();
        }

        /// <summary>
        /// Acts on GroupDimension only, not on FilterTables or Filters: it removes the first item
        /// whose name matches by IEquals, and does nothing when no item matches.
        /// </summary>
        public void RemoveFilter(string name)
        {
            var column = _groupDimension.Items.FirstOrDefault(c => c.Name.IEquals(name));
            if (column != null)
                _groupDimension.Remove(column);
        }

        public ColumnContext Dimension
        {
            get
            {
                return _dimension;
            }
        }

        public GroupByContext GroupDimension
        {
            get
            {
                return _groupDimension;
            }
        }
    }
}
