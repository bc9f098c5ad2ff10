using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// Whether DivideBy partitions or groups.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DivideTypeEnum
    {
        [EnumMember(Value = "partition")]
        Partition,
        [EnumMember(Value = "group")]
        Group,
        // No division (window calculations).
        None,

        // Other spellings of the same kinds.
        GROUP = Group,
        DIVIDE_NONE = Group,
        ALL = Group,
        DIVIDE_TABLE = Partition,
        Column = Partition
    }
}
