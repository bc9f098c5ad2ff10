/*
 * Abstract base for builders that produce an ordering expression for one dimension. It keeps the
 * dimension being ordered plus the shared model context. It offers the two pieces a subclass
 * combines into a window function: a DISTINCT table of that dimension's column, and a
 * REMOVEFILTERS over the other dimensions.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;

using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 构建OrderBy基类
    /// </summary>
    internal abstract class OrderBuilderBaseHasCalcDimensions
    {
        protected Dimension Dimension { get; set; }
        protected PivotModel Model { get; set; }
        protected List<CustomAttributeExt> CustomAttributes { get; set; }
        protected FilterTree GlobalFilter { get; set; }
        protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }
        protected IExtraInfoHandler ExtraInfoHandler { get; set; }
        protected ILoggerFactory LoggerFactory { get; set; }
        protected IModelContext ModelContext { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        protected OrderBuilderBaseHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
        {
            Dimension = dimension;
            Model = model;
            CustomAttributes = customAttributes;
            GlobalFilter = globalFilter;
            ExtensionInfo = extensionInfo;
            LoggerFactory = loggerFactory;
            this.ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter, model);
            ModelContext=modelContext;
        }

        /// <summary>
        /// 获取RemoveFilters
        /// distinct已经把多余的列删除了，因此这里只需要删除order相关的即可
        /// </summary>
        public virtual IDaxElement GetRemoveFilters()
        {
            // Builds REMOVEFILTERS over every model dimension column except the one being ordered.
            // For example, dimensions A, B, C ordering B gives REMOVEFILTERS(A, C).
            var remvoveFiltersElement = new DaxExpressionElement(JsonDaxExpressionType.Function, "REMOVEFILTERS");
            // Columns are compared by the handler's text form, so a dimension that repeats the
            // current column is excluded too.
            var currentDimenionName = ExtraInfoHandler.ColumnHandleExtraInfoText(Dimension.Column);

            var listOfFilters = Model.Dimensions
                                        .Select(x => x.Column)
                                        .Select(column => new DaxExpressionElement(JsonDaxExpressionType.Column, ExtraInfoHandler.ColumnHandleExtraInfoText(column)))
                                        .Where(x => !x.Value.ToString().Equals(currentDimenionName));

            // With no other dimensions the list is empty and null is returned, so the caller
            // passes no remove-filter argument.
            if (listOfFilters != null && listOfFilters.Any())
            {
                Helper.AddRelationAndElements(remvoveFiltersElement, listOfFilters);
                return remvoveFiltersElement;
            }

            return null;
        }

        /// <summary>
        /// 生成数据集
        /// <param name="targeTableName">目标表结果的表名</param>
        /// </summary>
        public virtual IDaxElement GetTable(string targeTableName, IDaxElement removeFilters = null)
        {
            // DISTINCT over the handler's select of only the current dimension column under the
            // target table name, so each value appears once in the window function.
            return Helper.CreateDistinct(ExtraInfoHandler.CreateSelectAttributesOrSelectColumns(targeTableName, Dimension.Column));
        }
    }
}
