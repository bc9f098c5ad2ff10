/*
 * Compiles Filter by building the first argument as a table in a derived context and folding each
 * later argument into that table. A table result becomes a filter table, and any other result is
 * compiled and merged into the table's filter context. Build returns that table node as is, so the
 * base column merge is never run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 筛选
    /// </summary>
    class FilterFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "Filter"; }
        }
        #endregion

        #region 编译数据
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            // At least a table and one condition are required.
            if (arguments.Count < 2)
            {
                throw new InvalidOperationException($"No overload for function 'Filter' takes {arguments.Count} arguments");
            }
            var newBuildContext = ChangeBuildContext(buildContext, false, true, true);
            CompileNode node = BuildTableNode(newBuildContext, arguments[0]);
            foreach (var filter in arguments.Skip(1))
            {
                CompileNode n = newBuildContext.Build(filter, true);
                if (n.QueryTable != null)
                {
                    node.QueryTable.AddFilterTable(n.QueryTable);
                }
                else
                {
                    // Only the expression part of the compiled pair is used.
                    var pair = n.GetCompiledExpresion(newBuildContext);
                    ExpressionItem exp = pair.Item1;
                    // Boolean support is checked on the caller's context, not the derived one;
                    // when it is absent, OptimizeBooleanExpression rewrites the expression before
                    // it is merged.
                    if (!buildContext.IsSupportBoolean())
                    {
                        exp = exp.OptimizeBooleanExpression();
                    }
                    node.QueryTable.FilterContext.Merge(exp);
                }
            }
            return (BuildNodeList(node), newBuildContext);
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            return arguments.FirstOrDefault();
        }
        #endregion
    }
}
