/*
 * Compiles Distinct over either a table expression or column references, and marks the chosen
 * query table distinct on every non-throwing path. The arguments are first built by the inherited
 * BuildArguments in a derived context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 去重
    /// </summary>
    class DistinctFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "Distinct"; }
        }
        #endregion

        #region 编译数据        
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
            {
                throw new InvalidOperationException($"No overload for function '{this.FunctionName}' takes {arguments.Count} arguments");
            }

            IBuildContext distContext = ChangeBuildContext(buildContext, false, true, true);  //Distict,聚合上下文必清空
            QueryTable table = null;
            var tableNodes = base.BuildArguments(distContext, arguments, bFilter).Item1;
            //如果全为字符类型，认为是列，否则认为第一个参数是表
            if (arguments.All(arg => arg.Type == DaxExpressionType.Property))
            {
                // FirstOrDefault cannot return null here, because the count check requires at
                // least one argument.
                table = new AttributeQueryTable(arguments.FirstOrDefault().GetTableName());
            }
            else if (tableNodes.Count == 1 && tableNodes.FirstOrDefault().QueryTable != null)
            {
                table = tableNodes.FirstOrDefault().QueryTable;
                tableNodes = tableNodes.Skip(1).ToList();
            }
            else
            {
                throw new InvalidOperationException($"The arguments is not a table expression or column names of {this.FunctionName}");
            }

            table.Distinct = true;
            return (BuildNodeList(table, tableNodes), distContext);
        }
        #endregion
    }
}
