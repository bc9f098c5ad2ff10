/*
 * Builds the order column for a dimension whose sort is automatic. It is ROWNUMBERW over the
 * dimension's distinct values, ordered by that column ascending or descending, with filters on the
 * other dimensions removed. The caller's filter expression and calc filters are passed through.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// OrderBy 为 Auto 时的构造器
    /// </summary>
    internal class OrderBuilderByAutoHasCalcDimensions : OrderBuilderBaseHasCalcDimensions
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public OrderBuilderByAutoHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(dimension, model, customAttributes, globalFilter, extensionInfo, loggerFactory,modelContext)
        {
        }


        /// <summary>
        /// 获取数据集
        /// <param name="targeTableName">目标表结果的表名</param>
        /// </summary>
        public IDaxElement GetExpression(string targeTableName = null, IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            var type = "ROWNUMBERW";
            var table = GetTable(targeTableName);
            var overExp = CreateOverOrderByExp();
            var removeFilters = GetRemoveFilters();

            // removeFilters is null when this is the model's only dimension, and the window
            // function is then built without it.
            var windowFunction = Helper.CreateWindowFunctionElement(type, table, orderByElement: overExp, removeFilterLists: removeFilters, calcFilterElement: filterExpression, calcFilterLists: calcFilters);
            return windowFunction;
        }

        /// <summary>
        /// 创建OrderBy部分表达式
        /// </summary>
        /// <returns></returns>
        private IDaxElement CreateOverOrderByExp()
        {
            var orderbyExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy");
            // OrderBy is taken as OrderByAuto, which OrderBuilderHasCalcDimensions ensures by
            // using this class only for type AUTO. Any order text other than ASC, ignoring case,
            // sorts descending.
            var isAsc = ((Dimension.OrderBy as OrderByAuto).Order.ToString().ToUpper() == "ASC" ? true : false);
            // The direction flag goes to the handler together with the column name.
            var columnElement = ExtraInfoHandler.ColumnHandleExtraInfoExpressionElementOnlyName(Dimension.Column, isAsc, true);

            Helper.AddRelationAndElements(orderbyExp, columnElement);

            return orderbyExp;
        }
    }
}
