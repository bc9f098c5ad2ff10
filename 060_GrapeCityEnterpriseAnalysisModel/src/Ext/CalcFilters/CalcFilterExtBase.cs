/*
 * Base for calculated-value filters. A subclass constructor runs a calculated-value workflow and
 * stores the resulting table in FinalCalculatedTable. BuildCalcFilterExp then turns a filter on
 * that table's calculated column into an expression. BuildCalcFilter and GetFilterTableElement
 * pair that table with a freshly built expression, so they are only meaningful once
 * FinalCalculatedTable has been set. GetParameterInfo supplies the data type and function name
 * that subclasses pass to CommonHelper.ParseFilter along with the filter.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcFilters
{
    /// <summary>
    /// 计算筛选器的Ext基类
    /// </summary>
    internal abstract class CalcFilterExtBase
    {
        /// <summary>
        /// 数据模型
        /// </summary>
        protected IModelContext ModelContext { get; private set; }

        /// <summary>
        /// Shared parse helper, built once in the constructor from the same model context, builder,
        /// extension info and logger that this object holds.
        /// </summary>
        public CommonHelper CommonHelper { get; }

        /// <summary>
        /// 数据透视的pivotModel
        /// </summary>
        public PivotModel PivotModel { get; set; }

        /// <summary>
        /// 全局筛选器
        /// </summary>
        public FilterTree GlobalFilter { get; set; }

        /// <summary> 
        /// 计算后的表
        /// </summary>
        public QueryTable FinalCalculatedTable { get; set; }

        public ExtensionInfo ExtensionInfo { get; set; }

        /// <summary>
        /// Kept so subclasses can hand the same factory to the calculated-value workflows they
        /// create.
        /// </summary>
        protected ILoggerFactory LoggerFactory { get; }

        protected ILogger Logger { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CalcFilterExtBase(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            // The logger is named after the runtime subclass type. A null factory falls back to
            // NullLogger, so Logger is never null.
            Logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;

            PivotModel = pivotModel;
            GlobalFilter = globalFilter;
            ExtensionInfo = extensionInfo;
            var commonParameters = new CommonParameters()
            {
                ModelContext = modelContext,
                Builder = builder,
                ExtensionInfo = extensionInfo,
                Logger = Logger
            };
            CommonHelper = new CommonHelper(commonParameters);
            // ModelContext is assigned in the base constructor, so subclass constructors, which
            // run afterwards, can read it and pass it on.
            ModelContext = modelContext;
        }


        /// <summary>
        /// Describes the value a filter compares against. For Identity, the first argument of the
        /// column's query item decides the result. An attribute column is looked up in the model so
        /// its declared data type and type name are used. A nested calculated column is reported as
        /// Object/int with that column's function name. PercentageRank always reports Single/double
        /// with function "/", matching the division that produces percentage ranks.
        /// </summary>
        public ParameterInfo GetParameterInfo(CalculatedColumn calcColumn, CalculationTypeEnum calcValueType)
        {
            string entityName = string.Empty;
            string fieldName = string.Empty;
            if (calcValueType == CalculationTypeEnum.Identity)
            {

                var columnOrCalculedColumn = calcColumn.QueryItem.Arguments[0].Value;
                if (columnOrCalculedColumn is AttributeColumn attributeColumn)
                {
                    entityName = attributeColumn.EntityName;
                    fieldName = attributeColumn.FieldName;

                }
                else if (columnOrCalculedColumn is CalculatedColumn calculatedColumn)
                {
                    return new ParameterInfo
                    {
                        DataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType.Object,
                        TypeName = typeof(int),
                        FunctionName = calculatedColumn.QueryItem.Value?.ToString(),
                        CalcValueType = calcValueType
                    };
                }

            }
            else if (calcValueType == CalculationTypeEnum.PercentageRank)
            {
                return new ParameterInfo
                {
                    DataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType.Single,
                    TypeName = typeof(double),
                    FunctionName = "/",
                    CalcValueType = calcValueType
                };
            }

            // Returns null when the entity or its attribute cannot be found in the model, so the
            // caller gets no parameter info instead of an exception.
            var entity = ModelContext.GetEntity(entityName);
            if (entity == null)
            {
                return null;
            }
            var field = entity.GetAttribute(fieldName);
            if (field == null)
            {
                return null;
            }
            return new ParameterInfo()
            {
                DataType = field.DataType,
                TypeName = field.TypeName,
                FunctionName = calcColumn.QueryItem.Value?.ToString(),
                CalcValueType = calcValueType
            };
        }


        /// <summary>
        /// 创建calcFilter
        /// </summary>
        public virtual FilterTable BuildCalcFilter() => new FilterTable(FinalCalculatedTable, BuildCalcFilterExp());

        /// <summary>
        /// 创建calcFilter
        /// </summary>
        public virtual (QueryTable, ExpressionItem) GetFilterTableElement() => (FinalCalculatedTable, BuildCalcFilterExp());

        /// <summary>
        /// 创建已计算出结果的列的过滤器表达式，将此作为可筛选的表达式
        /// </summary>
        /// <returns></returns>
        public abstract ExpressionItem BuildCalcFilterExp();
    }
}
