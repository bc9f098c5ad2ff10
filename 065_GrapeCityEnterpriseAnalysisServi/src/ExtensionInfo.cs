/*
 * Holds extra settings, here just a week type, that callers may pass to query calls.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class ExtensionInfo
    {
        public WeekType WeekType { get; set; }
    }
}
