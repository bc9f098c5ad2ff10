namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    // The Visual Basic function library's option enums; values equal Microsoft.VisualBasic's, which does the work.

    public enum TriState
    {
        False = 0,
        True = -1,
        UseDefault = -2
    }

    public enum CompareMethod
    {
        Binary = 0,
        Text = 1
    }

    public enum FirstDayOfWeek
    {
        System = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }

    public enum FirstWeekOfYear
    {
        System = 0,
        Jan1 = 1,
        FirstFourDays = 2,
        FirstFullWeek = 3
    }

    public enum DateFormat
    {
        GeneralDate = 0,
        LongDate = 1,
        ShortDate = 2,
        LongTime = 3,
        ShortTime = 4
    }

    public enum DueDate
    {
        EndOfPeriod = 0,
        BegOfPeriod = 1
    }

    public enum DateInterval
    {
        Year = 0,
        Quarter = 1,
        Month = 2,
        DayOfYear = 3,
        Day = 4,
        WeekOfYear = 5,
        Weekday = 6,
        Hour = 7,
        Minute = 8,
        Second = 9
    }
}
