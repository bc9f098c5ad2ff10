/*
 * Builds the DAX expression that aggregates one value of a pivot model. The aggregation function
 * is named by Helper.GetAggregationStringX or by the caller, and it is evaluated over a filtered
 * table of the value's column. For custom-attribute columns, GetExpression chooses between that
 * aggregation and a user-defined measure expression. The table is built by the extra-info handler
 * and may pass through Helper.UseDistinctFunctionOrNot, using the tables referenced by the pivot
 * and global filters plus reachable security tables. Helper.CreateCalculateTable then wraps it
 * with the caller's filters. GetAllNames and GetAllColumnExpressions work on every value of the
 * pivot model, not just the one given.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using AnalysisModel = GrapeCity.Enterprise.AnalysisService.Facade;
    internal class ValueDaxBuilderSummarize
    {
        private readonly AnalysisModel.Value _value;

        private readonly AnalysisModel.PivotModel _pivotModel;

        private readonly List<CustomAttributeExt> _customAttributes;

        private readonly AnalysisModel.FilterTree _globalFilter;

        private readonly IReadOnlyDictionary<string, object> _extensionInfo;

        private readonly IExtraInfoHandler _extraInfoHandler;

        private readonly ILoggerFactory _loggerFactory;

        private readonly IModelContext _modelContext;

        private readonly ILogger _logger;

        public ValueDaxBuilderSummarize(AnalysisModel.Value value, AnalysisModel.PivotModel pivotModel, List<CustomAttributeExt> customAttributes, AnalysisModel.FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
        {
            _value = value;
            _pivotModel = pivotModel;
            _customAttributes = customAttributes;
            _globalFilter = globalFilter;
            _extensionInfo = extensionInfo;
            _loggerFactory = loggerFactory;
            // Unlike the raw-table builder's handler, this one also receives the pivot model. It
            // supplies the default table name, the table to aggregate and the inner expression.
            _extraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter, _pivotModel);
            this._modelContext = modelContext;
            _logger = (ILogger)loggerFactory?.CreateLogger<ValueDaxBuilderSummarize>() ?? NullLogger<ValueDaxBuilderSummarize>.Instance;
        }
        public IEnumerable<IDaxElement> GetAllNames()
        {
            // Returns null, not an empty sequence, when the pivot model has no Values list.
            return _pivotModel.Values?.Select(value => Helper.CreateFullValueNameElement(value, null));
        }

        public IEnumerable<IDaxElement> GetAllColumnExpressions()
        {
            return _pivotModel.Values?.Select(value => Helper.CreateFullValueExpressionElement(value, null));
        }

        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null, AnalysisModel.DateOffsetValue dateOffset = null,
            string targetAggregationType = null, IDaxElement removeDimensionsFun = null)
        {
            var removeFilters = removeDimensionsFun;
            if (_value.Column.IsCustomAttribute)
            {
                var customAttribute = Helper.GetCustomAttribute(_customAttributes, _value.Column);
                // A custom attribute of type UserDefinedMeasure takes the normal aggregation path.
                // Other custom attributes use the user-defined-measure helper with the filter
                // expression and calc filters, while ordinary columns always take the normal path.
                if (customAttribute.Type == AnalysisModel.CustomAttributeTypeEnum.UserDefinedMeasure)
                {
                    return CreateNormalValue(targetAggregationType, removeFilters);
                }
                else
                {
                    return Helper.GetUserDefinedMeasureExpression(_customAttributes, _value.Column, filterExpression, calcFilters, removeFilters);
                }
            }
            else
            {
                return CreateNormalValue(targetAggregationType, removeFilters);
            }
            // Reads filterExpression, calcFilters and dateOffset from GetExpression's parameters.
            // A non-null by overrides the aggregation name, and @do is the remove-filters element.
            IDaxElement CreateNormalValue(string by ,IDaxElement @do)
            {
                var aggrTypeStr = by == null ? Helper.GetAggregationStringX(_value.AggregationType) : by;
                var table = GetTable(filterExpression, calcFilters, dateOffset);
                var expression = GetInnerExpression();
                return GetExpressionCommon(aggrTypeStr, table, expression, @do);
            }
        }
        /// <summary>
        /// If the relation path between _column and GlobalFilter and Filters are inconsistent, it is considered as empty
        /// </summary>
        /// <returns></returns>
        private IDaxElement GetTable(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, AnalysisModel.DateOffsetValue dateOffset = null)
        {
            var addColumns = _extraInfoHandler.CreateAddColumnsOrSelectAttributes(dateOffset, _value.Column, _value.Column.TableName);
            var (tableName, tableNames) = GetTableNames();
            // The table goes straight to CreateCalculateTable when no table names remain or when
            // the handler already produced a DISTINCT element. Otherwise the distinct helper
            // decides first.
            return Helper.CreateCalculateTable(tableNames.Count == 0 || addColumns.Value.ToString().Equals("DISTINCT") ? addColumns 
                : Helper.UseDistinctFunctionOrNot(_modelContext, _loggerFactory, addColumns, tableName, tableNames), filterExpression, calcFilters);
        }

        private (string tableName, HashSet<string> tableNames) GetTableNames()
        {
            var baseTableName = _value.Column.TableName;
            baseTableName = string.IsNullOrEmpty(baseTableName) ?_extraInfoHandler.GetDefaultTableName() : baseTableName;
            var tableNames =  new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            // Unlike the raw-table builder, the set starts from the tables used in the pivot
            // filters and the global filter rather than from dimension tables.
            Helper.GetWhereUsedTableNames(_pivotModel.Filters, tableNames);
            Helper.GetWhereUsedTableNames(_globalFilter, tableNames);
            //see: https://learn.microsoft.com/en-us/dax/calculate-function-dax#remarks
            //Description includes 'filter columns' and 'filter tables'
            //Deal with RLS situation
            if (_extensionInfo?.Any() == true && _extensionInfo.TryGetValue("SecurityFilterTableNames", out var securityFilterTableNames))
            {
                if (securityFilterTableNames is List<string> list && list?.Any() == true)
                {
                    foreach (var item in list)
                    {
                        // A security table joins the set only if a path to the base table exists.
                        if (Helper.ExistColumnFilter(_modelContext, item, baseTableName))
                        {
                            _logger.LogDebug("ValueDaxBuilderSummarize.cs: both of tables have consisitent path. basetablename is " + baseTableName + ". targetTableName is " + item);
                            //Two tables have consisitent path, we can use item
                            tableNames.Add(item);
                        }
                    }
                }

            }
            var tableName = string.IsNullOrEmpty(baseTableName) ? tableNames.FirstOrDefault() : baseTableName;
            // Unless the extension info says path checks are not needed, a collected table is kept
            // only if ExistColumnFilter finds a path to tableName. For example, with filter tables
            // A and B where only A links to the base table, the returned set is {A}.
            var tableNamesFiltered = Helper.GetNoNeedCheckPath(_extensionInfo) ? tableNames : tableNames.Where(x => Helper.ExistColumnFilter(_modelContext, x, tableName)).ToHashSet();
            return (tableName, tableNamesFiltered);
        }

        private IDaxElement GetExpressionCommon(string aggrTypeStr, IDaxElement table, IDaxElement expression, IDaxElement removeFilters)
        {
            // FIRSTVALUEW is emitted as MINX. Any other name is used as the function as given, so
            // SUMX stays SUMX.
            return aggrTypeStr.Equals("FIRSTVALUEW") ? Helper.GetValueExpression("MINX", table, expression, removeFilters) : Helper.GetValueExpression(aggrTypeStr, table, expression, removeFilters);
        }

        private IDaxElement GetInnerExpression()
        {
            // Uses the handler's name-only form of the column expression, whereas the raw-table
            // builder uses the full extra-info expression.
            return _extraInfoHandler.ColumnHandleExtraInfoExpressionElementOnlyName(_value.Column);
        }

    }
}
