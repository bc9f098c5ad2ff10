/*
 * Visualization hints for a COT entry column. It extends the attribute hints with location, ratio
 * and date-series kinds.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum COTEntryColumnDataVizAIHint
    {
        None,
        Currency,
        ImageURL,
        ImageBinary,
        GeoRegion,
        GeoLatitude,
        GeoLongitude,
        Location,
        Ratio,
        YearSeries,
        QuarterSeries,
        MonthSeries,
        DaySeries
    }
}
