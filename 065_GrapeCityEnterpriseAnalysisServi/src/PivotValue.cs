/*
 * A column with its aggregate, which defaults to Sum when the JSON names none.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class PivotValue
    {
        public AggregationMethodEnum AggregationType { get; set; } = AggregationMethodEnum.Sum;
        public Column Column { get; set; }
    }
}
