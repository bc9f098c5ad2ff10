/*
 * Names each dimension's order column and picks the builder that computes it. Every name and
 * column expression is the dimension's full column name plus the suffix "___Order___" and the
 * OrderBy type, or "null" when there is no OrderBy. So a dimension with an AUTO order gets
 * "___Order___AUTO". GetExpression dispatches on the OrderBy: none goes to the null builder, AUTO,
 * MANUAL and DATA go to their own builders, and any other type throws. The stored fields exist
 * only to be passed to those builders, each created fresh per call.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 构建OrderBy
    /// </summary>
    internal class OrderBuilderHasCalcDimensions
    {
        /// <summary>
        /// The dimension used by GetName, GetColumnExpression and GetExpression; the GetAll methods
        /// walk Model.Dimensions instead.
        /// </summary>
        private readonly Dimension _dimension;
        private readonly PivotModel _model;
        private readonly List<CustomAttributeExt> _customAttributes;
        private readonly FilterTree _globalFilter;
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IModelContext _modelContext;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OrderBuilderHasCalcDimensions(Dimension dimension, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
        {
            _dimension = dimension;
            _model = model;
            _customAttributes = customAttributes;
            _globalFilter = globalFilter;
            _extensionInfo = extensionInfo;
            _loggerFactory = loggerFactory;
            _modelContext = modelContext;
        }

        /// <summary>
        /// 获取所有OrderBy名称
        /// </summary>
        public IEnumerable<IDaxElement> GetAllNames()
        {
            //如果dimensions不为空，则返回name结合，否则返回null
            return _model.Dimensions?.Select(dimension =>
            {
                // Same suffix rule as GetName, applied to every dimension; the sequence is null
                // when Model.Dimensions is null.
                var type = dimension.OrderBy == null ? "null" : dimension.OrderBy.Type.ToString();
                return Helper.CreateFullColumnNameElement(dimension.Column, "___Order___" + type);
            });
        }

        /// <summary>
        /// 获取列表达式
        /// </summary>
        public IEnumerable<IDaxElement> GetAllColumnExpressions()
        {
            //如果dimensions不为空，则返回name结合，否则返回null
            return _model.Dimensions?.Select(dimension =>
            {
                var type = dimension.OrderBy == null ? "null" : dimension.OrderBy.Type.ToString();
                // The expression counterpart of GetAllNames. It uses the identical suffix, so
                // names and expressions line up for each dimension.
                return Helper.CreateFullColumnExpressionElement(dimension.Column, "___Order___" + type, true);
            });
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        public IDaxElement GetName()
        {
            var type = _dimension.OrderBy == null ? "null" : _dimension.OrderBy.Type.ToString();
            // Must produce the same text GetAllNames gives for this dimension, so this single
            // order column matches its entry in the full list.
            return Helper.CreateFullColumnNameElement(_dimension.Column, "___Order___" + type);
        }

        /// <summary>
        /// 获取列的表达式
        /// </summary>
        public IDaxElement GetColumnExpression()
        {
            var type = _dimension.OrderBy == null ? "null" : _dimension.OrderBy.Type.ToString();
            // Same suffix as GetName, giving the expression behind that name.
            return Helper.CreateFullColumnExpressionElement(_dimension.Column, "___Order___" + type, true);
        }
        
        /// <summary>
        /// 获取数据集
        /// </summary>
        public IDaxElement GetExpression(string targeTableName = null, IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            // null：RowNumber Over OrderBy
            if (_dimension.OrderBy == null)
            {
                // The null builder takes only the target table name; filterExpression and
                // calcFilters are not passed on.
                var nullOrder = new OrderBuilderByNullHasCalcDimensions(_dimension, _model, _customAttributes, _globalFilter, _extensionInfo, _loggerFactory,_modelContext);
                return nullOrder.GetExpression(targeTableName);
            }

            // OrderBy Type
            var dimensionType = _dimension.OrderBy.Type;
            switch (dimensionType)
            {
                case OrderByTypeEnum.AUTO:
                    // The AUTO, MANUAL and DATA builders each receive the target table name and
                    // both filter arguments.
                    var autoOrder = new OrderBuilderByAutoHasCalcDimensions(_dimension, _model, _customAttributes, _globalFilter, _extensionInfo, _loggerFactory,_modelContext);
                    return autoOrder.GetExpression(targeTableName, filterExpression, calcFilters);
                case OrderByTypeEnum.MANUAL:
                    var manualOrder = new OrderBuilderByManualHasCalcDimensions(_dimension, _model, _customAttributes, _globalFilter, _extensionInfo, _loggerFactory,_modelContext);
                    return manualOrder.GetExpression(targeTableName, filterExpression, calcFilters);
                case OrderByTypeEnum.DATA:
                    var valueOrder = new OrderBuilderByValueHasCalcDimensions(_dimension, _model, _customAttributes, _globalFilter, _extensionInfo, _loggerFactory,_modelContext);
                    return valueOrder.GetExpression(targeTableName, filterExpression, calcFilters);
                default:
                    // Any other OrderBy type is rejected with an exception rather than given a
                    // default ordering.
                    throw Exceptions.OrderByTypeNotSupported();
            }
        }
    }
}
