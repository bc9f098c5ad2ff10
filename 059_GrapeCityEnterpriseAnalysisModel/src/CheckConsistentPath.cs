/*
 * Walks a query table tree and prunes group-by columns. For each calculated column that carries
 * its own query context, it drops group-by columns whose entity has no consistent path to the
 * entity of that context's base table. Combination tables are handled by recursing into the base
 * table and then each additional table. Union columns are handled by visiting their calculated
 * columns that have a context. Entity lookup and path checks both go through the model context
 * given at construction, and the tree is edited in place, so the same table instance is returned.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    class CheckConsistentPath : IQueryTableOptimizer
    {
        IModelContext _model;

        internal CheckConsistentPath(IModelContext model)
        {
            _model = model;
        }

        /// <summary>
        /// Dispatches on the table kind. For a plain table, calculated columns are visited first
        /// and then union columns, and each pass edits group-by lists in place.
        /// </summary>
        public QueryTable Optimize(QueryTable table)
        {
            if (table is CombinationTable combinTable)
            {
                return OptimizeCombinationTable(combinTable);
            }
            else
            {
                //处理计算列
                var calCols = table.QueryColumns.OfType<CalculatedColumn>();
                // Only calculated columns with a query context own a group-by list to prune; the
                // others are skipped.
                var hasContextCalCols = calCols.Where(c => c.QueryContext != null);
                foreach (var calCol in hasContextCalCols)
                {
                    OptimizeCalculatedColumn(calCol);
                }

                //处理union Columns
                var unioncolumns = table.QueryColumns.OfType<UnionColumns>().ToList();
                foreach (var unioncol in unioncolumns)
                {
                    OptimizeUnionColumns(unioncol);
                }

                return table;
            }
        }

        //处理Query table 节点中包含calculatedcolumn情况
        private void OptimizeCalculatedColumn(CalculatedColumn column)
        {
            // If the host entity cannot be resolved there is nothing to check paths against, so
            // the column is left untouched.
            var hostEntity = _model.GetEntity(column.QueryContext.BaseTable.BaseEntity);
            if (hostEntity is null) return;
            // Removals are collected here and applied after the loop, so the group-by context is
            // not changed while its columns are being enumerated.
            var removeColumns = new System.Collections.Generic.List<QueryColumn>();
            foreach (var col in column.QueryContext.GroupByContext.Columns)
            {
                var colEntityName = col.EntityName;

                // A column without an explicit entity name falls back to the base entity of its
                // own table.
                if (string.IsNullOrEmpty(colEntityName))
                {
                    colEntityName = col.Table.BaseEntity;
                }

                var colEntity = _model.GetEntity(colEntityName);

                // Columns whose entity cannot be resolved, and columns of the host entity itself,
                // are always kept.
                if (colEntity is null) continue;
                if (hostEntity == colEntity) continue;//同一个entity下的排查

                var attributeName = col.FieldName;
                if (colEntity.GetAttribute(attributeName) is null)
                {
                    attributeName = colEntity.Attributes.FirstOrDefault().Name;
                }

                // The path check uses the same entity name that was looked up above.
                if (!_model.HasConsistentPath(hostEntity.Name, colEntityName))
                {
                    removeColumns.Add(col);
                }
            }

            foreach (var col in removeColumns)
            {
                column.QueryContext.GroupByContext.Remove(col);
            }
        }

        //处理union Columns下的节点
        private void OptimizeUnionColumns(UnionColumns column)
        {
            var allcalCols = column.Columns.OfType<CalculatedColumn>();
            var contextcalCols = allcalCols.Where(c => c.QueryContext != null);
            foreach (var calCol in contextcalCols)
            {
                OptimizeCalculatedColumn(calCol);
            }
        }

        //递归处理combinTable下的节点
        private CombinationTable OptimizeCombinationTable(CombinationTable combinTable)
        {
            // Each sub-table goes back through Optimize, so nested combination tables are handled
            // recursively; return values are ignored because the edits are made in place.
            Optimize(combinTable.BaseTable);

            foreach (var t in combinTable.AdditionalTables)
            {
                Optimize(t);
            }

            return combinTable;
        }
    }
}
