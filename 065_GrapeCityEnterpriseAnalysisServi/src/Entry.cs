/*
 * A value with child entries, forming the tree that exact filters match against.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class Entry
    {
        public object Value { get; set; }
        public Entry[] Children { get; set; }
    }
}
