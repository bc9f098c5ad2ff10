/*
 * Compiles Calculate by applying the filter arguments to a calculation context before building the
 * first argument in it, so the expression is built after every filter is in place. Build simply
 * returns that single node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 计算
    /// </summary>
    class CalculateFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "Calculate"; }
        }
        #endregion

        #region 编译数据
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
            {
                throw new InvalidOperationException($"No overload for function 'Calculate' takes {arguments.Count} arguments");
            }
            // With only the expression argument, the caller's context is reused; otherwise a
            // context is derived from it, and filters are built in a further context derived from
            // that one.
            IBuildContext calcBuildContext = (arguments.Count == 1) ? buildContext : ChangeBuildContext(buildContext, true, true, true);
            IBuildContext filterBuildContext = ChangeBuildContext(calcBuildContext, false, false, false);
            foreach (var filter in arguments.Skip(1))
            {
                // Modifier functions are built directly in the calculation context. A filter that
                // yields a table is added only when that table's filter context is non-empty, and
                // a scalar filter is added as the raw expression.
                if (filter.IsCalculateModifierFunction())
                {
                    calcBuildContext.Build(filter);
                }
                else
                {
                    CompileNode node = filterBuildContext.Build(filter, true);
                    if (node.QueryTable != null)
                    {
                        if (!node.QueryTable.FilterContext.IsEmpty())
                        {
                            calcBuildContext.AddFilter(node.QueryTable);
                        }
                    }
                    else
                    {
                        calcBuildContext.AddFilter(filter);
                    }
                }
            }
            // Dimension is merged into GroupDimension before the first argument is built.
            calcBuildContext.GroupDimension.Merge(calcBuildContext.Dimension);

            CompileNode calculateNode = calcBuildContext.Build(arguments[0], bFilter);
            // A node without its own context keeps the calculation context for later compilation.
            if (calculateNode.BuildContext == null)
            {
                calculateNode.BuildContext = calcBuildContext;
            }

            return (BuildNodeList(calculateNode), calcBuildContext);
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            return arguments.First();
        }

        #endregion
    }
}
