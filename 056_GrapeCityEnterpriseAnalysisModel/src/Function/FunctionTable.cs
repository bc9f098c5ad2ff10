/*
 * Builds compile nodes for DAX table functions such as SelectColumns, Summarize, SummarizeColumns,
 * Row, TopN and RemoveFilters. Each builder checks its argument count and derives a new build
 * context with ChangeBuildContext. Most then build the source table from the first argument and
 * create a calculated or attribute query table. Column or name/expression arguments are built as
 * nodes, and BuildArguments returns the table node, those column nodes and the context.
 * RemoveFilters instead changes the grouping of the context it is given and returns a node holding
 * only a null item. TableFunctionLoader registers these builders along with others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// Removes columns from the current grouping. The columns named by the arguments are deleted
    /// from the base table, the group dimension and the dimension of the context passed in, and
    /// that same context is returned.
    /// </summary>
    internal class RemoveFiltersFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "RemoveFilters"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName, arguments.Count));

            // The table argument is built under a context with all three flags false. The column
            // arguments use a second context that differs only in its first flag being true.
            var newBuildContext = this.ChangeBuildContext(buildContext, false, false, false);

            var resTable = newBuildContext.BuildEntity(arguments.FirstOrDefault()).QueryTable;
            // If the first argument gives no query table, a calculated table over the base entity
            // of the context's base table takes its place, so columns can still be collected. With
            // no base table, that entity is null.
            resTable = resTable ?? new CalculatedTable(newBuildContext.BaseTable?.BaseEntity);
            newBuildContext = this.ChangeBuildContext(buildContext, true, false, false);
            var index = 0;
            // When the first argument is a table reference rather than a column or a function call,
            // it names the table and is skipped; a column or a function call is also read as the
            // first column to remove.
            if (arguments.FirstOrDefault().Type != DaxExpressionType.Function && arguments.FirstOrDefault().Type != DaxExpressionType.Attribute)
            {
                // For example, RemoveFilters(Sales, Sales[Region]) starts at index 1 and collects
                // only Region, while RemoveFilters(Sales[Region]) starts at 0.
                index = 1;
            }

            for (var i = index; i < arguments.Count; i++)
            {
                var item = newBuildContext.BuildAttribute(arguments[i]);
                // Every remaining argument must resolve to a plain attribute. An expression or an
                // unresolved column stops the build, and the error gives its 1-based position.
                if (item.QueryItem == null || item.QueryItem.Type != ExpressionType.Attribute)
                    throw new InvalidOperationException(string.Format("The {0}th argument of '{1}' must be a column name",
                        i + 1, FunctionName));
                resTable.AddColumn(new AttributeColumn(item.QueryItem));
            }

            // With no grouping in effect there is nothing to remove, and the node list holds only
            // a null item.
            if (buildContext.GroupDimension.IsEmpty())
                return (this.BuildNodeList(ExpressionItem.Null), buildContext);

            var queryColumns = new List<QueryColumn>();
            // Named columns are matched by name, case-insensitively, against the group dimension,
            // and columns that are not grouped are ignored. With no named columns, every grouped
            // column from the table's entity is removed.
            if (resTable.QueryColumns.Any())
            {
                foreach (var col in resTable.QueryColumns)
                {
                    var existsCol = buildContext.GroupDimension.Columns.FirstOrDefault(c => c.Name.IEquals(col.Name));
                    if (existsCol != null)
                        queryColumns.Add(existsCol);
                }
            }
            else
            {
                queryColumns = buildContext.GroupDimension.Columns.Where(c => c.EntityName.IEquals(resTable.BaseEntity))
                .ToList();
            }
            var changed = false;
            foreach (var column in queryColumns)
            {
                // These removals change the context passed in, not a copy, so any later builder
                // that shares it sees the reduced grouping.
                changed |= buildContext.BaseTable.RemoveColumn(column.Name);
                changed |= buildContext.GroupDimension.Remove(column);
                var removeColumnFromDimension =
                    buildContext.Dimension.Columns.FirstOrDefault(
                        col => col.Name.IEquals(column.Name));

                buildContext.Dimension.Remove(removeColumnFromDimension);
            }

            return (this.BuildNodeList(ExpressionItem.Null), buildContext);
        }
        /// <summary>
        /// All the work happens in BuildArguments, so the first argument node is passed on as the
        /// result.
        /// </summary>
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments,
            bool bFilter)
        {
            return arguments.First();
        }
    }

    internal class RowFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "Row"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Arguments come as name/expression pairs, so the count must be even and at least 2.
            // Four arguments give two columns; three are rejected.
            if (arguments.Count < 2 || arguments.Count % 2 != 0)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName,
                    arguments.Count));
            var newBuildContext = this.ChangeBuildContext(buildContext, false, true, true);
            // The table is created under the fixed name RowTable and gets its columns from
            // BuildTableColumns over the whole argument list.
            var calTable = new CalculatedTable("RowTable");

            var columns = this.BuildTableColumns(newBuildContext, arguments);
            return (this.BuildNodeList(calTable, columns), newBuildContext);
        }
    }

    internal class SelectAttributesFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "SelectAttributes"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName, arguments.Count));

            var newbuildContext = this.ChangeBuildContext(buildContext, false, true, true);

            //计算第一个参数，应该是数据源或者是另外一个Entity
            var bTable = newbuildContext.BuildEntity(arguments[0]);
            var baseTable = bTable.QueryTable;
            // Only a table or an attribute of the data model yields a query table here; anything
            // else stops the build.
            if (baseTable == null)
                throw new InvalidOperationException(
                    "The first argument of function '" + FunctionName +
                    "' must be a table name or attribute in the data model");
            // The base table is set before the attribute arguments are built, so they are built
            // with this table as the context's base table.
            newbuildContext.SetBaseTable(baseTable);

            var selTable = new CalculatedTable(bTable.QueryTable.BaseEntity);
            // For a table on the raw model, the new table takes over the source's filter context,
            // filter tables, group filter and distinct flag, and the source's primary columns join
            // the context's dimension. Otherwise it starts with only the entity.
            if (bTable.QueryTable.IsOnRawModel())
            {
                selTable.FilterContext.Merge(bTable.QueryTable.FilterContext);
                selTable.AddFilterTables(bTable.QueryTable.FilterTables);
                selTable.GroupFilter.Merge(bTable.QueryTable.GroupFilter);
                selTable.Distinct = bTable.QueryTable.Distinct;
                newbuildContext.Dimension.Merge(newbuildContext.GetPrimaryColumns(selTable));
            }

            // A column as first argument counts as the first attribute; a table name only sets the
            // base table.
            var paraIndex = arguments[0].Type == DaxExpressionType.Attribute ? 0 : 1;
            var columnNodeList = new List<CompileNode>();
            for (var i = paraIndex; i < arguments.Count; i++)
            {
                // Each attribute node is kept as built. Unlike RemoveFilters, nothing here checks
                // that it is a plain column.
                var columnNode = newbuildContext.BuildAttribute(arguments[i]);
                columnNodeList.Add(columnNode);
            }

            return (this.BuildNodeList(selTable, columnNodeList), newbuildContext);
        }
    }

    internal class SelectColumnsFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "SelectColumns"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // A table plus at least one name/expression pair means an odd count of at least 3. The
            // parity check follows below, after the table is built.
            if (arguments.Count < 3)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName, arguments.Count));

            var newBuildContext = this.ChangeBuildContext(buildContext, false, true, true);

            //计算第一个参数，应该是数据源或者是另外一个Entity
            var baseTableNode = BuildTableNode(newBuildContext, arguments[0]);
            if (baseTableNode.QueryTable == null)
                throw new InvalidOperationException("The first argument is not a valid expression of Table in " + FunctionName);

            var selTable = new CalculatedTable(baseTableNode.QueryTable.BaseEntity);
            if (baseTableNode.QueryTable.IsOnRawModel())
            {
                selTable.FilterContext.Merge(baseTableNode.QueryTable.FilterContext);
                selTable.AddFilterTables(baseTableNode.QueryTable.FilterTables);
                selTable.GroupFilter.Merge(baseTableNode.QueryTable.GroupFilter);
                selTable.Distinct = baseTableNode.QueryTable.Distinct;
                newBuildContext.Dimension.Merge(newBuildContext.GetPrimaryColumns(selTable));
            }

            // Five arguments give two columns; four leave an expression without a name and are
            // rejected.
            if (arguments.Count % 2 == 0)
                throw new InvalidOperationException("The name and expression do not match in arguments");

            List<CompileNode> columnNodeList = new List<CompileNode>();
            for (var i = 1; i < arguments.Count; i += 2)
            {
                // The loop steps by two: i is the column name and i + 1 its expression, which is
                // built before the name is checked.
                var expNode = newBuildContext.Build(arguments[i + 1]);
                var text = arguments[i].Value.ToString();
                if (string.IsNullOrEmpty(text))
                    throw new InvalidOperationException($"Column name can not null or blank at argument {i + 1}");
                if (arguments[i].Type != DaxExpressionType.String || text[0] != '"' || text[text.Length - 1] != '"')
                    throw new InvalidOperationException($"Column name is not a string type at argument {i + 1}");
                // The name must be a quoted string literal, and the quotes are stripped, so the
                // literal "Total" names the node Total.
                expNode.NodeName = text.Substring(1, text.Length - 2);
                columnNodeList.Add(expNode);
            }

            return (this.BuildNodeList(selTable, columnNodeList), newBuildContext);
        }
    }

    internal class SummarizeColumnsFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "SummarizeColumns"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
                throw new InvalidOperationException(
                    string.Format("No overload for function 'SummarizeColumns' takes {0} arguments", arguments.Count));

            var paraIndex = 0;

            //解析第一个参数，必须是Table类型
            var newBuildContext = this.ChangeBuildContext(buildContext, false, true, true);
            // The first argument's table becomes the base table, and the grouping attributes found
            // below are added straight onto it.
            var resTable = newBuildContext.BuildEntity(arguments[0]).QueryTable;
            newBuildContext.SetBaseTable(resTable);
            // Leading column arguments are the grouping attributes; duplicates, compared by display
            // name, are added only once.
            for (; paraIndex < arguments.Count && arguments[paraIndex].Type == DaxExpressionType.Attribute; paraIndex++)
            {
                //计算所有属性列
                var attr = newBuildContext.BuildAttribute(arguments[paraIndex]);
                var attrColumns = attr.QueryItem;

                // Duplicates are compared against the column names already on the table,
                // case-insensitively, using the attribute's display name.
                if (!resTable.QueryColumns.Any(c => c.Name.IEquals(attrColumns.DisplayName())))
                    resTable.AddColumn(new AttributeColumn(attrColumns));
            }

            // Filter arguments are built in a separate context with all three flags false. Each
            // resulting query table is added as a filter of the main context.
            var filterContext = this.ChangeBuildContext(buildContext, false, false, false);
            // Filters run from the first non-column argument up to the first string, which starts
            // the name/expression pairs. For example, (T[A], T[B], FILTER(...), "S", expr) groups
            // by A and B, applies one filter and adds column S.
            for (; paraIndex < arguments.Count && arguments[paraIndex].Type != DaxExpressionType.String; paraIndex++)
            {
                var filterNode = filterContext.Build(arguments[paraIndex]);
                newBuildContext.AddFilter(filterNode.QueryTable);
            }

            // What remains must be name/expression pairs; an odd remainder is rejected.
            if ((arguments.Count - paraIndex) % 2 != 0)
                throw new InvalidOperationException("The name and expression do not match in arguments");

            //构建聚合，生成聚合表，解析每一对【聚合别名，聚合方式】
            newBuildContext.GroupDimension.Merge(resTable.QueryColumns);

            // The grouping table is a clone, so the base table's own column list is not changed.
            // When filters end up on the clone, it is replaced by a new table on the same entity
            // whose columns refer to the clone's columns as attributes and which has no filter
            // context of its own.
            var groupTable = CalculatedTable.CloneTable(resTable);
            groupTable.ApplyFilterContext(newBuildContext);
            if (!groupTable.FilterContext.IsEmpty() || groupTable.FilterTables.Any())
            {
                var cloneTable = new CalculatedTable(groupTable.BaseEntity);
                cloneTable.AddColumns(groupTable.QueryColumns.Select(
                    c => new AttributeColumn(new ExpressionItem(c, ExpressionType.Attribute))));
                groupTable = cloneTable;
            }

            var expNodeList = this.BuildTableColumns(newBuildContext,
                arguments.Skip(paraIndex).ToList());
            // The table is marked distinct, so each combination of grouping values gives a single
            // row.
            groupTable.Distinct = true;
            return (this.BuildNodeList(groupTable, expNodeList), newBuildContext);
        }
    }

    internal class SummarizeFunctionBuilder : BaseTableFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "Summarize"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 2)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName, arguments.Count));

            var newBuildContext = this.ChangeBuildContext(buildContext, false, true, true);

            var tableNode = BuildTableNode(newBuildContext, arguments[0]);


            var paraIndex = 1;

            // Groups are collected on an attribute table over the entity of the first argument's
            // table.
            var fTable = new AttributeQueryTable(tableNode.QueryTable.BaseEntity);
            // The groups of a bare table (an entity, FILTER over one) are read by name from its entity, under its filters.
            if (!tableNode.QueryTable.QueryColumns.Any())
            {
                fTable.FilterContext.Merge(tableNode.QueryTable.FilterContext);
                // The extension columns are evaluated under the same filters.
                newBuildContext.AddFilter(tableNode.QueryTable);
            }
            List<CompileNode> attributeDimension = new List<CompileNode>();

            //解析所有属性列
            for (; paraIndex < arguments.Count && arguments[paraIndex].Type == DaxExpressionType.Attribute; paraIndex++)
            {
                var attr = newBuildContext.BuildAttribute(arguments[paraIndex]);
                attributeDimension.Add(attr);
                // Each attribute is turned into a column by the context's SelectColumn, using the
                // node name. It is added only once, compared case-insensitively by name.
                var dimCol = newBuildContext.SelectColumn(attr.NodeName);
                if (!fTable.QueryColumns.Any(c => c.Name.IEquals(dimCol.Name)))
                    fTable.AddColumn(dimCol);
            }

            // After the first argument and the attributes, the rest must pair up as name and
            // expression. For example, (T, T[A], "S", expr) leaves two arguments and is accepted.
            if ((arguments.Count - paraIndex) % 2 != 0)
                throw new InvalidOperationException("The name and expression do not match in arguments");

            // The result clones the attribute table before the extension columns are built.
            var resTable = CalculatedTable.CloneTable(fTable);
            var groupColumns = new List<QueryColumn>();
            foreach (var att in attributeDimension)
            {
                // Grouping columns are looked up in the context's base table by node name. A
                // missing column is tolerated only when the base table is on the data model, where
                // a column is made from the attribute itself.
                var groupCol = newBuildContext.BaseTable.GetColumn(att.NodeName);
                if (groupCol == null)
                {
                    if (!newBuildContext.BaseTable.IsOnDataModel())
                        throw new InvalidOperationException("Can not find column '" + att.NodeName + "' in table '" +
                                                            newBuildContext.BaseTable.BaseEntity + "'");

                    groupCol = new AttributeColumn(att.QueryItem);
                }
                groupColumns.Add(groupCol);
            }
            newBuildContext.GroupDimension.Merge(groupColumns);

            var expNodeList = this.BuildTableColumns(newBuildContext,
                arguments.Skip(paraIndex).ToList());
            // The table is marked distinct, so each group gives one row.
            resTable.Distinct = true;
            return (this.BuildNodeList(resTable, expNodeList), newBuildContext);
        }
    }

    internal class TableFunctionLoader : FunctionLoader
    {
        /// <summary>
        /// Registers seventeen table-function builders, one call each.
        /// </summary>
        internal override void RegisteredFunctions()
        {
            Registered<SelectColumnsFunctionBuilder>();
            Registered<AddColumnsFunctionBuilder>();
            Registered<FilterFunctionBuilder>();
            Registered<SummarizeFunctionBuilder>();
            Registered<SummarizeColumnsFunctionBuilder>();
            Registered<ValuesFunctionBuilder>();
            Registered<CalculateFunctionBuilder>();
            Registered<AllFunctionBuilder>();
            Registered<UnionFunctionBuilder>();
            Registered<UnionAllFunctionBuilder>();
            Registered<TopNFunctionBuilder>();
            Registered<TopNSkipFunctionBuilder>();
            Registered<RowFunctionBuilder>();
            Registered<DistinctFunctionBuilder>();
            Registered<RemoveFiltersFunctionBuilder>();
            Registered<CalculateTableFunctionBuilder>();
            Registered<SelectAttributesFunctionBuilder>();
        }
    }

    internal class TopNFunctionBuilder : TopNSkipFunctionBuilder
    {
        public override string FunctionName
        {
            get { return "TopN"; }
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
            IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // TopN needs at least a count and a table.
            if (arguments.Count < 2)
                throw new InvalidOperationException(string.Format("No overload for function '{0}' takes {1} arguments",
                    FunctionName, arguments.Count));

            var argumentList = arguments.ToList();
            // A string item with a null value is inserted at position 1, shifting the rest. So
            // TopN(5, T, ...) reaches the TopNSkip base as (5, that item, T, ...), and the
            // argument handling there is reused unchanged.
            argumentList.Insert(1, new DaxExpressionItem(0, DaxExpressionType.String, null));
            return base.BuildArguments(buildContext, argumentList, bFilter);
        }
    }
}
