/*
 * Column data types of a COT entry. Some kinds appear twice, under different spellings, as
 * separate values.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum COTEntryColumnType
    {
        Number,
        Text,
        DateTime,
        Date,
        Boolean,
        GUID,
        Binary,
        Bool,
        Datetimeoffset,
        Guid
    }
}
