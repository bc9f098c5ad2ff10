/*
 * Chooses the extra-info handler for a query from the extension-info dictionary. A
 * MonetDBExtraHandler is returned only when the PROVIDER_NAME entry's string form equals
 * "MonetDB". A null dictionary, a missing key or any other value yields a BaseExtraHandler. Every
 * branch passes the same six arguments, with the logger factory and model context moved to the end
 * of the constructor call.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class ExtraHandlerFactory
    {
        /// <summary>
        /// globalFilter and pivotModel default to null, so callers with no filter tree or pivot
        /// model can leave them out; the nulls go straight to the handler.
        /// </summary>
        public static IExtraInfoHandler CreateExtraHandler(IReadOnlyDictionary<string, object> extensionInfo,
                                                           List<CustomAttributeExt> customAttributes,
                                                           ILoggerFactory loggerFactory,
                                                           IModelContext modelContext,
                                                           FilterTree globalFilter = null,
                                                           PivotModel pivotModel=null)
        {
            // This check comes first because TryGetValue on a null dictionary would throw; the
            // null dictionary itself is still handed to the base handler.
            if(extensionInfo == null)
            {
                return new BaseExtraHandler(extensionInfo,
                                            customAttributes,
                                            globalFilter,
                                            pivotModel,
                                            loggerFactory,
                                            modelContext);
            }

            if(extensionInfo.TryGetValue("PROVIDER_NAME", out var value))
            {
                // The comparison is ordinal and case-sensitive, so "monetdb" selects the base
                // handler. A null value gives null, which also falls through to the base handler.
                if(value?.ToString() == "MonetDB")
                {
                    return new MonetDBExtraHandler(extensionInfo,
                                                   customAttributes,
                                                   globalFilter,
                                                   pivotModel,
                                                   loggerFactory,
                                                   modelContext);
                }

                return new BaseExtraHandler(extensionInfo,
                                            customAttributes,
                                            globalFilter,
                                            pivotModel,
                                            loggerFactory,
                                            modelContext);
            }

            // Reached when the dictionary has no PROVIDER_NAME key.
            return new BaseExtraHandler(extensionInfo, 
                                        customAttributes,
                                        globalFilter,
                                        pivotModel,
                                        loggerFactory,
                                        modelContext);
        }
    }
}
