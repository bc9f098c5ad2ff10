/*
 * Kinds of content a model attribute holds for visualization, such as currency, images or
 * geography.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum AttributeViewDataVizAIHint
    {
        None,
        Currency,
        ImageURL,
        ImageBinary,
        GeoRegion,
        GeoLatitude,
        GeoLongitude
    }
}
