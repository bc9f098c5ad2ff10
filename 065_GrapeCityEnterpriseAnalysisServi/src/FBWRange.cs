/*
 * Text pattern of a wildcard filter and whether matching is case sensitive.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class FBWRange
    {
        public string Pattern { get; set; }
        public bool CaseSensitive { get; set; }
    }
}
