/*
 * A pivot value: a column aggregated by AggregationType, which is Sum unless the JSON names
 * another, plus extra information.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class Value
    {
        public AggregationMethodEnum AggregationType { get; set; } = AggregationMethodEnum.Sum;
        public Column Column { get; set; }
        public ExtraInformation ExtraInformation { set; get; }
    }
}
