/*
 * Chooses the aggregation-model builder for a data provider: a MonetDB-specific builder bound to
 * the model context, or the plain base builder otherwise.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public static class AggregationModelExtraInfoBuilderFactory
    {
        public static BaseAggregationModelExtraInfoBuilder Create(IDataAnalysisModel modelContext = default,string providerName = default)
        {
            // The match ignores case; a null or any other provider name yields the base builder,
            // which ignores modelContext.
            if ("MonetDB".Equals(providerName, StringComparison.InvariantCultureIgnoreCase))
            {
                return new MonetDBAggregationModelExtraInfoBuilder(modelContext);
            }
            return new BaseAggregationModelExtraInfoBuilder();
        }
    }
}
