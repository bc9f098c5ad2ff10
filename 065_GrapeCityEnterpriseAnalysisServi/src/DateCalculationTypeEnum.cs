/*
 * Ways a date-offset calculation presents its result. In JSON they are written as "value",
 * "ratio", "difference" or "percentDifference".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DateCalculationTypeEnum
    {
        [EnumMember(Value = "value")]
        Value,

        [EnumMember(Value = "ratio")]
        Ratio,

        [EnumMember(Value = "difference")]
        Difference,

        [EnumMember(Value = "percentDifference")]
        PercentDifference,

        // Other spellings of the same kinds.
        OriginValue = Value,
        /// <summary>
        /// The aliases reuse these four integers. For example, CHANGE_PERCENTAGE and OffsetPercent
        /// both equal Ratio, while Sub and CHANGE_VALUE equal Difference.
        /// </summary>
        NONE = Value,
        PMReat = Ratio,
        CHANGE_PERCENTAGE = Ratio,
        ValueDifferences = Difference,
        CHANGE_VALUE = Difference,
        PMDifferenceRate = PercentDifference,
        PERCENT_OF_PERIOD = PercentDifference,
        Alter = Value,
        OffsetPercent = Ratio,
        Sub = Difference,
        PercentSub = PercentDifference
    }
}
