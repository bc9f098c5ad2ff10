/*
 * Holds the manager's runtime settings and replaces out-of-range constructor inputs with defaults.
 */
namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
	internal class CotManagerConf : ICotManagerConf
	{
		public const int DEFAULT_WRITE_FILE_BUFFER_SIZE = 0x800000;
		public string TempDataFileDirectory { get; set; }
		public int MaxRetryTimesOnConcurrency { get; set; }
		public int WriteFileBufferSize { get; set; }

		public CotManagerConf(string tempDataFileDirectory, int maxRetryTimeOnConcurrency, int writeFileBufferSize)
		{
			TempDataFileDirectory = tempDataFileDirectory;
			// A retry count of zero or less falls back to 3.
			MaxRetryTimesOnConcurrency = maxRetryTimeOnConcurrency > 0 ? maxRetryTimeOnConcurrency : 3;
			// Sizes below 4096 fall back to the default, so 1000 becomes 0x800000 (8,388,608
			// bytes).
			WriteFileBufferSize = writeFileBufferSize >= 4096 ? writeFileBufferSize : DEFAULT_WRITE_FILE_BUFFER_SIZE;
		}
	}
}
