/*
 * Lists column hint values, with None first as the default zero value.
 */
namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    public enum CotColumnDataVizAIHint
    {
        None,
        Currency,
        ImageURL,
        ImageBinary,
        GeoRegion,
        GeoLatitude,
        GeoLongitude,
    }
}
