/*
 * Holds the push-dataset settings, replacing constructor inputs that are out of range with
 * defaults.
 */
namespace Grapecity.Enterprise.Server.Dataset.Services
{
    class PushDatasetManagerConf : IPushDatasetManagerConf
    {
        public const int DEFAULT_WRITE_FILE_BUFFER_SIZE = 8388608;

        public string TempDataFileDirectory { get; set; }

        public int MaxRetryTimesOnConcurrency { get; set; }

        public int WriteFileBufferSize { get; set; }

        public PushDatasetManagerConf(string tempDataFileDirectory, int maxRetryTimeOnConcurrency, int writeFileBufferSize)
        {
            TempDataFileDirectory = tempDataFileDirectory;
            // A retry count of zero or less becomes 3.
            MaxRetryTimesOnConcurrency = maxRetryTimeOnConcurrency > 0 ? maxRetryTimeOnConcurrency : 3;
            // A buffer size below 4096 falls back to the default. For example, 1000 becomes
            // 8388608, while 4096 is kept as is.
            WriteFileBufferSize = writeFileBufferSize >= 4096 ? writeFileBufferSize : DEFAULT_WRITE_FILE_BUFFER_SIZE;
        }
    }
}
