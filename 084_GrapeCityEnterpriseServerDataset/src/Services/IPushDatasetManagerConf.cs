/*
 * Configuration for push dataset management: a temp data file directory, a retry cap on
 * concurrency conflicts, and a file write buffer size.
 */
namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IPushDatasetManagerConf
    {
        string TempDataFileDirectory { get; }
        int MaxRetryTimesOnConcurrency { get; }
        int WriteFileBufferSize { get; }
    }
}
