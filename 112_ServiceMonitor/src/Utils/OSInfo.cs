/*
 * Reports the running operating system. Platform checks Windows, then Linux, then macOS through
 * RuntimeInformation and falls back to "Unknown Platform". Details returns the runtime OS
 * description; on Linux, when /etc/os-release exists, it appends that file's full text on a new
 * line.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace ServiceMonitor.Utils
{
    public class OSInfo
    {
        private static readonly string _linuxReleaseFile = "/etc/os-release";

        /// <summary>
        /// These expression-bodied properties re-run the platform check on each access instead of
        /// caching it.
        /// </summary>
        private static bool _isWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        private static bool _isLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        private static bool _isMacOS => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        public static string Platform()
        {
            if (_isWindows)
                return "Windows";
            if (_isLinux)
                return "Linux";
            if (_isMacOS)
                return "MacOS";

            return "Unknown Platform";
        }

        public static string Details()
        {
            var description = RuntimeInformation.OSDescription;

            if (_isLinux && File.Exists(_linuxReleaseFile))
            {
                return $"{description}{System.Environment.NewLine}{File.ReadAllText(_linuxReleaseFile)}";
            }

            return description;
        }
    }
}
