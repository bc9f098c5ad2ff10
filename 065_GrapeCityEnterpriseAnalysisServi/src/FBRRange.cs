/*
 * Bounds of a range filter, each with a flag saying whether the bound is inclusive.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class FBRRange
    {
        public object Min { get; set; }
        public object Max { get; set; }
        public bool MinIncluded { get; set; }
        public bool MaxIncluded { get; set; }
    }
}
