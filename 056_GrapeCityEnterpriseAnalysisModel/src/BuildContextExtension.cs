using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal static class BuildContextExtension
    {
        /// <summary>
        /// Builds the specified expression.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="bFilter">if set to <c>true</c> [b filter].</param>
        /// <returns>CompileNode.</returns>
        internal static CompileNode Build(this IBuildContext buildContext, DaxExpressionItem expression, bool bFilter = false)
            => buildContext.DaxCompiler.Build(buildContext, expression, bFilter);

        /// <summary>
        /// Builds the attribute.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="bFilter">if set to <c>true</c> [b filter].</param>
        /// <returns>CompileNode.</returns>
        internal static CompileNode BuildAttribute(this IBuildContext buildContext, DaxExpressionItem expression, bool bFilter = false)
            => buildContext.DaxCompiler.BuildAttribute(buildContext, expression, bFilter);

        /// <summary>
        /// Builds the entity.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="expression">The expression.</param>
        /// <returns>CompileNode.</returns>
        internal static CompileNode BuildEntity(this IBuildContext buildContext, DaxExpressionItem expression)
            => buildContext.DaxCompiler.BuildEntity(buildContext, expression);

        /// <summary>
        /// Gets the next name of the entity.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <returns>System.String.</returns>
        internal static string GetNextEntityName(this IBuildContext buildContext)
            => buildContext.DaxCompiler.GetNextEntityName();

        /// <summary>
        /// Selects the column.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="column">The column.</param>
        /// <returns>AttributeColumn.</returns>
        /// <exception cref="System.InvalidOperationException">Base entity is empty in current context</exception>
        internal static AttributeColumn SelectColumn(this IBuildContext buildContext, QueryColumn column)
        {
            // Column selection needs a base table, so a missing base table raises an error instead
            // of a null return.
            if (buildContext.BaseTable == null)
                throw new InvalidOperationException("Base entity is empty in current context");
            return buildContext.BaseTable.SelectColumn(column);
        }

        /// <summary>
        /// Selects the column.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>AttributeColumn.</returns>
        /// <exception cref="System.InvalidOperationException">Base entity is empty in current context</exception>
        internal static AttributeColumn SelectColumn(this IBuildContext buildContext, string columnName)
        {
            if (buildContext.BaseTable == null)
                throw new InvalidOperationException("Base entity is empty in current context");
            return buildContext.BaseTable.SelectColumn(columnName);
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>QueryColumn.</returns>
        /// <exception cref="System.InvalidOperationException">Base entity is empty in current context</exception>
        internal static QueryColumn GetColumn(this IBuildContext buildContext, string columnName)
        {
            if (buildContext.BaseTable == null)
                throw new InvalidOperationException("Base entity is empty in current context");
            return buildContext.BaseTable.GetColumn(columnName);
        }

        /// <summary>
        /// Gets the next name of the attribute.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <returns>System.String.</returns>
        internal static string GetNextAttributeName(this IBuildContext buildContext)
            => buildContext.DaxCompiler.GetNextAttributeName();

        /// <summary>
        /// Gets the default name of the attribute.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="table">The table.</param>
        /// <returns>System.String.</returns>
        internal static string GetDefaultAttributeName(this IBuildContext buildContext, QueryTable table)
        {
            // Fallback order for a default attribute: first selected column, then first key name,
            // then first attribute of the base entity. The last step assumes the entity exists and
            // has at least one attribute.
            if (table.QueryColumns.Any())
            {
                return table.QueryColumns.FirstOrDefault().FieldName;
            }

            var priKeyNames = buildContext.GetPrimaryKeyNames(table);

            if (priKeyNames.Any())
            {
                return priKeyNames.FirstOrDefault();
            }

            return buildContext.DataModel.GetEntity(table.BaseEntity).Attributes.FirstOrDefault().Name;
        }

        /// <summary>
        /// Gets the primary key names.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="table">The table.</param>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        internal static IEnumerable<string> GetPrimaryKeyNames(this IBuildContext buildContext, QueryTable table)
        {
            var entity = buildContext.DataModel.GetEntity(table.BaseEntity);

            if (entity == null)
                return new string[] { };

            // Primary keys take priority; an entity without them falls back to its unique columns.
            // Both return an empty array when nothing is found.
            var priKeyNames = entity.PrimaryKeys.Select(attr => attr.Name).ToArray();

            if (priKeyNames.Length > 0)
                return priKeyNames;

            return entity.UniqueColumns.Select(attr => attr.Name).ToArray();
        }

        /// <summary>
        /// Gets the primary columns.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="table">The table.</param>
        /// <returns>IEnumerable&lt;QueryColumn&gt;.</returns>
        internal static IEnumerable<QueryColumn> GetPrimaryColumns(this IBuildContext buildContext, QueryTable table)
        {
            var entity = buildContext.DataModel.GetEntity(table.BaseEntity);

            if (entity == null)
                return new QueryColumn[] { };

            var priKeyNames = buildContext.GetPrimaryKeyNames(table);

            // Column names are qualified as "Entity.Attribute", for example "Customer.Id".
            return priKeyNames.Select(name => new AttributeColumn(entity.Name + "." + name, null));
        }

        /// <summary>
        /// Selects all attributes.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="table">The table.</param>
        /// <exception cref="System.InvalidOperationException">Can not find entity '" + table.BaseEntity + "'.</exception>
        internal static void SelectAllAttributes(this IBuildContext buildContext, QueryTable table)
        {
            //只有dimension定义的表需要查询所有列
            if (!table.IsOnDataModel())
            {
                // A table that is not on the data model has no entity to expand, so nothing is
                // added.
                return;
            }

            var dimension = buildContext.DataModel.GetEntity(table.BaseEntity);
            if (dimension == null)
            {
                throw new InvalidOperationException("Can not find entity '" + table.BaseEntity + "'.");
            }
            foreach (var attr in dimension.Attributes)
            {
                var colName = dimension.Name + "." + attr.Name;
                // The case-insensitive name check keeps repeated calls from adding duplicate
                // columns.
                if (!table.QueryColumns.Any(c => c.Name.IEquals(colName)))
                {
                    table.AddColumn(new AttributeColumn(colName, null));
                }
            }
        }

        /// <summary>
        /// Merges the context.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="ctxColumns">The CTX columns.</param>
        /// <param name="newBaseTableName">New name of the base table.</param>
        /// <returns>QueryContext.</returns>
        internal static QueryContext MergeContext(this IBuildContext buildContext,
            List<Common.ExpressionItem> attributes, List<QueryColumn> ctxColumns, string newBaseTableName = null)
        {
            // IsQueryOnModel always returns true, so this returns the current query context
            // whenever no context columns are passed, even if the attributes list is not empty;
            // the attributes are then never merged.
            if (buildContext.IsQueryOnModel() && ctxColumns.Count == 0)
            {
                return buildContext.GetQueryContext();
            }
            var baseTable = buildContext.BaseTable;

            //attributes col
            var columns = new List<QueryColumn>();
            //ADD Sub table attributes columns.
            foreach (var attr in attributes)
            {
                // Attributes are looked up on the base table by display name; a miss means the
                // attribute belongs to a sub entity and becomes a new attribute column, unless the
                // base is a calculated table, where that is an error.
                var column = baseTable.GetColumn(attr.DisplayName());
                //sub entity.
                if (column == null)
                {
                    //if query on calculated table and the column is not on basetable ,then throw Exception
                    if (baseTable.IsCETTable())
                    {
                        throw new InvalidOperationException($"{attr.DisplayName()} is not a attribute on the base table");
                    }
                    column = new AttributeColumn(attr, null);
                }

                columns.Add(column);
            }
            columns.AddRange(ctxColumns);

            // Each calculated column that carries its own query context adds its group-by columns,
            // so the outer query keeps the dimensions the inner calculation was grouped on. Names
            // already present are not added again.
            var calColumns = columns.OfType<CalculatedColumn>().ToList();
            GroupByContext ctxGBC = new GroupByContext();
            foreach (var calCol in calColumns)
            {
                if (calCol.QueryContext != null)
                {
                    ctxGBC.Merge(calCol.QueryContext.GroupByContext);
                    foreach (var dimCol in calCol.QueryContext.GroupByContext.Columns)
                    {
                        if (!(columns.FindIndex(c => c.Name.IEquals(dimCol.Name)) >= 0))
                        {
                            columns.Add(dimCol);
                        }
                    }
                }
            }

            var ctx = buildContext.GetQueryContext();
            //if never use expression column, don't create new table.
            if (!columns.Any())
            {
                //if there is no context , return null .
                if (ctx == null)
                    return null;
                // Nothing to add, but the base entity is still switched so callers see the
                // requested table name.
                ctx.BaseTable.ChangeBaseEntity(newBaseTableName);
                return ctx;
            }

            //if there is no sub query yet , we will generate a cet based on the columns .
            if (ctx == null)
            {
                // An explicit new base table name wins; otherwise the first attribute column that
                // has a non-empty base entity names the table. Example: columns Product.Color and
                // a calculated column give table name "Product".
                var tableName = newBaseTableName ?? columns.OfType<AttributeColumn>().Where(attr => !string.IsNullOrEmpty(attr.BaseEntity))?.FirstOrDefault()?.BaseEntity;
                if (tableName == null)
                {
                    // No column points at a base entity, so the compiler hands out a generated
                    // entity name to keep calculated tables distinct.
                    tableName = buildContext.GetNextEntityName();
                }
                var calTable = new CalculatedTable(tableName);
                calTable.AddColumns(columns);
                return new QueryContext(calTable);
            }

            //we have sub query .
            var query = ctx.BaseTable;

            //ADD dim columns (color, sales people and so on )
            List<QueryColumn> subQueryRemoveColumns = new List<QueryColumn>();
            // Sub-query columns whose names match an incoming column (case-insensitive) are
            // removed first, so the merged query holds one column per name and the incoming
            // definition replaces the old one.
            foreach (var dimCol in query.QueryColumns)
            {
                if (columns.Any(c => c.Name.IEquals(dimCol.Name)))
                    subQueryRemoveColumns.Add(dimCol);
            }

            // Removal runs in a second loop because removing inside the loop over QueryColumns
            // would change the collection while it is being enumerated.
            foreach (var col in subQueryRemoveColumns)
            {
                query.RemoveColumn(col);
            }

            //ADD expression columns 
            foreach (var col in columns)
            {
                //cet or virtual attributes
                if (col.HasSetColumnName())
                {
                    // Columns that have a set column name are matched through the query's own
                    // lookup; other columns are matched by Equals against each existing column.
                    if (query.GetColumn(col) == null)
                    {
                        query.AddColumn(col);
                    }
                    continue;
                }
                //on Data Set
                if (query.QueryColumns.FirstOrDefault(c => col.Equals(c)) == null)
                {
                    query.AddColumn(col);
                }
            }

            //change base entity
            ctx.BaseTable.ChangeBaseEntity(newBaseTableName);
            //只有query在数据模型上时根据数据模型进行语法分析，否则什么都不处理
            if (!ctx.BaseTable.IsOnDataModel())
            {
                // A query that is not on the data model keeps no filter context, since filters can
                // only be analysed against the model.
                ctx.BaseTable.FilterContext.Clear();
            }

            // Group-by columns gathered from calculated columns are mapped to the columns now in
            // the base table by name. If no column has that name, null is added to the group-by
            // context.
            foreach (var dimCol in ctxGBC.Columns)
            {
                var baseDimCol = ctx.BaseTable.QueryColumns.FirstOrDefault(c => c.Name.IEquals(dimCol.Name));
                ctx.GroupByContext.Add(baseDimCol);
            }
            return ctx;
        }

        /// <summary>
        /// Determines whether the specified build context has dimension.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <returns><c>true</c> if the specified build context has dimension; otherwise, <c>false</c>.</returns>
        internal static bool HasDimension(this IBuildContext buildContext)
        {
            if (buildContext.BaseTable == null)
                return false;
            // A dimension exists when the base table's group filter is non-empty.
            return !buildContext.BaseTable.GroupFilter.IsEmpty();
        }

        internal static bool IsSupportBoolean(this IBuildContext buildContext)
        {
            // A missing context or model counts as boolean support; only a known provider can say
            // otherwise.
            if (buildContext == null)
            {
                return true;
            }
            if (buildContext.DataModel == null)
            {
                return true;
            }
            return AnalysisModel.ProviderInfo.SyntaxProviderFactory.GetSyntaxProvider(buildContext.DataModel.Provider).IsSupportBoolean;
        }

        private static bool IsQueryOnModel(this IBuildContext buildContext)
        {
            if (buildContext.BaseTable == null)
            {
                return true;
            }
            return true;
        }
    }
}
