namespace Grapecity.Enterprise.Server.Scheduler.Delivery
{
    /// <summary>
    /// Indicates the unit of time after which the catalog/file item is deleted.
    /// </summary>
    public enum DeleteAfterUnit
    {
        /// <summary>
        /// Delete after some hours.
        /// </summary>
        Hour,

        /// <summary>
        /// Delete after some days.
        /// </summary>
        Day,

        /// <summary>
        /// Delete after some weeks.
        /// </summary>
        Week,

        /// <summary>
        /// Delete after some months.
        /// </summary>
        Month,

        /// <summary>
        /// Delete after some years.
        /// </summary>
        Year
    }
}
