/*
 * Lists the aggregate applied to a pivot value. StringEnumConverter reads and writes the lowercase
 * EnumMember names, such as "sum", "dst" or "none".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AggregationMethodEnum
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
        [EnumMember(Value = "fst")]
        Fst,
        // A raw (not aggregated) value.
        [EnumMember(Value = "none")]
        none,

        // Other spellings of the same kinds.
        Count = Cnt,
        /// <summary>
        /// Each alias reuses the integer of its main member. A comparison against Fst therefore
        /// also matches FIRST, First and FirstValue.
        /// </summary>
        Average = Avg,
        DistinctCount = Dst,
        FirstValue = Fst,
        FIRST = Fst,
        COUNT = Cnt,
        DST = Dst,
        Distinct = Dst,
        FST = Fst,
        First = Fst
    }
}
