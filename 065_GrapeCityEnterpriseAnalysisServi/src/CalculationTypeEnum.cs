using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// The JSON names must match the "type" strings handled by CalcValueConverter and
    /// CalcFilterConverter.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalculationTypeEnum
    {
        [EnumMember(Value = "accumulation")]
        Accumulation,
        [EnumMember(Value = "aggregation")]
        Aggregation,
        [EnumMember(Value = "percentage")]
        Percentage,
        [EnumMember(Value = "rank")]
        Rank,
        [EnumMember(Value = "dateTimeOffset")]
        DateTimeOffset,
        [EnumMember(Value = "identity")]
        Identity,
        // Kinds of the newer JSON engine and JSON-to-DAX builder.
        Window,
        PercentageRank,
        CustomAttribute,

        // Other spellings of the same kinds.
        Percent = Percentage,
        DateOffset = DateTimeOffset
    }
}
