/*
 * Compiles CalculateTable by building each filter argument in one context derived from the
 * caller's and adding it to a second calculation context. The first argument is then built as a
 * table in that calculation context. Unlike Calculate, a table filter is added even when its
 * filter context is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    class CalculateTableFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "CalculateTable"; }
        }
        #endregion

        #region 编译数据
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
            {
                throw new InvalidOperationException($"No overload for function '{this.FunctionName}' takes {arguments.Count} arguments");
            }
            IBuildContext filterBuildContext = ChangeBuildContext(buildContext, false, false, false);
            IBuildContext calcBuildContext = ChangeBuildContext(buildContext, false, true, true);
            foreach (var filter in arguments.Skip(1))
            {
                CompileNode node = filterBuildContext.Build(filter, true);
                if (node.QueryTable != null)
                {
                    calcBuildContext.AddFilter(node.QueryTable);
                }
                else
                {
                    calcBuildContext.AddFilter(filter);
                }
            }
            // The table is built only after all filters have been added, and a first argument that
            // does not yield a query table is rejected.
            CompileNode table = BuildTableNode(calcBuildContext, arguments.First());
            if (table.QueryTable == null)
            {
                throw new InvalidOperationException($"The first argument of function '{this.FunctionName}' must be a table entity");
            }
            // With no column nodes after the table, the base Build adds no columns but still
            // attaches dimensions and rebuilds the group filter.
            return (BuildNodeList(table), calcBuildContext);
        }
        #endregion
    }
}
