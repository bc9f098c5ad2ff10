using System.IO;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    /// <summary>
    /// The configured directory for the column files, or a "TempDataFiles" directory under the
    /// system temp path when none is set; it is created if missing.
    /// </summary>
    internal class TempDirectoryProvider : ITempDirectoryProvider
    {
        public TempDirectoryProvider(IFileGeneratorConf conf)
        {
            var path = string.IsNullOrEmpty(conf.TempDataFileDirectory)
                ? Path.Combine(Path.GetTempPath(), "TempDataFiles")
                : conf.TempDataFileDirectory;
            TempDataFileDirectory = Directory.CreateDirectory(path);
        }

        public DirectoryInfo TempDataFileDirectory { get; }
    }
}
