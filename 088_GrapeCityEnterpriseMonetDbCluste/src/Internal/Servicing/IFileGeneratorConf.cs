/*
 * Configuration for temporary data files: their directory, a retry limit for concurrency
 * conflicts, and the write buffer size.
 */
using System.IO;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal interface ITempDirectoryProvider
    {
        DirectoryInfo TempDataFileDirectory { get; }
    }

    internal interface IFileGeneratorConf
    {
        public string TempDataFileDirectory { get; }

        public int MaxRetryTimesOnConcurrency { get; }

        public int WriteFileBufferSize { get; }
    }
}
