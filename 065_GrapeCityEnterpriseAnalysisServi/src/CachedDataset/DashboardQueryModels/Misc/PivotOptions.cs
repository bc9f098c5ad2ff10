/*
 * Pivot settings. IncludeAllDimensions stays false when the JSON omits it.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade.CachedDataset.DashboardQueryModels.Misc
{
    public class PivotOptions
    {
        public bool IncludeAllDimensions { get; set; }
    }
}
