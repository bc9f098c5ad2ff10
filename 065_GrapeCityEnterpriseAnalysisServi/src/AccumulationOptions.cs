/*
 * Holds the settings of an accumulation value. JSON fields left out keep their defaults: Sum,
 * false, int.MaxValue for Next and int.MinValue for Previous.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class AccumulationOptions
    {
        public AccumulationTypeEnum AccumulationType { get; set; } = AccumulationTypeEnum.Sum;
        public bool Include { get; set; } = false;
        public int Next { get; set; } = int.MaxValue;
        public int Previous { get; set; } = int.MinValue;
        public bool AfterCalcFilter { get; set; } = false;
    }
}
