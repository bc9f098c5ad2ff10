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
        DateOffset = DateTimeOffset,
        ACC_VAL = Accumulation,
        AGG_VAL = Aggregation,
        PERCENT_VAL = Percentage,
        RANK_VAL = Rank,
        RankValue = Rank,
        IDENTITY_VAL = Identity,
        // The date offset (relative value) is the kind the COT pivot builder keeps out of its
        // group and filter-join stages.
        RelativeValue = DateTimeOffset,
        Summary = DateTimeOffset
    }
}
