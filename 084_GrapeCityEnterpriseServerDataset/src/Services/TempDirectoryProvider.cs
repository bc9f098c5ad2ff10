/*
 * Picks the directory for temporary data files once, when the object is built, and keeps it for
 * the object's lifetime. A configured path is used, and created if it is missing; leftover .bin
 * files in it are deleted. With no configured path, the directory of the executing assembly is
 * used after a write probe whose failure is ignored.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The default implementation of <see cref="ITempDirectoryProvider"/>.
    /// </summary>
    internal class TempDirectoryProvider : ITempDirectoryProvider
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The temp data file directory
        /// </summary>
        public DirectoryInfo TempDataFileDirectory { get; }

        /// <summary>
        /// The constructor
        /// </summary>
        public TempDirectoryProvider(
            IPushDatasetManagerConf config,
            ILoggerFactory loggerFactory)
        {
            // _logger is still null while this runs, so the null-guarded log calls inside
            // ConfigTempDataFileDirectory do nothing; the next lines set the logger and log the
            // choice.
            TempDataFileDirectory = ConfigTempDataFileDirectory(config.TempDataFileDirectory);

            _logger = loggerFactory?.CreateLogger<TempDirectoryProvider>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<TempDirectoryProvider>.Instance;

            loggerFactory?.CreateLogger<TempDirectoryProvider>()?.LogDebug("Using temp data file directory {@dir}.", TempDataFileDirectory.FullName);
        }

        private DirectoryInfo ConfigTempDataFileDirectory(string directory)
        {
            DirectoryInfo directoryInfo = null;
            if (string.IsNullOrEmpty(directory))
            {
                // The probe creates and deletes a uniquely named file in the assembly directory;
                // any error is swallowed and the directory is used anyway.
                string codeBaseDirectory = GetCodeBaseDirectory();
                string tmpFileName = $"{Guid.NewGuid()}.tmp";

                try
                {
                    using (File.Create(Path.Combine(codeBaseDirectory, tmpFileName))) ;
                    File.Delete(Path.Combine(codeBaseDirectory, tmpFileName));
                }
                catch
                {
                }

                directoryInfo = new DirectoryInfo(codeBaseDirectory);
            }
            else
            {
                if (!Directory.Exists(directory))
                {
                    // A failure to create the directory is swallowed, and directoryInfo stays
                    // null.
                    try
                    {
                        directoryInfo = Directory.CreateDirectory(directory);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    directoryInfo = new DirectoryInfo(directory);
                }

                // clean legacy files

                try
                {
                    // Only *.bin files at the top level are removed; any error stops the purge and
                    // is logged as a warning, not thrown.
                    var legacyFiles = directoryInfo.GetFiles("*.bin");
                    foreach (var legacyFile in legacyFiles)
                    {
                        File.Delete(legacyFile.FullName);
                    }
                }
                catch (Exception exception)
                {
                    _logger?.LogWarning(exception, "Failed to purge temp data files.");
                }
            }

            _logger?.LogDebug("Used temp data file directory [" + directoryInfo.FullName + "].");

            return directoryInfo;
        }

        /// <summary>
        /// CodeBase is a file URI, so its path is unescaped (for example, %20 becomes a space)
        /// before the assembly's directory is taken from it.
        /// </summary>
        private static string GetCodeBaseDirectory()
        {
            // plugin assembly locaction
            var path = Assembly.GetExecutingAssembly().CodeBase;
            var uriBuilder = new UriBuilder(path);
            var localPath = Uri.UnescapeDataString(uriBuilder.Path);
            var pluginDirectoryPath = Path.GetDirectoryName(localPath);

            return pluginDirectoryPath;
        }
    }
}
