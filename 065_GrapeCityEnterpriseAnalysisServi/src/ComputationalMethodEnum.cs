/*
 * Aggregates usable under a calculated value. StringEnumConverter maps the EnumMember names "sum"
 * through "dst"; Custom has no such name and is written by its member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComputationalMethodEnum
    {
        [EnumMember(Value = "sum")]
        Sum,
             [EnumMember(Value = "cnt")]
        Cnt,
             [EnumMember(Value = "max")]
        Max,
             [EnumMember(Value = "min")]
        Min,
             [EnumMember(Value = "avg")]
        Avg,
             [EnumMember(Value = "dst")]
        Dst,
        // A value computed by a user-defined expression rather than one aggregate.
        Custom,

        // Other spellings of the same kinds.
        Count = Cnt,
        /// <summary>
        /// Aliases share the integer of their main member. Average, AVG and Avg are one value and
        /// compare equal, and CountDistinct, DISTINCT and Distinct all equal Dst.
        /// </summary>
        Average = Avg,
        AVG = Avg,
        DistinctCount = Dst,
        CountDistinct = Dst,
        SUM = Sum,
        COUNT = Cnt,
        MAX = Max,
        MIN = Min,
        DISTINCT = Dst,
        Distinct = Dst
    }
}
