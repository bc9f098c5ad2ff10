namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    /// <summary>
    /// Settings of the COT manager given to AddCotManager.
    /// </summary>
    public interface ICotManagerConf
    {
        string TempDataFileDirectory { get; }

        int MaxRetryTimesOnConcurrency { get; }

        int WriteFileBufferSize { get; }
    }
}
