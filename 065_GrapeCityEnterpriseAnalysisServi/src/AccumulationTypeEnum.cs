using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// Serialized as short lowercase names; renaming an EnumMember changes the protocol.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AccumulationTypeEnum
    {
        /// <summary>
        /// The first member is the default value for a new instance.
        /// </summary>
        [EnumMember(Value = "sum")]
        Sum,
        [System.Runtime.Serialization.EnumMember(Value = "cnt")]
        Cnt,
        [System.Runtime.Serialization.EnumMember(Value = "max")]
        Max,

        [System.Runtime.Serialization.EnumMember(Value = "min")]
        Min,

        [System.Runtime.Serialization.EnumMember(Value = "avg")]
        Avg,
        // A user-defined accumulation, and the average of averages.
        Custom,
        AVGION_AVG,

        // Other spellings of the same kinds.
        Count = Cnt,
        Average = Avg,
        // The COT pivot builder (076) tests an average accumulation of an average value under
        // these names too.
        Cum = Avg,
        None = Avg
    }

}
