/*
 * Carries the per-entity results of a reload pipeline run, shaped like GetDataResult.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    public class ReloadDataResult : IPipelineResult
    {
        public IEntityResult[] EntityResults { get; set; }
    }
}
