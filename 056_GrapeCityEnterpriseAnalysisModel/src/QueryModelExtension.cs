/*
 * Extension helpers used while compiling DAX into query tables: column lookup and naming,
 * detection of columns that need a CTE, attaching grouping dimensions to calculated columns, and
 * merging filters from the build context into a table. Name matching goes through IEquals
 * throughout. ApplyFilterContext merges the group dimension, each filter table and each compiled
 * filter expression into the target table, optionally rewriting bare boolean attributes for
 * sources without boolean support. Most methods mutate the passed table or its columns in place.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{

    internal static class QueryModelExtension
    {

        /// <summary>
        /// Boolean literals count as constants alongside plain constants.
        /// </summary>
        internal static bool IsConstantColumn(this QueryColumn col)
        {
            if (col.QueryItem.Type == ExpressionType.Constant ||
                col.QueryItem.Type == ExpressionType.ConstantTrue ||
                col.QueryItem.Type == ExpressionType.ConstantFalse)
            {
                return true;
            }
            return false;
        }

        internal static bool HasColumnName(this QueryTable table, string name)
            => table.QueryColumns.Any(c => c.Name.IEquals(name));

        internal static AttributeColumn SelectColumn(this QueryTable table, QueryColumn col)
            => SelectColumn(table, col.Name);

        /// <summary>
        /// A found column is wrapped as an Attribute expression; a missing one is tolerated only on
        /// a data-model table, where a bare-name attribute column is returned, otherwise it throws.
        /// </summary>
        internal static AttributeColumn SelectColumn(this QueryTable table, string colName)
        {
            var fCol = table.GetColumn(colName);
            if (fCol == null)
            {
                if (!table.IsOnDataModel())
                {
                    throw new InvalidOperationException($"Can not find column '{colName}' in table '{table.BaseEntity}'");
                }
                return new AttributeColumn(colName, null);
            }
            return new AttributeColumn(new ExpressionItem(fCol, ExpressionType.Attribute), null);
        }

        internal static QueryColumn GetColumn(this QueryTable table, QueryColumn col)
            => table.GetColumn(col.Name);

        internal static QueryColumn GetColumn(this QueryTable table, string colName)
          => table.QueryColumns.FirstOrDefault(c => c.Name.IEquals(colName));


        /// <summary>
        /// With a query column, an aliased one is matched by name and an unaliased one by equality;
        /// without one, the table column may match either NodeName or ItemName.
        /// </summary>
        internal static QueryColumn GetColumn(this QueryTable table, CompileNode node)
        {
            if (node.QueryColumn != null)
            {
                var nodeCol = node.QueryColumn;
                if (nodeCol.HasSetColumnName())
                {
                    return table.GetColumn(nodeCol.Name);
                }
                return table.QueryColumns.FirstOrDefault(c => c.Equals(nodeCol));
            }
            return table.QueryColumns.FirstOrDefault(c => c.Name.IEquals(node.NodeName) || c.Name.IEquals(node.ItemName));
        }

        /// <summary>
        /// Unaliased non-attribute columns get generated names, then any name already used earlier
        /// gets the shared counter appended. Example: [unaliased, attribute "Qty", unaliased, alias
        /// "Qty"] becomes C1, Qty, C2, Qty3, since the counter reached 3 after C2. The first column
        /// is never renamed for clashes, as nothing precedes it.
        /// </summary>
        internal static void MakeUniqueColumnName(this QueryTable table)
        {
            if (!table.QueryColumns.Any())
            {
                return;
            }
            var cols = table.QueryColumns.ToList();
            int colIndex = 1;
            QueryColumn firstCol = cols.First();
            if (!(firstCol is AttributeColumn) && !firstCol.HasSetColumnName())
            {
                firstCol.Name = $"C{colIndex++}";
            }
            for (int i = 1; i < cols.Count; i++)
            {
                var curCol = cols[i];
                if (!(curCol is AttributeColumn) && !curCol.HasSetColumnName())
                {
                    curCol.Name = $"C{colIndex++}";
                }
                var earlierCols = cols.Take(i);
                string orgName = curCol.Name;

                while (earlierCols.Any(c => c.Name.IEquals(curCol.Name)))
                {
                    curCol.Name = orgName + (colIndex++).ToString();
                }
            }
        }


        /// <summary>
        /// A calculated column with a query context, or any column that is neither calculated nor
        /// attribute, needs a CTE; otherwise the expression tree decides.
        /// </summary>
        internal static bool HasCTEColumns(this QueryColumn col)
        {
            if (col is CalculatedColumn calcwadd)
            {
                if (calcwadd.QueryContext != null)
                {
                    return true;
                }
            }
            else if (!(col is AttributeColumn))
            {
                return true;
            }
            return col.QueryItem.HasCTEColumn();
        }

        internal static bool HasCTEColumns(this IEnumerable<QueryColumn> cols)
            => cols.Any(c => c.HasCTEColumns());


        /// <summary>
        /// Null or column-less tables are not CTE tables.
        /// </summary>
        internal static bool IsCETTable(this QueryTable table)
        {
            if (table == null)
            {
                return false;
            }
            return HasCTEColumns(table.QueryColumns);
        }


        /// <summary>
        /// A null table or one with no columns counts as raw; any column makes it non-raw.
        /// </summary>
        internal static bool IsOnRawModel(this QueryTable table)
        {
            if (table == null)
            {
                return true;
            }
            if (table.QueryColumns.Any())
            {
                return false;
            }
            return true;
        }

        internal static bool HasSetColumnName(this QueryColumn col)
            => !string.IsNullOrEmpty(col.QueryItem.Alias);

        /// <summary>
        /// Recursively searches the expression tree for a calculated column carrying a query
        /// context.
        /// </summary>
        private static bool HasQueryContext(ExpressionItem expr)
        {
            if (expr.Value is CalculatedColumn col)
            {
                if (col.QueryContext != null)
                {
                    return true;
                }
            }
            if (expr.Arguments.Count == 0)
            {
                return false;
            }
            return expr.Arguments.Any(arg => HasQueryContext(arg));
        }

        private static bool HasAttributeColumn(ExpressionItem expr)
        {
            if (expr.Value is AttributeColumn)
            {
                return true;
            }
            if (expr.Arguments.Count == 0)
            {
                return false;
            }
            return expr.Arguments.Any(arg => HasAttributeColumn(arg));
        }

        /// <summary>
        /// Group-by columns are added only when dimensions exist, the column is calculated with an
        /// empty group-by, and its expression nests both a query context and an attribute. Each
        /// dimension is matched in the context's base table by Name or FieldName; unmatched ones
        /// are skipped.
        /// </summary>
        private static void AttachDimensions(QueryColumn col, IEnumerable<QueryColumn> dimensions)
        {
            if (!dimensions.Any())
            {
                return;
            }
            if (!(col is CalculatedColumn calcCol))
            {
                return;
            }
            var queryContext = calcCol.QueryContext;
            if (queryContext == null)
            {
                return;
            }
            if (!queryContext.GroupByContext.IsEmpty())
            {
                return;
            }
            if (!HasQueryContext(calcCol.QueryItem))
            {
                return;
            }
            if (!HasAttributeColumn(calcCol.QueryItem))
            {
                return;
            }

            foreach (var dimName in dimensions)
            {
                var dimCol = queryContext.BaseTable.QueryColumns.FirstOrDefault(c => c.Name.IEquals(dimName.Name) || c.FieldName.IEquals(dimName.FieldName));
                if (dimCol != null)
                {
                    queryContext.GroupByContext.Add(dimCol);
                }
            }
        }

        /// <summary>
        /// Dimensions come from the group dimension first, then the plain dimension, else the
        /// table's own attribute columns.
        /// </summary>
        internal static void AttachDimensions(this QueryTable table, IBuildContext context)
        {
            IEnumerable<QueryColumn> dimensions = null;
            if (!context.GroupDimension.IsEmpty())
            {
                dimensions = context.GroupDimension.Columns;
            }
            else if (!context.Dimension.IsEmpty())
            {
                dimensions = context.Dimension.Columns;
            }
            else
            {
                dimensions = table.QueryColumns.OfType<AttributeColumn>();
            }
            foreach (var col in table.QueryColumns.OfType<CalculatedColumn>())
            {
                AttachDimensions(col, dimensions);
            }
        }

        private static void GetReferenceAttribute(ExpressionItem expression, List<ExpressionItem> attrs)
        {
            if (expression.Type == ExpressionType.Attribute && attrs.FirstOrDefault(exps => exps.Equals(expression)) == null)
            {
                attrs.Add(expression);
            }
            else
            {
                expression.Arguments.ForEach(subExps => GetReferenceAttribute(subExps, attrs));
            }
        }

        /// <summary>
        /// Follows Attribute items through column references until a column whose item value is a
        /// string; constants, calculated columns with a query context, other column kinds and
        /// non-attribute items yield null.
        /// </summary>
        private static QueryColumn GetBaseColumn(QueryColumn col)
        {
            if (col == null)
            {
                return null;
            }
            if (col is CalculatedColumn calcwadd)
            {
                if (calcwadd.QueryContext != null)
                {
                    return null;
                }
            }
            else if (!(col is AttributeColumn))
            {
                return null;
            }
            if (col.IsConstantColumn())
            {
                return null;
            }

            if (col.QueryItem.Type == ExpressionType.Attribute)
            {
                if (col.QueryItem.Value is string)
                {
                    return col;
                }
                return GetBaseColumn(col.QueryItem.Value as QueryColumn);
            }
            return null;
        }

        /// <summary>
        /// The group dimension is merged first, then filter tables, then compiled filter
        /// expressions.
        /// </summary>
        internal static void ApplyFilterContext(this QueryTable table, IBuildContext buildContext)
        {
            table.GroupFilter.Merge(buildContext.GroupDimension);
            foreach (var filterTable in buildContext.FilterTables)
            {
                // Data-model filter tables contribute only their filter context; others are
                // cloned, attached, and their base columns added here when no column of that name
                // exists yet.
                if (filterTable.IsOnDataModel())
                {
                    table.FilterContext.Merge(filterTable.FilterContext);
                }
                else
                {
                    var filterTableClone = CalculatedTable.CloneTable(filterTable);
                    table.AddFilterTable(filterTableClone);

                    foreach (var f in filterTableClone.QueryColumns)
                    {
                        var col = GetBaseColumn(f);
                        if (col != null && table.GetColumn(col.Name) == null)
                        {
                            table.AddColumn(col);
                        }
                    }
                }
            }
            if (buildContext.Filters.Count > 0)
            {
                // Filters are compiled against this table as base, so their column references
                // resolve to it.
                IBuildContext context = new BuildContext(buildContext, false, false, false);
                context.SetBaseTable(table);
                foreach (var filter in buildContext.Filters)
                {
                    var (expression, queryContext) = context.Build(filter, true).GetCompiledExpresion(context);
                    if (!buildContext.IsSupportBoolean())
                    {
                        expression = OptimizeBooleanExpression(expression);
                    }
                    table.FilterContext.Merge(expression);
                }
            }
        }
        /// <summary>
        /// A bare attribute such as [IsActive] becomes NotEqualTo([IsActive], 0). Inside logic
        /// expressions each argument is rewritten recursively and replaced in place with Parent
        /// reset, so the passed expression is itself modified; other expressions are returned
        /// unchanged.
        /// </summary>
        internal static ExpressionItem OptimizeBooleanExpression(this ExpressionItem expression)
        {
            if (expression.Type == ExpressionType.Attribute)
            {
                return new ExpressionItem("NotEqualTo", ExpressionType.Function, expression, ExpressionItem.Zero);
            }
            else if (FunctionMapper.IsLogicExpression(expression))
            {
                for (int i = 0; i < expression.Arguments.Count; i++)
                {
                    var arg = expression.Arguments[i];
                    var arg1 = OptimizeBooleanExpression(arg);
                    if (!arg1.Equals(arg))
                    {
                        arg1.Parent = expression;
                        expression.Arguments[i] = arg1;
                    }
                }
            }
            return expression;
        }
        /// <summary>
        /// Returns the column names that occur more than once, as GetDuplicatedNames reports them.
        /// </summary>
        internal static IReadOnlyList<string> GetDuplicateNameColumns(this QueryTable table)
          => DaxExpressionExtension.GetDuplicatedNames(table.QueryColumns.Select(col => col.Name));
    }
}
