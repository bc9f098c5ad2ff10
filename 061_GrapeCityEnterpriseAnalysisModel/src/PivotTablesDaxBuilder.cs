/*
 * Builds DAX for a batch of pivot models by giving each model its own PivotTableDaxBuilder,
 * together with the shared attributes, global filter, extension info, context, logger and data
 * point limit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class PivotTablesDaxBuilder : TablesDaxBuilderBase
    {
        public PivotTablesDaxBuilder(List<PivotModel> tables,
            List<CustomAttributeExt> customAttributes,
            FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo,
            IModelContext modelContext,
            ILoggerFactory loggerFactory,
            int maxDataPoint)
            : base(tables, customAttributes, globalFilter, extensionInfo, modelContext, loggerFactory, maxDataPoint)
        {
        }

        public override List<(string, List<IDaxElement>, Func<IDataReader, IDataReader>)> Build()
        {
            // Each result tuple pairs the model id with that builder's DAX elements and its reader
            // handler, in the same order as the input models.
            return PivotModels.Select((model) =>
            {
                var builder = new PivotTableDaxBuilder(ModelContext, LoggerFactory, MaxDataPoint, model, CustomAttributes, GlobalFilter, ExtensionInfo);
                var handler = builder.GetHandler();
                return (model.Id, builder.Build(), handler);
            }).ToList();
        }
    }
}
