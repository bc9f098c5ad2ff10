namespace Grapecity.Enterprise.Server.Scheduler.Schedule
{
    /// <summary>
    /// Mode of updating the cache file with the latest data
    /// </summary>
    public enum DataUpdateMode
    {
        /// <summary>
        /// Full data override
        /// </summary>
        Override,
        /// <summary>
        /// Increamental data update
        /// </summary>
        IncrementalUpdate
    }
}
