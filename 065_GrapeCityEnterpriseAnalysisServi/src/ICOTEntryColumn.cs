/*
 * Column metadata of a COT entry. Only the visualization hint can be written.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICOTEntryColumn
    {
        string Name { get; }
        COTEntryColumnType Type { get; }
        COTEntryColumnDataVizAIHint DataVizAIHint { get; set; }
        bool? IsContainTimeZone { get; }
    }
}
