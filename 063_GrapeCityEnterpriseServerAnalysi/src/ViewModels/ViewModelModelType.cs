/*
 * Model kind with fixed numeric values: DirectQuery is 0, CacheMode is 1.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public enum ViewModelModelType
    {
        DirectQuery = 0,
        CacheMode = 1,
    }
}
