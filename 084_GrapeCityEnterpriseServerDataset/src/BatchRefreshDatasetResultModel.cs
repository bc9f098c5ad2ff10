namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// One dataset's outcome in the batchRefreshCot answer: an error code and message when it was
    /// not started, else the id of the refresh task.
    /// </summary>
    public class BatchRefreshDatasetResultModel
    {
        public BatchRefreshDatasetResultModel(string datasetId, bool success, int? errorCode, string message, string taskId = null)
        {
            this.datasetId = datasetId;
            this.success = success;
            this.errorCode = errorCode;
            this.message = message;
            this.taskId = taskId;
        }

        public string datasetId { get; set; }

        public bool success { get; set; }

        public int? errorCode { get; set; }

        public string message { get; set; }

        public string taskId { get; set; }
    }
}
