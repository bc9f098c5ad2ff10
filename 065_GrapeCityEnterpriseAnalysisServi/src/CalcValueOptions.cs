/*
 * Options of identity and percent values: only AfterCalcFilter, false by default.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class CalcValueOptions
    {
        public bool AfterCalcFilter { get; set; } = false;
    }
}
