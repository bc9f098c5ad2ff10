namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    /// <summary>
    /// Word handling used to name generated entities, attributes and roles.
    /// </summary>
    public interface ILinguisticsProvider
    {
        string[] Split(string phrase);

        string Singularize(string word);

        string Pluralize(string word);
    }

    /// <summary>
    /// A part of a date or time.
    /// </summary>
    public enum DatePart
    {
        Year,
        Quarter,
        Month,
        DayOfYear,
        Day,
        Week,
        WeekDay,
        Hour,
        Minute,
        Second,
        Millisecond
    }

    /// <summary>
    /// The kinds of variation made for a date attribute.
    /// </summary>
    public enum DateTimeVariationType
    {
        Day,
        Month,
        MonthName,
        QuarterNumber,
        Year,
        DayName,
        FullMonthName,
        Number,
        YearName
    }
}
