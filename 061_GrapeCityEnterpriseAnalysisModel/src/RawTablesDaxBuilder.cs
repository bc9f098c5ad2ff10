/*
 * Builds DAX for a batch of raw table models with one RawTableDaxBuilder per model. For each model
 * it returns the model id, the DAX elements and a reader processor, in input order.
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
    internal class RawTablesDaxBuilder : TablesDaxBuilderBase
    {
        public RawTablesDaxBuilder(List<RawModel> tables,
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
            return RawModels.Select(model =>
            {
                // The processor is the identity function and passes the reader through unchanged.
                var daxSelectProcessor = new Func<IDataReader, IDataReader>(reader => reader);

                // A null ModelContext gives a null provider argument instead of an exception.
                var daxBuilder = new RawTableDaxBuilder(model, CustomAttributes, GlobalFilter, ExtensionInfo,
                            ModelContext?.Provider, ModelContext, LoggerFactory);

                // CountOnly is compared to true, so null and false both produce the full query and
                // only true produces the count query.
                bool isCountOnly = model.CountOnly == true;
                return (model.Id, isCountOnly ? daxBuilder.BuildRawTableCount() : daxBuilder.Build(), daxSelectProcessor);
            }).ToList();

        }
    }
}
