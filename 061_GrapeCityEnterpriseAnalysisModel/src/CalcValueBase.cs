/*
 * Holds the pivot model, filters, custom attributes, extension info, logging and model context
 * shared by the calculated-value builders, all set once by the constructor. The constructor also
 * builds the extra-info handler from the extension dictionary as given; a subclass may assign its
 * own handler afterwards, as CalcFilterTableDaxBuilder does.
 */
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
  internal abstract class CalcValueBase
  {
    protected PivotModel Model { get; set; }
    protected List<CustomAttributeExt> CustomAttributes { get; set; }
    protected FilterTree GlobalFilter { get; set; }
    protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }

    protected IExtraInfoHandler ExtraInfoHandler { get; set; }

    protected ILoggerFactory LoggerFactory { get; set; }

    protected IModelContext ModelContext { get; set; }


    public CalcValueBase(PivotModel pivotModel, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
    {
      Model = pivotModel;
      CustomAttributes = customAttributes;
      GlobalFilter = globalFilter;
      ExtensionInfo = extensionInfo;
      LoggerFactory = loggerFactory;
      ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter, pivotModel);
      ModelContext = modelContext;
    }
  }
}
