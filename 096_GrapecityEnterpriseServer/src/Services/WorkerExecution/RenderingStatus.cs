namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    /// <summary>
    /// Outcome of one render run; IsRetrySuggested tells the caller whether another worker instance
    /// may succeed where this one failed.
    /// </summary>
    public class RenderingStatus
    {
        public StatusType Status { get; set; }

        public int PageCount { get; set; }

        public string Error { get; set; }

        public string StackTrace { get; set; }

        /// <summary>
        /// Shows that your task should try using other worker instances.
        /// </summary>
        public bool IsRetrySuggested { get; set; }

        public enum StatusType
        {
            Completed,
            Cancelled,
            Failed
        }
    }
}
