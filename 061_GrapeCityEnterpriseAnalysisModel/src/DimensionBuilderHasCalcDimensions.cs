/*
 * Abstract base that turns the pivot model's dimension columns into DAX elements for grouping,
 * selecting and building relationships. Every column conversion except the plain full names goes
 * through an extra-info handler, created in the constructor from the same inputs the class stores.
 * The methods that walk Model.Dimensions return null when that list is null.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 构建Dimension
    /// </summary>
    internal abstract class DimensionBuilderHasCalcDimensions
    {
        protected PivotModel Model { get; set; }
        protected List<CustomAttributeExt> CustomAttributes { get; set; }
        protected FilterTree GlobalFilter { get; set; }
        protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }
        protected ILoggerFactory LoggerFactory { get; set; }
        protected IExtraInfoHandler ExtraInfoHandler { get; set; }
        protected IModelContext ModelContext { get; set; }


        protected DimensionBuilderHasCalcDimensions(PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
        {
            Model = model;
            CustomAttributes = customAttributes;
            GlobalFilter = globalFilter;
            ExtensionInfo = extensionInfo;
            LoggerFactory = loggerFactory;
            // The handler is built from the constructor arguments themselves, so it does not
            // depend on the property assignments around it.
            this.ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter, model);
            ModelContext = modelContext;
        }
        /// <summary>
        /// 获取所有的分组维度
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IDaxElement> GetAllGroupByColumns(Column[] divideByGroupColumns = null)
        {
            // A non-empty divide-by column array replaces the model dimensions; a null or empty
            // array falls back to them.
            if (divideByGroupColumns != null && divideByGroupColumns.Any())
            {
                // Each column goes through the handler's group-by conversion. The sequence is
                // lazy, so the conversion runs only when the result is enumerated.
                return divideByGroupColumns.Select(ExtraInfoHandler.ColumnHandleExtraInfoGroupByElement);
            }
            else
            {
                //如果dimensions不为空，则返回name结合，否则返回null
                return Model.Dimensions?.Select(x => x.Column).Select(ExtraInfoHandler.ColumnHandleExtraInfoGroupByElement);
            }
        }

        /// <summary>
        /// 获取所有维度/分组列名,不会使用withtag，用于度量表的select的纬度以及分组依据
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IDaxElement> GetAllNames()
        {
            //如果dimensions不为空，则返回name结合，否则返回null
            return Model.Dimensions?.Select(x => Helper.CreateFullColumnNameElement(x.Column));
        }

        /// <summary>
        /// 根据纬度获取
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public virtual IDaxElement GetName(Column column)
        {
            // Plain full column name, not passed through the extra-info handler.
            return Helper.CreateFullColumnNameElement(column);
        }

        /// <summary>
        /// 生成Dimensions的表达式 用于添加portion
        /// </summary>
        /// <param name="dateOffset">偏移</param>
        /// <returns></returns>
        public virtual IDaxElement GetExpression(Column column, DateOffsetValue dateOffset = null)
        {
            // With no date offset this is the ordinary column expression. Otherwise the handler
            // builds the date-offset form of the same column.
            if (dateOffset == null)
            {
                return ExtraInfoHandler.ColumnHandleExtraInfoExpressionElement(column);
            }
            return ExtraInfoHandler.DateOffsetValueHandleExtraInfoExpressionElement(column, dateOffset);
        }

        /// <summary>
        /// 用于添加Relationship,数据表驱动Relationship
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IDaxElement> GetAllColumnExpressions()
        {
            //如果dimensions不为空，则返回name结合，否则返回null
            return Model.Dimensions?.Select(x => x.Column).Select(x => ExtraInfoHandler.ColumnHandleExtraInfoExpressionElementOnlyName(x, true, false));
        }
    }
}
