/*
 * Calculated values of a pivot, one class per calculation kind. All of them share the base value
 * and extra information of ICalcValue, and most add a DivideBy and an options object for their
 * kind. CalcValueConverter picks the class from the JSON "type" string and then fills it, so Type
 * holds whatever the JSON supplied.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICalcValue
    {
        CalculationTypeEnum Type { get; set; }
        ComputationalValue Value { get; set; }
        ExtraInformation ExtraInformation { get; set; }
    }

    public class AccumulationValue : ICalcValue
    {
        /// <summary>
        /// Only this class presets its Type. The other classes keep the enum's zero value, which is
        /// also Accumulation, until the JSON sets Type.
        /// </summary>
        public CalculationTypeEnum Type { get; set; } = CalculationTypeEnum.Accumulation;
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public AccumulationOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class AggregationValue : ICalcValue
    {
        public CalculationTypeEnum Type { get; set; }
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public AggregationOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class DateOffsetValue : ICalcValue
    {
        public CalculationTypeEnum Type { get; set; }
        public ComputationalValue Value { get; set; }
        /// <summary>
        /// Unlike the other classes, a date-offset value has no DivideBy; its extra column is
        /// Options.Subdate.
        /// </summary>
        public DateOffsetOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class IdentityValue : ICalcValue
    {
        public CalculationTypeEnum Type { get; set; }
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public CalcValueOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class PercentValue : ICalcValue
    {
        public CalculationTypeEnum Type { get; set; }
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public CalcValueOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class RankValue : ICalcValue
    {
        public CalculationTypeEnum Type { get; set; }
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public RankOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }
}
