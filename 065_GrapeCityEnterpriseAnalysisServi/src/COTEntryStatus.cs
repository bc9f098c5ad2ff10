/*
 * States a COT entry can be in, as reported by ICOTEntryMeta.EntryStatus. ReadyForUse is the zero
 * default.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum COTEntryStatus
    {
        ReadyForUse,
        BeforeCreated,
        BeingCreated,
        BeingAppendedWithData,
        BeingOverwritten,
        Expired,
        Invalid,
        Deleted,
        Standby,
        Absent,
        Updating,
        Creating,
        Refreshing,
        Failed
    }
}
