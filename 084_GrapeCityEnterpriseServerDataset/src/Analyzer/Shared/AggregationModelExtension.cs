/*
 * Splits one aggregation model into models that each hold a single pivot or a single table, and
 * reads back the id of such a model. Split yields one model per pivot first, then one per table.
 * Each copy shares the original's custom attributes, filters and user parameters by reference and
 * leaves the other collection empty. GetSingleModelId expects exactly that shape.
 */
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

using GrapeCity.Enterprise.AnalysisService.Facade;

internal static class AggregationModelExtension
{
    public static IEnumerable<AggregationModel> Split(this AggregationModel queryModel)
    {
        // A null Pivots or Tables list is skipped, so a model with both null yields no models at
        // all.
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                yield return new AggregationModel
                {
                    CustomAttributes = queryModel.CustomAttributes,
                    Pivots = [pivot],
                    Filters = queryModel.Filters,
                    Tables = [],
                    UserParameters = queryModel.UserParameters
                };
            }
        }
        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                yield return new AggregationModel
                {
                    CustomAttributes = queryModel.CustomAttributes,
                    Pivots = [],
                    Filters = queryModel.Filters,
                    Tables = [table],
                    UserParameters = queryModel.UserParameters
                };
            }
        }
    }

    public static string GetSingleModelId(this AggregationModel queryModel)
    {
        // Pivots are checked before Tables. For a split model only one list has an item, and a
        // model with both lists empty throws.
        if (queryModel.Pivots != null && queryModel.Pivots.Any())
        {
            return queryModel.Pivots[0].Id;
        }
        else if (queryModel.Tables != null && queryModel.Tables.Any())
        {
            return queryModel.Tables[0].Id;
        }
        else
        {
            throw new InvalidOperationException("Invalid AggregationModel (split).");
        }
    }
}
