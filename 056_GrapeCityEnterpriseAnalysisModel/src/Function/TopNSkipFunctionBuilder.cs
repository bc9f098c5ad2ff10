/*
 * Compiles TopNSkip(top, skip, table, orderItem [ASC|DESC], ...) into a table that holds one page
 * of rows. The table argument is compiled first and the ordering arguments are parsed. A
 * row-number column computed by RowNumberW over that ordering is then added to a copy of the
 * table's columns. A filter keeps rows whose number lies after skip and at or before top plus
 * skip, and the returned table exposes every column except the row number.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class TopNSkipFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName => "TopNSkip";

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Top count, skip count and table are required; order items are optional.
            if (arguments.Count < 3)
                throw new InvalidOperationException($"No overload for function '{FunctionName}' takes {arguments.Count} arguments");

            var newBuildContext = ChangeBuildContext(buildContext, false, true, true);
            var tableNode = BuildTableNode(newBuildContext, arguments[2]);

            var orderItems = new List<DaxExpressionItem>();
            // An order item may be followed by ASC or DESC, matched in any case after ToUpper and
            // consumed by advancing i; any other following argument is read as the next order
            // item, and an item with no direction defaults to ascending.
            for (int i = 3; i < arguments.Count; i++)
            {
                var orderItem = arguments[i];
                bool isAsc = true;
                if (i + 1 < arguments.Count)
                {
                    var direction = arguments[i + 1].Value.ToString().ToUpper();
                    if (direction == "ASC")
                    {
                        isAsc = true;
                        i++;
                    }
                    else if (direction == "DESC")
                    {
                        isAsc = false;
                        i++;
                    }
                }
                orderItem.IsASC = isAsc;
                orderItems.Add(orderItem);
            }

            var table = tableNode.QueryTable;
            // A table with no selected columns gets all of its attributes selected so the ranked
            // copy has columns to carry.
            if (!table.QueryColumns.Any())
                newBuildContext.SelectAllAttributes(table);

            // With no order items, rows are numbered by the table's default attribute.
            if (orderItems.Count < 1)
            {
                var defaultAttribute = newBuildContext.GetDefaultAttributeName(table);
                orderItems.Add(new DaxExpressionItem(defaultAttribute, DaxExpressionType.AttributeName, null));
            }

            var orderBy = new DaxExpressionItem("OrderBy", DaxExpressionType.Function, orderItems, null);
            var rowNumber = new DaxExpressionItem("RowNumberW", DaxExpressionType.Function, new[] { new DaxExpressionItem(null, DaxExpressionType.Empty, null), orderBy }, null);
            var rowNumberColumn = newBuildContext.Build(rowNumber, false).GetCompiledColumnOnBaseTable(newBuildContext);
            rowNumberColumn.Name = "RowNumber";

            var rankedTable = new AttributeQueryTable(tableNode.QueryTable.BaseEntity);
            rankedTable.AddColumns(tableNode.QueryTable.QueryColumns.Select(attr => new AttributeColumn(new ExpressionItem(attr, ExpressionType.Column), null)));
            rankedTable.AddColumn(rowNumberColumn);

            var topCount = arguments[0];
            var skipCount = arguments[1];
            var upperBound = new DaxExpressionItem("+", DaxExpressionType.Operator, new[] { topCount, skipCount }, null);
            // Worked example: top 5 and skip 10 give RowNumber > 10 and RowNumber <= 15, which
            // keeps rows 11 through 15.
            var upperFilter = new DaxExpressionItem("<=", DaxExpressionType.CompareOperator, new[] { new DaxExpressionItem(rowNumberColumn.Name, DaxExpressionType.AttributeName, null), upperBound }, null);
            var lowerFilter = new DaxExpressionItem(">", DaxExpressionType.CompareOperator, new[] { new DaxExpressionItem(rowNumberColumn.Name, DaxExpressionType.AttributeName, null), skipCount }, null);
            var filter = new DaxExpressionItem("And", DaxExpressionType.Function, new[] { lowerFilter, upperFilter }, null);

            var filterContext = ChangeBuildContext(newBuildContext, false, true, true);
            // The filter is compiled with the ranked table as base table, since that table carries
            // the RowNumber column.
            filterContext.SetBaseTable(rankedTable);
            var filterExpression = filterContext.Build(filter, true).GetCompiledExpresion(filterContext).Item1;
            rankedTable.FilterContext.Merge(filterExpression);

            var resultTable = new AttributeQueryTable(tableNode.QueryTable.BaseEntity);
            // SkipLast(1) drops the RowNumber column, which was added last to the ranked table.
            resultTable.AddColumns(rankedTable.QueryColumns.SkipLast(1).Select(attr => new AttributeColumn(new ExpressionItem(attr, ExpressionType.Column), null)));

            return (BuildNodeList(resultTable), newBuildContext);
        }
    }
}
