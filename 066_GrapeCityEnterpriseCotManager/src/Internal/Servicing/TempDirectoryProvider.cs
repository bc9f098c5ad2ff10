using System;
using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    internal interface ITempDirectoryProvider
    {
        DirectoryInfo TempDataFileDirectory { get; }
    }

    /// <summary>
    /// The configured directory, or COTTempData under the user's profile directory when none is
    /// set (see AddCotManager); it is created if missing.
    /// </summary>
    internal class TempDirectoryProvider : ITempDirectoryProvider
    {
        public TempDirectoryProvider(ICotManagerConf conf)
        {
            var path = string.IsNullOrEmpty(conf.TempDataFileDirectory)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "COTTempData")
                : conf.TempDataFileDirectory;
            try
            {
                TempDataFileDirectory = Directory.CreateDirectory(path);
            }
            catch (UnauthorizedAccessException)
            {
                throw Exceptions.AccessDeniedToTempDataFileDirectory().AddInfo("TempDataFileDirectory", path);
            }
        }

        public DirectoryInfo TempDataFileDirectory { get; }
    }
}
