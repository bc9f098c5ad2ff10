namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Members take implicit values from their order, so inserting or moving one renumbers every
    /// later member. Each alias has its own value, so yyyy and Year compare unequal as enum values
    /// and must be mapped together by name. Note that y means DayOfYear, not year, m is month and n
    /// is minute, while mi and mm differ: minute and month.
    /// </summary>
    public enum EDatePart
    {
        /// <summary>
        /// year
        /// </summary>
        Year,
        /// <summary>
        /// year
        /// </summary>
        yyyy,
        /// <summary>
        /// year
        /// </summary>
        yy,
        /// <summary>
        /// quarter
        /// </summary>
        Quarter,
        /// <summary>
        /// quarter
        /// </summary>
        qq,
        /// <summary>
        /// quarter
        /// </summary>
        q,
        /// <summary>
        /// month
        /// </summary>
        Month,  
        /// <summary>
        /// month
        /// </summary>
        mm,
        /// <summary>
        /// month
        /// </summary>
        m,
        /// <summary>
        /// DayOfYear
        /// </summary>
        DayOfYear,
        /// <summary>
        /// DayOfYear
        /// </summary>
        dy,
        /// <summary>
        /// DayOfYear
        /// </summary>
        y,
        /// <summary>
        /// Day
        /// </summary>
        Day,
        /// <summary>
        /// Day
        /// </summary>
        dd,
        /// <summary>
        /// Day
        /// </summary>
        d,
        /// <summary>
        /// Week
        /// </summary>
        Week,   
        /// <summary>
        /// week
        /// </summary>
        wk,
        /// <summary>
        /// week
        /// </summary>
        ww,
        /// <summary>
        /// Weekday
        /// </summary>
        WeekDay,
        /// <summary>
        /// Weekday
        /// </summary>
        dw,
        /// <summary>
        /// Hour
        /// </summary>
        Hour,   
        /// <summary>
        /// Hour
        /// </summary>
        hh,
        /// <summary>
        /// Minute
        /// </summary>
        Minute, 
        /// <summary>
        /// Minute
        /// </summary>
        mi,
        /// <summary>
        /// Minute
        /// </summary>
        n,  
        /// <summary>
        /// Second
        /// </summary>
        Second, 
        /// <summary>
        /// Second
        /// </summary>
        ss,
        /// <summary>
        /// Second
        /// </summary>
        s,  
        /// <summary>
        /// MilliSecond
        /// </summary>
        MilliSecond,    
        /// <summary>
        /// MilliSecond
        /// </summary>
        ms
    }
}
