/*
 * Turns a PivotModel into one calculated table, FinalTable, plus a hook that runs on the result
 * reader. Four converters are each handed this builder and the same model, global filter and
 * extension info, and they translate dimensions, orders, values and calculated values into output
 * columns. Those columns are laid out as dimension/order pairs followed by values and then
 * calculated values. Rows are then filtered on the value columns, either by not-null WHERE
 * conditions or by wrapping the reader in MemoryFilterDataReader, and the row limit is derived
 * from the data point cap.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Linq;
using JsonModels = GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders
{
    internal class PivotTableBuilder : BuilderBase
    {
        private DimensionsConverter _dimensionsConverter;
        private ValuesConverter _valuesConverter;
        private CalcValuesConverter _calcValuesConverter;
        private OrdersConverter _ordersConverter;

        /// <summary>
        /// Copied from the pivot options, or false when there are none; when true, neither the
        /// WHERE clause nor the reader filter is added.
        /// </summary>
        private readonly bool _includeAllDimensions;
        private readonly int _maxDataPoint;
        private readonly bool includeAllDimensionsDefault = false;
        /// <summary>
        /// Stays null when no model context is given.
        /// </summary>
        private readonly DataProvider.Abstractions.SyntaxProvider _provider;

        private readonly PivotModel _pivotModel;
        private readonly FilterTree _globalFilter;
        private readonly ExtensionInfo _extensionInfo;

        /// <summary>
        /// Each output column is paired with its role, and this list's order becomes the final
        /// table's column order.
        /// </summary>
        private System.Collections.Generic.List<(PivotElementTypeEnum, JsonModels.QueryColumn)> _outputColumns = new System.Collections.Generic.List<(PivotElementTypeEnum, JsonModels.QueryColumn)>();
        private CalculatedTable _finalCalculatedTable = new JsonModels.CalculatedTable("FinalTable");

        public PivotTableBuilder(DataModel.Abstractions.IModelContext modelContext, ILoggerFactory loggerFactory, PivotModel pivotModel, FilterTree globalFilter, ExtensionInfo extensionInfo, int maxDataPoint)
            : base(loggerFactory, modelContext, "PLP")
        {
            _maxDataPoint = maxDataPoint;

            // Both Needto checks test ModelContext before calling _provider, so a null provider is
            // never dereferenced.
            if (modelContext != null)
            {
                _provider = AnalysisModel.ProviderInfo.SyntaxProviderFactory.GetSyntaxProvider(modelContext.Provider);
            }
            _pivotModel = pivotModel;
            _globalFilter = globalFilter;
            _extensionInfo = extensionInfo;

            if (pivotModel.Options != null)
            {
                _includeAllDimensions = pivotModel.Options.IncludeAllDimensions;
            }
            else
            {
                _includeAllDimensions = includeAllDimensionsDefault;
            }
        }

        public QueryTableResult BuildPivotTable()
        {
            Logger.LogDebug("Start building pivotTable");
            if (_extensionInfo == null)
            {
                Logger.LogDebug("ExtensionInfo is NULL");
            }
            else
            {
                Logger.LogDebug("ExtensionInfo.WeekType is {0}", _extensionInfo.WeekType);
            }

            // Resets the base class's name index lists so that each build starts them from empty.
            TableNameIndexList.Clear();
            ColumnNameIndexList.Clear();

            _dimensionsConverter = new DimensionsConverter(ModelContext, _pivotModel, _globalFilter, this, _extensionInfo, LoggerFactory);
            _valuesConverter = new ValuesConverter(ModelContext, _pivotModel, _globalFilter, this, _extensionInfo, LoggerFactory);
            _calcValuesConverter = new CalcValuesConverter(ModelContext, _pivotModel, _globalFilter, this, _extensionInfo, LoggerFactory);
            _ordersConverter = new OrdersConverter(ModelContext, _pivotModel, _globalFilter, this, _extensionInfo, LoggerFactory);

            // The calculated values converter is built last because it reads the OrderColumnsDict
            // that the orders converter fills during its own Build.
            _dimensionsConverter.Build();
            _ordersConverter.Build();
            _valuesConverter.Build();
            _calcValuesConverter.OrderColumnsDict = _ordersConverter.OutputColumnsDict;
            _calcValuesConverter.Build();

            AddElements();
            CombineTable();
            AddWhereClause(_extensionInfo);

            // The limit is one more than the cap, and a cap of 0 falls back to 10000: a cap of 500
            // gives 501, and a cap of 0 gives 10001.
            _finalCalculatedTable.Limit = _maxDataPoint == 0 ? 10000 + 1 : (_maxDataPoint + 1);

            var dimensionAndOrderCount = _dimensionsConverter.OutputColumns.Count + _ordersConverter.OutputColumns.Count;
            var valueCount = _valuesConverter.OutputColumns.Count + _calcValuesConverter.OutputColumns.Count;
            var totalCount = dimensionAndOrderCount + valueCount;
            // These are the reader indexes of the value and calculated value columns, which sit
            // after all dimension/order pairs. With 2 dimensions, 2 orders, 3 values and 1
            // calculated value, dimensionAndOrderCount is 4 and totalCount is 8, so the list is 4,
            // 5, 6, 7.
            var valueIndexesList = Enumerable.Range(0, totalCount).Where(x => x >= dimensionAndOrderCount).ToList();

            // Runs on the executed query's reader and wraps it only in the memory-filter case;
            // otherwise the reader passes through unchanged.
            Func<IDataReader, IDataReader> afterExecute = (reader) =>
            {
                if (NeedtoAddFilterReader())
                {
                    var result = new MemoryFilterDataReader(reader, valueIndexesList, _maxDataPoint);
                    return result;
                }
                else
                {
                    return reader;
                }
            };

            _finalCalculatedTable.LocalFilterParameters = this.LocalParameterList;
            return new QueryTableResult() { ModelId = _pivotModel.Id, Table = _finalCalculatedTable, Handler = afterExecute };
        }

        private void AddElements()
        {
            // Dimensions and orders are paired by index, so the two lists must have the same
            // length.
            if (_dimensionsConverter.OutputColumns.Count != _ordersConverter.OutputColumns.Count)
            {
                throw Exceptions.DimensionsAndOrdersAmountInconsistentException();
            }

            for (int i = 0; i < _dimensionsConverter.OutputColumns.Count; i++)
            {
                _outputColumns.Add(_dimensionsConverter.OutputColumns[i]);
                // Flags the order column before it is added, so the final table can tell it apart
                // from its dimension.
                _ordersConverter.OutputColumns[i].Item2.IsOrder = true;
                _outputColumns.Add(_ordersConverter.OutputColumns[i]);
            }
            _outputColumns.AddRange(_valuesConverter.OutputColumns);
            _outputColumns.AddRange(_calcValuesConverter.OutputColumns);
        }

        private void CombineTable()
        {
            // Only the QueryColumn parts are added; the role tags stay in _outputColumns.
            _finalCalculatedTable.AddColumns(_outputColumns.Select(x => x.Item2));
        }

        private void AddWhereClause(ExtensionInfo extensionInfo)
        {
            var commonParameters = new Helper.CommonParameters()
            {
                ModelContext = ModelContext,
                Builder = this,
                ExtensionInfo = extensionInfo,
                Logger = Logger
            };
            var commonHelper = new Helper.CommonHelper(commonParameters);

            // Adds not-null conditions on every value and calculated value column, joined with
            // "And".
            if (NeedtoAddWhereClause())
            {
                commonHelper.AddWhereClause(_finalCalculatedTable, this._valuesConverter.OutputColumns.Select(x => x.Item2).ToList(), "And", commonHelper.CreateNotNullConditionExp, false);
                commonHelper.AddWhereClause(_finalCalculatedTable, this._calcValuesConverter.OutputColumns.Select(x => x.Item2).ToList(), "And", commonHelper.CreateNotNullConditionExp, false);
            }
        }

        /// <summary>
        /// Mirrors NeedtoAddWhereClause except for the provider test. When a model context is
        /// present, dimensions are not all included and at least one value exists, exactly one of
        /// the two applies, depending on NeedMemoryFilter.
        /// </summary>
        private bool NeedtoAddFilterReader()
        {
            return this.ModelContext != null && _provider.NeedMemoryFilter()
                && _includeAllDimensions == false
                && (this._valuesConverter.OutputColumns.Count() + this._calcValuesConverter.OutputColumns.Count()) > 0;
        }

        private bool NeedtoAddWhereClause()
        {
            return this.ModelContext != null && _provider.NeedMemoryFilter() == false
                && _includeAllDimensions == false
                && (this._valuesConverter.OutputColumns.Count() + this._calcValuesConverter.OutputColumns.Count()) > 0;
        }
    }
}
