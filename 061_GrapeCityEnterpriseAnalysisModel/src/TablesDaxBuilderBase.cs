/*
 * Holds the inputs shared by builders that turn a list of raw or pivot models into several DAX
 * queries. Each model-list constructor chains to the shared one and then sets either RawModels or
 * PivotModels, leaving the other null. A subclass therefore works with whichever list its
 * constructor filled. Build returns one tuple per query: a string, the query's DAX element list,
 * and a function from IDataReader to IDataReader.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Collections.Generic;
using System.Data;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using AnalysisModel = GrapeCity.Enterprise.AnalysisService.Facade;
    internal abstract class TablesDaxBuilderBase : ITablesDaxBuilder
    {
        protected List<AnalysisModel.PivotModel> PivotModels { get; set; }

        protected List<AnalysisModel.RawModel> RawModels { get; set; }

        protected List<CustomAttributeExt> CustomAttributes { get; set; }

        protected AnalysisModel.FilterTree GlobalFilter { get; set; }

        protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }

        protected IModelContext ModelContext { get; set; }

        /// <summary>
        /// Stored for subclasses; the base class itself does not read it.
        /// </summary>
        protected int MaxDataPoint { get; set; }

        protected Microsoft.Extensions.Logging.ILoggerFactory LoggerFactory { get; set; }

        protected TablesDaxBuilderBase(List<AnalysisModel.RawModel> tables, List<CustomAttributeExt> customAttributes,
            AnalysisModel.FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, IModelContext modelContext,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, int maxDataPoint) : this(customAttributes, globalFilter,
                extensionInfo, modelContext, loggerFactory, maxDataPoint)
        {
            RawModels = tables;
        }

        protected TablesDaxBuilderBase(List<AnalysisModel.PivotModel> tables, List<CustomAttributeExt> customAttributes,
            AnalysisModel.FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, IModelContext modelContext,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, int maxDataPoint) : this(customAttributes, globalFilter,
                extensionInfo, modelContext, loggerFactory, maxDataPoint)
        {
            PivotModels = tables;
        }


        protected TablesDaxBuilderBase(List<CustomAttributeExt> customAttributes, AnalysisModel.FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo, IModelContext modelContext, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, int maxDataPoint)
        {
            // A null list becomes empty, so subclasses can enumerate CustomAttributes without a
            // null check. All other inputs are stored as given, including null.
            CustomAttributes = customAttributes ?? new List<CustomAttributeExt>();
            GlobalFilter = globalFilter;
            ExtensionInfo = extensionInfo;
            ModelContext = modelContext;
            MaxDataPoint = maxDataPoint;
            LoggerFactory = loggerFactory;
        }


        public abstract List<(string, List<IDaxElement>, System.Func<IDataReader, IDataReader>)> Build();


    }
}
