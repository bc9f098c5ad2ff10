/*
 * Settings of a date-offset value: the offset amount (0 by default), the Subdate column, the
 * result method (Value by default) and AfterCalcFilter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class DateOffsetOptions
    {
        public int Offset { get; set; } = 0;
        public Column Subdate { get; set; }
        public DateCalculationTypeEnum Method { get; set; } = DateCalculationTypeEnum.Value;
        public bool AfterCalcFilter { get; set; } = false;
    }
}
