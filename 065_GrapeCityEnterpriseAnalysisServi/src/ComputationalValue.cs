/*
 * The base value a calculation works on: a column, the aggregate over it (Sum by default) and
 * extra information.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class ComputationalValue
    {
        public ComputationalMethodEnum AggregationType { get; set; } = ComputationalMethodEnum.Sum;
        public Column Column { get; set; }
        public ExtraInformation ExtraInformation { set; get; }
    }
}
