using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SpecialMethodEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "fst")]
        Fst,
    }

    /// <summary>
    /// Flag values, one bit each, so date parts can be combined with bitwise OR; Year | Month gives
    /// 1 | 4 = 5.
    /// </summary>
    public enum SubColumnTypeEnum
    {
        None = 0,
        Year = 1,
        Quarter = 1 << 1,
        Month = 1 << 2,
        Week = 1 << 3,
        Day = 1 << 4,
        Hour = 1 << 5,
        Minute = 1 << 6,
        Second = 1 << 7,
        Millisecond = 1 << 8,
        /// <summary>
        /// Union of every part from Year to Millisecond, 511, and excludes None; test a value
        /// against it with a bitwise AND.
        /// </summary>
        DatetimePart = Year | Quarter | Month | Week | Day | Hour | Minute | Second | Millisecond,
        // The date without its time of day.
        DATE = 1 << 9,
        // Further parts the COT SQL builders (076) extract.
        WeekDay = 1 << 10,
        WeekOfMonth = 1 << 11,
        DayOfYear = 1 << 12,
        HalfYear = 1 << 13,
        Time = 1 << 14,

        // Other spellings. Origin, Raw, Default, Value and expanded are the column itself; the
        // week shifted as a US week is the week.
        Origin = None,
        Raw = None,
        Default = None,
        Value = None,
        expanded = None,
        All = DatetimePart,
        YEAR = Year,
        year = Year,
        halfYear = HalfYear,
        QUARTER = Quarter,
        quarter = Quarter,
        MONTH = Month,
        month = Month,
        WEEK = Week,
        week = Week,
        USWEEK = Week,
        WeekOfYear = Week,
        DAY = Day,
        day = Day,
        DayOfWeek = WeekDay,
        HOUR = Hour,
        hour = Hour,
        MINUTE = Minute,
        minute = Minute,
        SECOND = Second,
        second = Second,
        time = Time,
    }

    /// <summary>
    /// Serialized by member name; ranks with a tie at 1 give Competition 1, 1, 3 and Dense 1, 1, 2.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TreatDuplicateAsEnum
    {
        /// <summary>
        /// 若有两项并列同为1，则下一项的值为 3；若当前值小于 n，并列项数之和加上低于当前值的项数之和等于 n；相同值赋予相同的序数，并按序递进一位排序
        /// </summary>
        Competition = 1,
        /// <summary>
        /// 若有两项并列同为1，则它们的值均为 2，下一项的值为 3；若当前值小于 n，并列项数之和加上低于当前值的项数之和等于 n；相同值赋予更大的值（将数值大的放最前面）
        /// </summary>
        ModifiedCompetition = 2,
        /// <summary>
        /// 密集排序，若有两项并列同为1，则下一项的值为 2；若当前值小于 n，低于当前值的项数之和等于 n；相同值赋予相同的序数
        /// </summary>
        Dense = 3,
        /// <summary>
        /// 非重复排序，若有两项并列同为1，则一项的值为 1，另一项的值依照原始输入的关系按顺序序号赋值
        /// </summary>
        Unique = 4,

        // Other spellings of the same kinds.
        Rank = ModifiedCompetition,
        HaveSameOrdinal = ModifiedCompetition,
        Range = Unique,
        HaveSameRanking = Competition,
        Dense_Rank = Competition,
        DenseRank = Dense,
        HaveConsecutiveRankings = Dense,
        Ordinal = Dense,
        Serialize = Unique,
        // The COT pivot builder (076) writes COUNT over a range frame for Count, which ranks ties
        // like ModifiedCompetition, and ROW_NUMBER for RowNumber.
        Count = ModifiedCompetition,
        RowNumber = Unique,
    }

}
