/*
 * Compiles an AddColumns call. The first argument is built as a table, and the remaining
 * name/expression pairs become column nodes in a derived context. Those columns are placed after a
 * clone of that table in the node list. The outer group dimension is merged into the derived
 * context, which is returned along with the nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 添加列
    /// </summary>
    class AddColumnsFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "AddColumns"; }
        }
        #endregion

        #region 编译数据
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            // Valid counts are odd and at least 3. For example, AddColumns(T, "A", e1) has 3
            // arguments and AddColumns(T, "A", e1, "B", e2) has 5; an even count would leave a
            // name without an expression.
            if (arguments.Count < 3 || arguments.Count % 2 == 0)
            {
                throw new InvalidOperationException($"No overload for function 'AddColumns' takes {arguments.Count} arguments");
            }
            IBuildContext addBuildContext = ChangeBuildContext(buildContext, false, true, false);
            QueryTable table = BuildTableNode(addBuildContext, arguments[0]).QueryTable;
            // When the table has no query columns yet, all of its attributes are selected and its
            // primary columns are merged into the context's dimension before the clone is taken.
            if (!table.QueryColumns.Any())
            {
                addBuildContext.SelectAllAttributes(table);
                addBuildContext.Dimension.Merge(addBuildContext.GetPrimaryColumns(table));
            }
            QueryTable resultTable = CalculatedTable.CloneTable(table);
            IReadOnlyList<CompileNode> columns = BuildTableColumns(addBuildContext, arguments.Skip(1).ToList()); //列表达式的计算环境、聚合没有上级上下文
            foreach (CompileNode column in columns)
            {
                // Columns built without their own context get a fresh one derived from the outer
                // context, because the base Build uses a node's context when present and falls
                // back to the caller's otherwise.
                if (!column.HasContext())
                {
                    column.BuildContext = ChangeBuildContext(buildContext, false, true, false);
                }
            }
            addBuildContext.GroupDimension.Merge(buildContext.GroupDimension);
            return (BuildNodeList(resultTable, columns), addBuildContext);
        }
        #endregion
    }
}
