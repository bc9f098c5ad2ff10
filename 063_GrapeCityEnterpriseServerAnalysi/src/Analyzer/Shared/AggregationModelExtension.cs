/*
 * Splits an aggregation query into single-output queries and reads the one output id back from
 * such a query. Split yields one model per pivot and then one per table, each sharing the
 * original's filters, custom attributes and user parameters. GetSingleModelId expects that shape
 * and takes the id of the first pivot, or of the first table when there are no pivots.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;

internal static class AggregationModelExtension
{
    /// <summary>
    /// The models are built lazily as the caller enumerates. For example, 2 pivots and 1 table give
    /// 3 models, with the two pivot models first.
    /// </summary>
    public static IEnumerable<AggregationModel> Split(this AggregationModel queryModel)
    {
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                yield return new()
                {
                    CustomAttributes = queryModel.CustomAttributes,
                    Pivots = new[] { pivot },
                    Filters = queryModel.Filters,
                    Tables = Array.Empty<RawModel>(),
                    UserParameters = queryModel.UserParameters
                };
            }
        }

        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                yield return new()
                {
                    CustomAttributes = queryModel.CustomAttributes,
                    Pivots = Array.Empty<PivotModel>(),
                    Filters = queryModel.Filters,
                    Tables = new[] { table },
                    UserParameters = queryModel.UserParameters
                };
            }
        }
    }

    public static string GetSingleModelId(this AggregationModel queryModel)
    {
        if (queryModel.Pivots != null && queryModel.Pivots.Any())
        {
            return queryModel.Pivots[0].Id;
        }

        if (queryModel.Tables != null && queryModel.Tables.Any())
        {
            return queryModel.Tables[0].Id;
        }

        // Reached when both lists are null or empty, so the model has no output whose id could be
        // returned.
        throw new InvalidOperationException("Invalid AggregationModel (split).");
    }
}
