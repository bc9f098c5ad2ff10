/*
 * Turns a pivot model into a DAX table query, returned as a one-element list. With at least one
 * dimension it builds a SUMMARIZE (grouped source table, values, calculated values, order columns)
 * and wraps it in a SELECTCOLUMNS that projects dimension, order, value and calculated-value
 * columns by name. With no dimensions it builds a single ROW of values and calculated values. When
 * requested, the result is wrapped in FILTER so that value and calculated-value columns must be
 * non-null. Every part comes from a helper builder created over the same model, custom attributes,
 * global filter and extension info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Dimension = GrapeCity.Enterprise.AnalysisService.Facade.Dimension;
using FilterTree = GrapeCity.Enterprise.AnalysisService.Facade.FilterTree;
using PivotModel = GrapeCity.Enterprise.AnalysisService.Facade.PivotModel;
using Value = GrapeCity.Enterprise.AnalysisService.Facade.Value;
using ICalcValue = GrapeCity.Enterprise.AnalysisService.Facade.ICalcValue;
using IModelContext = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IModelContext;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class PivotTableDaxBuilderSummarize
    {
        private readonly PivotModel _model;
        private readonly List<CustomAttributeExt> _customAttributes;
        /// <summary>
        /// The global filter is passed unchanged into every sub-builder and into the extra-info
        /// handler.
        /// </summary>
        private readonly FilterTree GlobalFilter;
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        private readonly int _maxDataPoint;
        /// <summary>
        /// Decides in Build whether the finished table is wrapped in a FILTER that requires every
        /// value and calculated-value column to be non-null.
        /// </summary>
        private readonly bool _needtoAddCheckNullCondition;
        private readonly bool _includeAllDimensions;
        private readonly IModelContext _modelContext;

        /// <summary>
        /// Supplies the base table inside CALCULATETABLE; it is built once in the constructor from
        /// the rebuilt extension dictionary.
        /// </summary>
        private readonly IExtraInfoHandler _extraInfoHandler;
        private readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// Falls back to NullLogger when no factory is given, so logging calls never need a null
        /// check.
        /// </summary>
        private ILogger _logger { get; }

        public PivotTableDaxBuilderSummarize(
            PivotModel model,
            List<CustomAttributeExt> customAttributes,
            FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo,
            int maxDataPoint,
            bool needtoAddCheckNullCondition,
            bool includeAllDimensions,
            IModelContext modelContext,
            ILoggerFactory loggerFactory)
        {
            _model = model;
            _customAttributes = customAttributes;
            GlobalFilter = globalFilter;
            _extensionInfo = extensionInfo;
            // A value of 0 is replaced by 10001; any other value is stored plus one, so 500
            // becomes 501.
            _maxDataPoint = maxDataPoint == 0 ? 10001 : maxDataPoint + 1;
            _needtoAddCheckNullCondition = needtoAddCheckNullCondition;
            _includeAllDimensions = includeAllDimensions;
            _modelContext = modelContext;
            _loggerFactory = loggerFactory;
            _logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
            // The handler gets the extension info after Helper.ReBuildExtensionDict has processed
            // it, while the sub-builders get the raw _extensionInfo.
            _extraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(
                Helper.ReBuildExtensionDict(extensionInfo),
                customAttributes,
                loggerFactory,
                modelContext,
                globalFilter,
                model);
        }

        public List<IDaxElement> Build()
        {
            // Dimensions is tested with `?.Any() == true`, so a null or empty list both take the
            // ROW path; only a non-empty list produces SUMMARIZE inside SELECTCOLUMNS.
            IDaxElement table = _model.Dimensions?.Any() == true ? BuildSelectColumns( BuildSummarize()) : BuildRow();

            // The null check is applied to whichever table was chosen above, ROW or SELECTCOLUMNS.
            IDaxElement tableFilter = _needtoAddCheckNullCondition ? BuildFilterTable(table) : table;

            return new List<IDaxElement>() { tableFilter };
        }

        private IDaxElement BuildFilterTable(IDaxElement table)
        {
            // With no values and no calculated values there is no column to test, so the table is
            // returned unwrapped.
            if ((_model.Values?.Count() ?? 0) + (_model.CalcValues?.Count() ?? 0) == 0)
            {
                return table;
            }
            var filterTable = new DaxTableElement(JsonTableType.Expression, "FILTER");
            // The condition reuses the same column expressions that BuildSelectColumns projects
            // for values and calculated values.
            var condition = CreateCheckNotNullConditionFilter(SelectColumns_GetAllValueColumnExpressions(), SelectColumns_GetAllCalcValueExpressions());
            Helper.AddRelationAndElements(filterTable, new List<IDaxElement>
            {
                table,
                condition
            }.ToArray()); 
            return filterTable;
           
        }

        private IDaxElement BuildSelectColumns(IDaxElement table)
        {
            // Arguments are attached in this order: source table, dimension and order pairs
            // (merged by Helper.MixDimensionsAndOrders), value pairs, then calculated-value pairs.
            // Each pair list is built by Helper.MixTwoList from a name list and a matching
            // expression list.
            var selectColumnsTable = new DaxTableElement(JsonTableType.Expression, "SELECTCOLUMNS");

            Helper.AddRelationAndElements(selectColumnsTable, new[] { table });
            var dimension = Helper.MixTwoList(SelectColumns_GetAllDimensionNames(), SelectColumns_GetAllDimensionColumnExpressions());
            var order = Helper.MixTwoList(SelectColumns_GetAllOrderNames(), SelectColumns_GetAllOrderNameExpressions());
            var mix1 = Helper.MixDimensionsAndOrders(new[] { dimension, order });
            Helper.AddRelationAndElements(selectColumnsTable, new[] { mix1 });

            var value = Helper.MixTwoList(SelectColumns_GetAllValueNames(), SelectColumns_GetAllValueColumnExpressions());
            Helper.AddRelationAndElements(selectColumnsTable, new[] { value });

            var calc = Helper.MixTwoList(SelectColumns_GetAllCalcValueNames(), SelectColumns_GetAllCalcValueExpressions());
            Helper.AddRelationAndElements(selectColumnsTable, new[] { calc });

            return selectColumnsTable;
        }


        /// <summary>
        /// Each collected column becomes `column &lt;&gt; null`. The comparisons are then folded
        /// left with And, so columns a, b and c give And(And(a &lt;&gt; null, b &lt;&gt; null), c
        /// &lt;&gt; null).
        /// </summary>
        private IDaxElement CreateCheckNotNullConditionFilter(
            IEnumerable<IDaxElement> values,
            IEnumerable<IDaxElement> calcValues)
        {
            var list = new List<IDaxElement>();
            // Either list may be null or empty. Value columns always come before calculated-value
            // columns in the combined condition.
            if (values != null && values.Any())
            {
                list.AddRange(values);
            }

            if (calcValues != null && calcValues.Any())
            {
                list.AddRange(calcValues);
            }

            if (list == null)
            {
                return null;
            }

            // This Select is deferred, so the comparison elements are only created when Aggregate
            // enumerates them below.
            var cond2 = list.Select(x =>
            {
                var right = new DaxExpressionElement(JsonDaxExpressionType.Null, DBNull.Value);
                var cond = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "<>");
                Helper.AddRelationAndElements(cond, new IDaxElement[] { x, right });

                return (IDaxElement)cond;
            });

            return cond2.Aggregate((expr1, expr2) =>
            {
                var func = new DaxExpressionElement(JsonDaxExpressionType.Function, "And");
                Helper.AddRelationAndElements(func, new IDaxElement[] { expr1, expr2 });

                return func;
            });
        }

        /// <summary>
        /// Each SelectColumns_ helper creates a fresh builder. Names and expressions therefore come
        /// from separate instances over the same model, and they line up only if both enumerate the
        /// model in the same order.
        /// </summary>
        private IEnumerable<IDaxElement> SelectColumns_GetAllDimensionNames()
        {
            var builder = new DimensionDaxBuilderSummarize(
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllNames();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllDimensionColumnExpressions()
        {
            var builder = new DimensionDaxBuilderSummarize(
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllColumnExpressions();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllOrderNames()
        {
            // The first argument is null, which gives a builder covering the whole model rather
            // than one dimension. The per-dimension form appears in BuildOrderNameAndExpressions.
            var builder = new OrderBuilderHasCalcDimensions(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllNames();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllOrderNameExpressions()
        {
            var builder = new OrderBuilderHasCalcDimensions(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllColumnExpressions();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllValueNames()
        {
            // Null is passed as the value, so GetAllNames and GetAllColumnExpressions are computed
            // from the model's full value list.
            var builder = new ValueDaxBuilderSummarize(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllNames();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllValueColumnExpressions()
        {
            var builder = new ValueDaxBuilderSummarize(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return builder.GetAllColumnExpressions();
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllCalcValueNames()
        {
            // The index counts calculated values from 0 in model order. BuildSummarize passes the
            // same index to GetCalcValueName, so the name projected here matches the column
            // SUMMARIZE creates.
            var index = 0;
            var valueNameList = new List<IDaxElement>();

            if (_model.CalcValues?.Any() == true)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    var builderFactory = new CalcValueBuilderFactory(
                        _model,
                        _customAttributes,
                        GlobalFilter,
                        _extensionInfo,
                        _loggerFactory,
                        _modelContext);

                    var calcValueClause = builderFactory.GetCalcValueName(calcValue, index);
                    valueNameList.Add(calcValueClause);

                    index++;
                }
            }

            return valueNameList;
        }

        private IEnumerable<IDaxElement> SelectColumns_GetAllCalcValueExpressions()
        {
            // Uses the same 0-based indexing as SelectColumns_GetAllCalcValueNames, so the i-th
            // expression pairs with the i-th name.
            var index = 0;
            var valueNameList = new List<IDaxElement>();

            if (_model.CalcValues?.Any() == true)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    var builderFactory = new CalcValueBuilderFactory(
                        _model,
                        _customAttributes,
                        GlobalFilter,
                        _extensionInfo,
                        _loggerFactory,
                        _modelContext);

                    var calcValueClause = builderFactory.GetCalcValueNameExpression(calcValue, index);
                    valueNameList.Add(calcValueClause);

                    index++;
                }
            }

            return valueNameList;
        }

        /// <summary>
        /// The SUMMARIZE arguments are attached in this order: source table, group-by columns,
        /// value name/expression pairs, calculated-value pairs, order pairs. Callers that also
        /// project through SELECTCOLUMNS depend on these columns existing.
        /// </summary>
        public IDaxElement BuildSummarize()
        {
            DaxTableElement summarizeTable = new DaxTableElement(JsonTableType.Expression, "SUMMARIZE");

            FilterTableBuilder filterTableBuilder = new FilterTableBuilder(_model.Dimensions, GlobalFilter, _model.Filters,
                _customAttributes, _extensionInfo, _modelContext, _loggerFactory);

            // When the model has no Filters, filterExpression stays null. The FilterTableBuilder
            // is still created but is not used.
            DaxFilterExpressionElement filterExpression = _model.Filters == null ? null :
                new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, filterTableBuilder.GetCondition());

            // Calculated filter tables are built once here and shared by the source table, values,
            // calculated values and order expressions.
            var calcFilters = GetCalcFilterTables();

            // The source table and the order clause get the original calc filter list. Values and
            // each calculated value get `Select(x => x.Clone())`, which is deferred, so fresh
            // clones are made each time that sequence is enumerated.
            IDaxElement addColumnsTable = Summarize_GetCalculateTable_InnerAddColumnsTable(filterExpression, calcFilters);

            // DISTINCT is applied only when the IsCachedDataset entry exists and its string form
            // parses as a boolean true, such as "true" or "True". A value like "yes" fails to
            // parse and leaves the table undistinct.
            if (_extensionInfo.TryGetValue("IsCachedDataset", out object isCached) &&
                bool.TryParse(isCached.ToString(), out bool isCache) && isCache) {
                var distinct = Helper.CreateDistinct(addColumnsTable);
                Helper.AddRelationAndElements(summarizeTable, new[] { distinct });
            } else {

            Helper.AddRelationAndElements(summarizeTable, new[] { addColumnsTable });
                
            }

            // Group-by columns come from the dimension builder and follow the source table, as
            // SUMMARIZE expects.
            var daxElementForDim = Summarize_GetGroupByColumns();

            Helper.AddRelationAndElements(summarizeTable, new[] { daxElementForDim });


            //值
            IEnumerable<IDaxElement> valueClause = BuildValueNameAndExpressions(filterExpression, calcFilters?.Select(x => x.Clone()));

            Helper.AddRelationAndElements(summarizeTable, new[] { valueClause });

            var index = 0;
            var calculateClause = new List<IDaxElement>();

            // A null or empty CalcValues leaves calculateClause empty; the empty list is still
            // attached.
            if (_model.CalcValues?.Any() == true)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    // Each call adds exactly two elements, the name and then the expression, so
                    // the clause alternates name, expression for each calculated value.
                    var singleCalculateClause = BuildCalcValueNameAndExpression(calcValue, filterExpression, calcFilters?.Select(x => x.Clone()), index);
                    calculateClause.AddRange(singleCalculateClause);
                    ++index;
                }
            }

            Helper.AddRelationAndElements(summarizeTable, new[] { calculateClause });

            // Order columns are computed under the same filter expression and calc filters as the
            // values.
            var orderByClause = BuildOrderNameAndExpressions(filterExpression, calcFilters);

            Helper.AddRelationAndElements(summarizeTable, new[] { orderByClause });

            return summarizeTable;
        }

        /// <summary>
        /// Wraps the handler's add-columns/select-attributes table in CALCULATETABLE with the model
        /// filter condition (possibly null) and the calc filter tables.
        /// </summary>
        private IDaxElement Summarize_GetCalculateTable_InnerAddColumnsTable(
            IDaxElement filterExpression,
            IEnumerable<IDaxElement> calcFilters)
        {
            var daxTableElement = Helper.CreateCalculateTable(
                _extraInfoHandler.CreateAddColumnsOrSelectAttributes(),
                filterExpression,
                calcFilters
            );

            return daxTableElement;
           
        }

        /// <summary>
        /// The names come from one model-wide builder. The expressions come from one builder per
        /// value, each evaluated under the given filter expression and calc filters.
        /// </summary>
        private List<IDaxElement> BuildValueNameAndExpressions(IDaxElement filterExpression,IEnumerable<IDaxElement> calcFilters)
        {
            var builderFactory = new ValueDaxBuilderSummarize(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            var valueNames = builderFactory.GetAllNames();

            // When Values is null, valueClause is null, and that is what MixTwoList receives.
            // Otherwise the Select is deferred, so the per-value builders run only when MixTwoList
            // enumerates it.
            var valueClause = _model.Values?.Select(value =>
            {
                var builder = new ValueDaxBuilderSummarize(
                    value,
                    _model,
                    _customAttributes,
                    GlobalFilter,
                    _extensionInfo,
                    _loggerFactory,
                    _modelContext);

                var result = builder.GetExpression(filterExpression, calcFilters);

                return result;
            });

            return Helper.MixTwoList(valueNames, valueClause);
        }

        /// <summary>
        /// Returns exactly [name, expression]. The index must match the calculated value's position
        /// in CalcValues for the name to line up with the SELECTCOLUMNS projection.
        /// </summary>
        private List<IDaxElement> BuildCalcValueNameAndExpression(ICalcValue calcValue, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, int index)
        {
            // A new factory is created for each calculated value, as in the SelectColumns_
            // helpers.
            var builderFactory = new CalcValueBuilderFactory(_model, _customAttributes, GlobalFilter, _extensionInfo, _loggerFactory, _modelContext);

            IDaxElement valueNameClause = builderFactory.GetCalcValueName(calcValue, index);
            IDaxElement valueExpressionClause = builderFactory.GetCalcValueExpression(calcValue, filterExpression, calcFilters);

            return new List<IDaxElement> { valueNameClause, valueExpressionClause };
        }

        private List<IDaxElement> BuildOrderNameAndExpressions(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // The names come from a builder with no specific dimension; the expressions below come
            // from one builder per dimension.
            var builderFactory = new OrderBuilderHasCalcDimensions(
                null,
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            IEnumerable<IDaxElement> orderNames = builderFactory.GetAllNames();

            // The order expressions follow the order of _model.Dimensions, and the first argument
            // to GetExpression is null. The Select is deferred until MixTwoList enumerates it.
            var orderExpressions = _model.Dimensions?.Select(dimension =>
            {
                var builder = new OrderBuilderHasCalcDimensions(
                    dimension,
                    _model,
                    _customAttributes,
                    GlobalFilter,
                    _extensionInfo,
                    _loggerFactory,
                    _modelContext);

                return builder.GetExpression(null,
                    filterExpression,
                    calcFilters);
            });

            return Helper.MixTwoList(orderNames, orderExpressions);
        }


        /// <summary>
        /// Used when there are no dimensions, producing a single-row table with no group-by or
        /// order columns. It reuses the same filter, calc-filter and value/calculated-value steps
        /// as BuildSummarize.
        /// </summary>
        private IDaxElement BuildRow()
        {

            var rowQuery = new DaxTableElement(JsonTableType.Expression, "ROW");

            FilterTableBuilder filterTableBuilder = new FilterTableBuilder(_model.Dimensions, GlobalFilter, _model.Filters,
                _customAttributes, _extensionInfo, _modelContext, _loggerFactory);
            DaxFilterExpressionElement filterExpression = _model.Filters == null ? null :
                new DaxFilterExpressionElement(JsonDaxFilterExpressionType.Condition, filterTableBuilder.GetCondition());

            // One list is shared, and each consumer gets cloned elements through the deferred
            // Select below.
            var calcFilters = GetCalcFilterTables();

            //值
            var valueClause = BuildValueNameAndExpressions(filterExpression, calcFilters?.Select(x => x.Clone()));

            Helper.AddRelationAndElements(rowQuery, new[] { valueClause });

            var index = 0;
            var calculateClause = new List<IDaxElement>();
            if (_model.CalcValues?.Any() == true)
            {
                foreach (var calcValue in _model.CalcValues)
                {
                    var singleCalculateClause = BuildCalcValueNameAndExpression(calcValue, filterExpression, calcFilters?.Select(x => x.Clone()), index);
                    calculateClause.AddRange(singleCalculateClause);
                    ++index;
                }
            }

            // The calculated-value pairs follow the value pairs, and are attached even when the
            // list is empty.
            Helper.AddRelationAndElements(rowQuery, new[]{calculateClause});

            return rowQuery;

        }

        /// <summary>
        /// The group-by column list comes from a dimension builder separate from the ones used for
        /// SELECTCOLUMNS names and expressions.
        /// </summary>
        private IEnumerable<IDaxElement> Summarize_GetGroupByColumns()
        {
            var dimensionBuilder = new DimensionDaxBuilderSummarize(
                _model,
                _customAttributes,
                GlobalFilter,
                _extensionInfo,
                _loggerFactory,
                _modelContext);

            return dimensionBuilder.GetAllGroupByColumns();
           
        }

        /// <summary>
        /// A new CalcFilterTableDaxBuilder is created on every call. BuildSummarize and BuildRow
        /// each call this once and reuse the result.
        /// </summary>
        private List<IDaxElement> GetCalcFilterTables()
        {
            var calcFilterBuilder = new CalcFilterTableDaxBuilder(_model, _customAttributes, GlobalFilter, _extensionInfo,
                    _modelContext, _loggerFactory);

            var calcFilters = calcFilterBuilder.Build();

            return calcFilters;
        }
    }
}
