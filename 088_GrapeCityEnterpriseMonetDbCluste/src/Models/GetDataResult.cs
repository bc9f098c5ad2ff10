/*
 * Carries the per-entity results of a data-fetch pipeline run.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    public class GetDataResult : IPipelineResult
    {
        public IEntityResult[] EntityResults { get; set; }
    }
}
