/*
 * Reads license data written by a file-based storage: license files and a machine identity file
 * under a per-platform base folder. Each *.lic file becomes a pack with its file name as key, its
 * text as content and its creation time as installation date. ClearFileLicense removes the whole
 * license folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal class OldLicenseAccesser
    {
        private const string licenseStorageExtension = "lic";
        private const string credentialFileName = "27793231d44ed465192dad85131210b1";

        private static string _licBaseFolder;
        /// <summary>
        /// Resolved on first read and cached: the ProgramData folder on Windows and /etc on Linux
        /// or macOS, each with a fixed subfolder name, and the current directory on any other
        /// platform.
        /// </summary>
        internal static string LicBaseFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_licBaseFolder))
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        _licBaseFolder = Path.Combine(Environment.ExpandEnvironmentVariables("%ProgramData%"), "Cyravex Enterprise");
                    }
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    {
                        _licBaseFolder = Path.Combine("/etc", "Cyravex Enterprise");
                    }
                    else
                    {
                        _licBaseFolder = Directory.GetCurrentDirectory();
                    }
                }
                return _licBaseFolder;
            }
        }

        private static string _licenseDirectory;
        private static string LicenseDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_licenseDirectory))
                {
                    _licenseDirectory = Path.Combine(LicBaseFolder, ".lic");
                }
                return _licenseDirectory;
            }
        }

        public List<LicenseInfoPackExented> LoadSavedLicenseItems()
        {
            return GetAllLicenseFiles().Select(s => ToLicenseInfoPack(s)).ToList();
        }

        /// <summary>
        /// Returns an empty sequence instead of throwing when the license folder does not exist.
        /// </summary>
        private IEnumerable<string> GetAllLicenseFiles()
        {
            if (Directory.Exists(LicenseDirectory))
            {
                return Directory.GetFiles(LicenseDirectory, $"*.{licenseStorageExtension}");
            }
            else
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// The installation date comes from the file's UTC creation time, not from its contents.
        /// </summary>
        private LicenseInfoPackExented ToLicenseInfoPack(string fileFullPath)
        {
            var fileInfo = new FileInfo(fileFullPath);
            return new LicenseInfoPackExented
            {
                Content = File.ReadAllText(fileFullPath),
                Key = Path.GetFileNameWithoutExtension(fileFullPath),
                InstallationDate = fileInfo.CreationTimeUtc
            };
        }

        /// <summary>
        /// Returns the raw text of the .eny/eny file under the base folder, or null if that file is
        /// absent. No decoding is done here.
        /// </summary>
        public string GetMachineIdentityFromFile()
        {
            var filePath = Path.Combine(LicBaseFolder, ".eny", "eny");
            if (File.Exists(filePath))
            {
                string encodedMachineIdentity = File.ReadAllText(filePath);
                return encodedMachineIdentity;
            }
            return null;
        }

        /// <summary>
        /// Deletes the license folder recursively, including any non-license files inside it.
        /// </summary>
        public void ClearFileLicense()
        {
            if (Directory.Exists(LicenseDirectory))
            {
                Directory.Delete(LicenseDirectory, true);
            }
        }
    }

    /// <summary>
    /// License pack that also carries the key taken from the file name.
    /// </summary>
    internal class LicenseInfoPackExented : LicenseInfoPack
    {
        public string Key { get; set; }
    }
}
