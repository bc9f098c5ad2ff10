/*
 * Filters on calculated values. Each names a calculation kind, the base value, how it is divided
 * and the filter condition; the rank form also carries rank options.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICalcFilter
    {
        CalculationTypeEnum Type { get; set; }
        ComputationalValue Value { get; set; }
        DivideBy DivideBy { get; set; }
        IFilterBy FilterBy { get; set; }
        ExtraInformation ExtraInformation { get; set; }
    }

    public class RankValueFilter : ICalcFilter
    {
        /// <summary>
        /// The initializer presets the kind for a new instance. CalcFilterConverter creates this
        /// class for the JSON type "rank", and Populate then sets Type again from that same string.
        /// </summary>
        public CalculationTypeEnum Type { get; set; } = CalculationTypeEnum.Rank;
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public IFilterBy FilterBy { get; set; }
        public RankOptions Options { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }

    public class IdentityValueFilter : ICalcFilter
    {
        public CalculationTypeEnum Type { get; set; } = CalculationTypeEnum.Identity;
        public ComputationalValue Value { get; set; }
        public DivideBy DivideBy { get; set; }
        public IFilterBy FilterBy { get; set; }
        public ExtraInformation ExtraInformation { get; set; }
    }
}
