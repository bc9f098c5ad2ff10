/*
 * Builds the order column for a dimension with no OrderBy. It is ROWNUMBERW over the dimension's
 * distinct values, always ascending by that column, with filters on the other dimensions removed.
 * Unlike the AUTO builder, it takes no filter expression or calc filters.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// OrderBy 为 null 时的构造器
    /// </summary>
    internal class OrderBuilderByNullHasCalcDimensions : OrderBuilderBaseHasCalcDimensions
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OrderBuilderByNullHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(dimension, model, customAttributes, globalFilter, extensionInfo, loggerFactory,modelContext)
        {
        }

        /// <summary>
        /// 获取表达式
        /// </summary>
        public IDaxElement GetExpression(string targeTableName = null)
        {
            var type = "ROWNUMBERW";
            var table = GetTable(targeTableName);
            var overExp = CreateOverOrderByExp();
            var removeFilters = GetRemoveFilters();

            // removeFilters is null when this is the model's only dimension.
            var windowFunction = Helper.CreateWindowFunctionElement(type, table, orderByElement: overExp, removeFilterLists: removeFilters);
            return windowFunction;
        }

        /// <summary>
        /// 创建OrderBy元素
        /// </summary>
        private IDaxElement CreateOverOrderByExp()
        {
            var orderbyExp = new DaxExpressionElement(JsonDaxExpressionType.Function, "OrderBy");
            // The direction is fixed to ascending, because there is no OrderBy to read it from.
            var columnElement = ExtraInfoHandler.ColumnHandleExtraInfoExpressionElementOnlyName(Dimension.Column, true, true);

            Helper.AddRelationAndElements(orderbyExp, columnElement);
            return orderbyExp;
        }
    }
}
