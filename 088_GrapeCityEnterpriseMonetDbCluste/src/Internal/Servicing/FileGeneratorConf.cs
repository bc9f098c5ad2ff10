/*
 * Holds the temp directory, the retry count on concurrency and the file write buffer size, and
 * replaces unusable numbers with fallbacks.
 */
namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal class FileGeneratorConf : IFileGeneratorConf
    {
        public const int DEFAULT_WRITE_FILE_BUFFER_SIZE = 1024 * 1024 * 8;

        public string TempDataFileDirectory { get; set; }
        public int MaxRetryTimesOnConcurrency { get; set; }
        public int WriteFileBufferSize { get; set; }

        public FileGeneratorConf(string tempDataFileDirectory, int maxRetryTimeOnConcurrency, int writeFileBufferSize)
        {
            this.TempDataFileDirectory = tempDataFileDirectory;
            // A retry count of zero or less becomes 3.
            this.MaxRetryTimesOnConcurrency = maxRetryTimeOnConcurrency > 0 ? maxRetryTimeOnConcurrency : 3;
            // Buffers under 4096 bytes fall back to 8 MiB (1024 * 1024 * 8 = 8,388,608 bytes),
            // while 4096 itself is kept.
            this.WriteFileBufferSize = writeFileBufferSize >= 4096 ? writeFileBufferSize : DEFAULT_WRITE_FILE_BUFFER_SIZE;
        }
    }
}
