/*
 * Common shape of filter-tree nodes. Filter is the leaf form, matching columns against a FilterBy
 * condition, while FilterTree groups nodes under and/or logic.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IFilter
    {
        ItemTypeEnum ItemType { get; set; }
    }

    public class Filter : IFilter
    {
        public ItemTypeEnum ItemType { get; set; }
        public Column[] Columns { get; set; }
        public IFilterBy FilterBy { get; set; }
        public ExtraInformation ExtraInformation { set; get; }
    }
}
