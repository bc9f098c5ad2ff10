namespace Grapecity.Enterprise.Scheduler.Facade
{
    /// <summary>
    /// Quartz的JobDetails的相关参数
    /// </summary>
    public class JobMeta
    {
        /// <summary>
        /// Quartz的<disallowConcurrentExecute/>标志
        /// </summary>
        public bool DisallowConcurrentExecution { get; set; }
    }
}
