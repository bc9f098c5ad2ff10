/*
 * Rank settings: percentage flag, order, duplicate handling and AfterCalcFilter. Both flags
 * default to false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class RankOptions
    {
        public bool UsePercentage { get; set; } = false;
        public OrderEnum Order { get; set; }
        public TreatDuplicateAsEnum TreatDuplicateAs { get; set; }
        public bool AfterCalcFilter { get; set; } = false;
    }
}
