/*
 * Filter conditions in three shapes: exact entry lists, value ranges and wildcard patterns, each
 * with an Exclude flag. FilterByConverter picks the shape from the numeric type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IFilterBy
    {
        FilterByTypeEnum Type { get; set; }
        ExtraInformation ExtraInformation { get; set; }
    }

    public class FilterByExact : IFilterBy
    {
        public FilterByTypeEnum Type { get; set; }
        public FBERange Range { get; set; }
        public bool Exclude { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class FilterByRange : IFilterBy
    {
        /// <summary>
        /// FilterByConverter returns this class for Range, Greater and Less alike, so only Type
        /// tells them apart.
        /// </summary>
        public FilterByTypeEnum Type { get; set; }
        public FBRRange Range { get; set; }
        public bool Exclude { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class FilterByWildcard : IFilterBy
    {
        public FilterByTypeEnum Type { get; set; }
        public FBWRange Range { get; set; }
        public bool Exclude { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }
}
