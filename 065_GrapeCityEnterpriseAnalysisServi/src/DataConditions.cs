using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// Has no JsonConverter attribute, so Newtonsoft.Json writes it as its number: Filter is 0 and
    /// Tree is 1.
    /// </summary>
    public enum ItemTypeEnum
    {
        Filter,
        Tree
    }

    /// <summary>
    /// StringEnumConverter writes the EnumMember value, so the JSON text is the lowercase "and" or
    /// "or".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LogicalTypeEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "and")]
        And,
        [System.Runtime.Serialization.EnumMember(Value = "or")]
        Or
    }

    public enum WeekType
    {
        /// <summary>
        /// ISO 8601 格式，相当于 ISO 周数，一年的第一周包含一月第一个星期四的那一周，与 s 格式相同。
        /// </summary>
        ISO_8601 = 1,
        /// <summary>
        /// 支持西方传统习惯，一年从一月了开始，自第一个完整的周日开始之前的几天被归为第 0 周，与 ss 格式相同。
        /// </summary>
        Western_traditional = 2,

        // Other spellings: the ISO week starts on Monday.
        StartByMonday = ISO_8601,
        FirstDayOfWeekIsMonday = ISO_8601,
        // The COT pivot builder (076) writes the database's ISO week for these two names, and its
        // Sunday-based week (week 1 holds 1 January) for the other two.
        DefaultWeekOfYear = ISO_8601,
        UnitedState = ISO_8601,
        EuropeStandard = Western_traditional,
        WeekOfYear = Western_traditional,
    }
}
