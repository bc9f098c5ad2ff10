/*
 * Compiles All by clearing the filters, group dimension and dimension of the incoming context
 * itself, not a derived one. It then builds the entity from the first argument and builds each
 * requested column as an attribute. Build marks the resulting table distinct only when it ended up
 * with columns, so All(T) leaves Distinct false and All(T[a]) sets it true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 全部
    /// </summary>
    class AllFunctionBuilder : BaseTableFunctionBuilder
    {
        #region 属性定义
        public override string FunctionName
        {
            get { return "All"; }
        }
        #endregion

        #region 编译数据
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DAX.DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count < 1)
            {
                throw new InvalidOperationException($"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
            }
            var queryContext = buildContext as BuildContext;
            queryContext.ClearAllFilters();
            queryContext.GroupDimension.Clear();  //避免层叠
            queryContext.Dimension.Clear();
            CompileNode entityNode = queryContext.BuildEntity(arguments[0]);
            // A property first argument is a column reference, so it is built as an attribute too;
            // any other first argument is the table and is skipped. For example, All(T[a], T[b])
            // yields two columns and All(T) yields none.
            int iStart = (arguments[0].Type == DaxExpressionType.Property) ? 0 : 1;
            List<CompileNode> cols = new List<CompileNode>();
            for (int i = iStart; i < arguments.Count; ++i)
            {
                CompileNode node = queryContext.BuildAttribute(arguments[i], false);
                cols.Add(node);
            }

            return (BuildNodeList(entityNode, cols), queryContext);
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            CompileNode entity = base.Build(buildContext, arguments, bFilter);
            entity.QueryTable.Distinct = entity.QueryTable.QueryColumns.Any();
            return entity;
        }
        #endregion
    }
}
