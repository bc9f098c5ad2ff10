/*
 * Entries an exact filter matches, possibly nested through Entry.Children.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class FBERange
    {
        public Entry[] Items { get; set; }
    }
}
