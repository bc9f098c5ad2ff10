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
        Column = Group,
        // The names the COT pivot SQL builder (076) uses. Partition values are computed as windows
        // over the context table, where their base aggregates are added (stage "First"); group
        // values get their own grouped tables.
        AllRows = Partition,
        First = Partition,
        Calculation = Partition,
        Dimension = Partition,
        Specific = Partition,
        OverSeries = Partition,
        BelongModel = Group,
        Grand = Group,
        OverXAxis = Group
    }
}
