/*
 * Builds the DAX for a pivot table and, for providers that ask for it, a function that wraps the
 * result reader in a MemoryFilterDataReader over the value columns. Build hands everything to
 * PivotTableDaxBuilderSummarize, passing whether a null-check condition belongs in the query. The
 * two checks differ only in the provider's NeedMemoryFilter answer. So with a model context, at
 * least one value and IncludeAllDimensions off, exactly one of them applies.
 */
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
  internal class PivotTableDaxBuilder : ITableDaxBuilder
  {
    private readonly PivotModel _model;
    private readonly List<CustomAttributeExt> _customAttributes;
    private readonly FilterTree _globalFilter;
    private readonly IReadOnlyDictionary<string, object> _extensionInfo;
    private readonly bool _includeAllDimensions;
    private readonly bool _includeAllDimensionsDefault = false;
    private readonly ILogger _logger;
    private readonly ILoggerFactory _loggerFactory;

    private readonly DataProvider.Abstractions.SyntaxProvider _provider;
    private readonly int _maxDataPoint;
    private readonly DataModel.Abstractions.IModelContext _modelContext;

    public PivotTableDaxBuilder(DataModel.Abstractions.IModelContext modelContext, ILoggerFactory loggerFactory, int maxDataPoint, PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo)
    {
      _model = model;
      _customAttributes = customAttributes;
      _globalFilter = globalFilter;
      _extensionInfo = extensionInfo;
      _maxDataPoint = maxDataPoint;
      _modelContext = modelContext;
      _loggerFactory = loggerFactory;
      _logger = _loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
      if (_modelContext != null)
      {
        // The syntax provider is set only when there is a model context; the checks below test
        // _modelContext first, so a null provider is never asked.
        _provider = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
      }

      if (_model.Options != null)
      {
        var x = _model.Options.IncludeAllDimensions;
        _includeAllDimensions = _model.Options.IncludeAllDimensions;
      }
      else
      {
        _includeAllDimensions = _includeAllDimensionsDefault;
      }
    }

    public List<IDaxElement> Build()
    {
      var built = new PivotTableDaxBuilderSummarize(_model, _customAttributes, _globalFilter, _extensionInfo, _maxDataPoint, NeedtoAddCheckNullCondition(), _includeAllDimensions, _modelContext, _loggerFactory).Build();
      return built;
    }

    public Func<IDataReader, IDataReader> GetHandler()
    {
      // Each dimension counts as two leading columns of the result, ahead of the value columns.
      var dimensionAndOrderCount = (_model.Dimensions?.Count() ?? 0) * 2;

      // Values and calculated values are both counted; the calculated value columns follow the
      // value columns.
      var valueCount = (_model.Values?.Count() ?? 0) + (_model.CalcValues?.Count() ?? 0);
      var dimensionAndOrderAndValueCount = dimensionAndOrderCount + valueCount;
      // Keeps the indexes of the value columns only: with 2 dimensions, 3 values and 1 calculated
      // value, the first 4 columns are skipped and indexes 4 to 7 are kept.
      var valueIndexesList = Enumerable.Range(0, dimensionAndOrderAndValueCount).Where(x => x >= dimensionAndOrderCount).ToList();
      return reader =>
      {
        // The need is checked each time a reader is wrapped, while the indexes were fixed when
        // GetHandler was called.
        if (!NeedtoAddFilterReader()) return reader;

        var wrappedReader = new MemoryFilterDataReader(reader,valueIndexesList, _maxDataPoint);
        return wrappedReader;
      };
    }

    private bool NeedtoAddFilterReader()
    {
      var valueAncCalcValueCount = (_model.Values?.Count() ?? 0) + (_model.CalcValues?.Count() ?? 0);

      var NeedtoAddFilterReader = _modelContext != null && _provider.NeedMemoryFilter() && !_includeAllDimensions && valueAncCalcValueCount > 0;
      _logger.LogTrace($"ModelContext != null is: {_modelContext != null}");
      _logger.LogTrace($"_provider.NeedMemoryFilter() is: {_provider?.NeedMemoryFilter()}");
      _logger.LogTrace($"_includeAllDimensions is: {_includeAllDimensions}");
      _logger.LogTrace($"valueAncCalcValueCount is: {valueAncCalcValueCount}");
      return NeedtoAddFilterReader;
    }

    private bool NeedtoAddCheckNullCondition()
    {
      var valueAncCalcValueCount = (_model.Values?.Count() ?? 0) + (_model.CalcValues?.Count() ?? 0);
      var NeedtoAddCheckNullCondition = _modelContext != null && !_provider.NeedMemoryFilter() && !_includeAllDimensions && valueAncCalcValueCount > 0;
      return NeedtoAddCheckNullCondition;
    }
  }
}
