/*
 * Options of an aggregation value: its aggregate, Sum by default, and the AfterCalcFilter flag.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class AggregationOptions
    {
        public ComputationalMethodEnum AggregationType { get; set; } = ComputationalMethodEnum.Sum;
        public bool AfterCalcFilter { get; set; } = false;
    }
}
