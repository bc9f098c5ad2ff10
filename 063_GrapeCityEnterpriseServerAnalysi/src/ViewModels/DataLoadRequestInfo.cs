namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// The "ModelLoaded" notification: whether loading a model's data into the cache succeeded,
    /// for which document and lock.
    /// </summary>
    public class DataLoadRequestInfo
    {
        public bool success { get; set; }

        public string DocId { get; set; }

        public string LockNo { get; set; }
    }
}
