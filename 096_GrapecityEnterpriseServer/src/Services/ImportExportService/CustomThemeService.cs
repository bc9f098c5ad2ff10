/*
 * Packs a stored custom theme into a zip archive and restores it from one. Export writes
 * manifest.txt (name, plugin version, theme variables and edition), an optional snapshot.svg and
 * one entry per stored CSS file. Import reads the manifest and rejects archives whose edition
 * differs from the configured product edition. It then adds a Theme record and one ThemeFile per
 * .css entry, each linked to the new theme's id. InitImportResource fills the cached theme list
 * that CheckExist matches by display name, and PostAction clears the custom theme cache once the
 * import is done.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class CustomThemeService : ResourceService
    {
        public override string Type => "sys-ctheme";

        #region ImportResource

        /// <summary>
        /// 获取自定义主题列表
        /// </summary>
        /// <param name="session"></param>
        /// <param name="serviceProvider"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override Task InitImportResource(IStorageSession session, IServiceProvider serviceProvider, CancellationToken token)
        {
            // Queries the session only while the cached list is empty; later calls reuse what the
            // first query returned.
            if (themes == null || !themes.Any())
            {
                themes = GetThemes(session);
            }
            return Task.CompletedTask;
        }

        public override bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            // Matches on display name, not id, so a setting counts as existing when any stored
            // theme shares its name. The list is filled by InitImportResource.
            return themes.Any(t => t.DisplayName == setting.Name);
        }

        public override Task<SettingExportResult> ExportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Setting setting, CancellationToken token)
        {
            // Looks the theme up by the setting id; if none is found, the export fails and nothing
            // is written to the stream.
            var envTheme = session.Query<Storage.Theme>().Where(p => p.Id == setting.Id).FirstOrDefault();
            if (envTheme == null)
            {
                return Task.FromResult(CreateExportResult(false));
            }
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            // Writes the edition in lowercase: "ZH" gives "cn" and any other value gives "en".
            // Import upper-cases both sides before comparing.
            string edition = configuration["ProductEdition"] == "ZH" ? "cn" : "en";
            // Disposing a Create-mode archive writes its central directory to writeStream, so all
            // three writers must run inside this block.
            using (ZipArchive zipArchive = new ZipArchive(writeStream, ZipArchiveMode.Create))
            {
                ExportManifest(envTheme, zipArchive, edition);
                ExportSnapshot(envTheme, zipArchive);
                ExportThemeFiles(envTheme, zipArchive, session);
            }
            return Task.FromResult(CreateExportResult(true));
        }

        public override IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string?[]? filters)
        {
            // A null or empty filter returns every theme; otherwise only themes whose id is in
            // filters are returned. Each setting carries PluginVersion, which ValidateCore
            // requires.
            return GetThemes(session).Where(p => filters == null || filters.Length == 0 || filters.Contains(p.Id)).Select(p =>
            {
                var setting = CreateSetting(p.Id, p.DisplayName);
                setting.Items.Add(nameof(ThemeViewModel.PluginVersion), p.PluginVersion);
                return setting;
            });
        }

        /// <summary>
        /// Shape read back from manifest.txt; its property names match the anonymous object that
        /// ExportManifest serializes.
        /// </summary>
        class Manifest
        {
            public string? Name { get; set; }
            public string? Version { get; set; }
            public Storage.ThemeVariables? ThemeVariables { get; set; }
            public string? Edition { get; set; }
        }

        /// <summary>
        /// Codes passed to CreateImportResult when an archive is rejected.
        /// </summary>
        private class ErrorCodes
        {
            public const int ManifestNotExist = 1;
            public const int SnapshotNotExist = 2;
            public const int ThemeVariablesNotExist = 3;
            public const int ContentIsEmpty = 4;
            public const int EditionNotMatch = 5;
        }

        public override async Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            using (var zipArchive = new ZipArchive(readStream, ZipArchiveMode.Read))
            {
                // Matches entries by file name only, so a manifest.txt inside any folder of the
                // archive is accepted; the first match wins.
                var manifestEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals("manifest.txt"));
                if (manifestEntry == null)
                {
                    return CreateImportResult(false, ErrorCodes.ManifestNotExist);
                }
                Manifest? manifest = null;
                using (var manifestStream = manifestEntry.Open())
                {
                    manifest = manifestStream.Deserialize<Manifest>();
                }
                if (manifest == null)
                {
                    return CreateImportResult(false, ErrorCodes.ManifestNotExist);
                }
                if (manifest.ThemeVariables == null)
                {
                    return CreateImportResult(false, ErrorCodes.ThemeVariablesNotExist);
                }
                var configuration = serviceProvider.GetRequiredService<IConfiguration>();
                // Upper-cases both editions before comparing. Example: config "zh" and manifest
                // "cn" both become "CN" and pass, while manifest "en" fails with EditionNotMatch.
                string edition = configuration["ProductEdition"].ToUpper() == "ZH" ? "CN" : "EN";
                if (string.IsNullOrEmpty(manifest.Edition) || manifest.Edition.ToUpper() != edition)
                {
                    return CreateImportResult(false, ErrorCodes.EditionNotMatch);
                }

                // The snapshot is optional; without the entry, Snapshot stays null.
                var snapshotEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals("snapshot.svg"));
                byte[]? snapshot = null;
                if (snapshotEntry != null)
                {
                    using (var ms = new MemoryStream())
                    using (var snapshotStream = snapshotEntry.Open())
                    {
                        await snapshotStream.CopyToAsync(ms);
                        ms.Position = 0;
                        snapshot = ms.ToArray();
                    }
                }
                // DisplayName comes from the setting rather than the manifest, while Name and
                // PluginVersion come from the manifest.
                var theme = new Storage.Theme()
                {
                    DisplayName = setting.Name,
                    Name = manifest.Name,
                    PluginVersion = manifest.Version,
                    Snapshot = snapshot,
                };
                theme.SetVariables(manifest.ThemeVariables);
                // The theme is added first so that its assigned id can be stored on each ThemeFile
                // below.
                var addedTheme = session.Add<Storage.Theme>(theme);

                // Every entry whose name ends in ".css" becomes a ThemeFile keyed by its entry
                // name; Name excludes any folder path in the archive.
                var themeFiles = zipArchive.Entries.Where(p => p.Name.EndsWith(".css"));
                foreach (var themeFile in themeFiles)
                {
                    // Length is the uncompressed size, so a zero-byte entry stops the import with
                    // ContentIsEmpty and passes the entry name as an argument. The byte check
                    // after reading returns the same error.
                    if (themeFile.Length == 0)
                    {
                        return CreateImportResult(false, ErrorCodes.ContentIsEmpty, $"{themeFile.Name} is empty", [themeFile.Name]);
                    }
                    byte[]? fileBytes = null;
                    using (var stream = themeFile.Open())
                    using (var ms = new MemoryStream())
                    {
                        await stream.CopyToAsync(ms);
                        ms.Position = 0;
                        fileBytes = ms.ToArray();
                    }
                    if ((fileBytes?.Length ?? 0) == 0)
                    {
                        return CreateImportResult(false, ErrorCodes.ContentIsEmpty, $"{themeFile.Name} is empty", [themeFile.Name]);
                    }
                    session.Add<Storage.ThemeFile>(new Storage.ThemeFile() { ThemeId = addedTheme.Id, CssName = themeFile.Name, Data = fileBytes });
                }

            }
            return CreateImportResult(true);
        }

        public override Task PostAction(IStorageSession session, IServiceProvider serviceProvider, Setting setting, CancellationToken token)
        {
            // Clears the custom theme cache so it no longer holds entries from before the import.
            var themeCache = serviceProvider.GetRequiredService<ICustomThemeCache>();
            themeCache.Clear();
            return Task.CompletedTask;
        }

        public override bool NeedGetAssociateResource(IStorageSession session, IServiceProvider serviceProvider, IEnumerable<Setting> associateSettings, out string?[]? associateFilters)
        {
            associateFilters = null;
            // Only the first associated setting is inspected.
            var fisrtSetting = associateSettings.FirstOrDefault();
            if (fisrtSetting == null)
            {
                return false;
            }

            if (fisrtSetting.Items.TryGetValue("theme", out var theme))
            {
                string themeName = theme.ToString();

                // A theme value has the form "custom:<display name>", and 7 is the prefix length.
                // Example: "custom:Ocean" becomes "Ocean", and the id of the theme with that
                // display name becomes the single filter.
                if (themeName.StartsWith("custom:"))
                {
                    themeName = themeName.Substring(7);

                    var envTheme = session.Query<Storage.Theme>().Where(p => p.Value.DisplayName == themeName).FirstOrDefault();

                    if (envTheme != null)
                    {
                        associateFilters = new[] { envTheme.Id };
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Only the PluginVersion item that GetResources adds is checked.
        /// </summary>
        protected override bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            // all the fields are required, otherwise the setting item is invalid.
            if (!setting.Items.ContainsKey(nameof(ThemeViewModel.PluginVersion)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cache filled by InitImportResource and read by CheckExist.
        /// </summary>
        private List<ThemeViewModel> themes = new List<ThemeViewModel>();

        private List<ThemeViewModel> GetThemes(IStorageSession session)
        {
            return session.Query<Storage.Theme>().Select(env => new ThemeViewModel
            {
                Id = env.Id,
                DisplayName = env.Value.DisplayName,
                PluginVersion = env.Value.PluginVersion,
            }).ToList();
        }

        private class ThemeViewModel
        {
            public string? Id { get; set; }

            public string? DisplayName { get; set; }

            public string? PluginVersion { get; set; }
        }

        #endregion

        #region ExportResource

        /// <summary>
        /// Name is always "custom"; on import it becomes Theme.Name.
        /// </summary>
        private void ExportManifest(Envelope<Storage.Theme> envTheme, ZipArchive zipArchive, string edition)
        {
            var themeVariables = envTheme.Value.GetVariables();
            using (var manifestStream = zipArchive.CreateEntry("manifest.txt").Open())
            {
                var manifest = new
                {
                    Name = "custom",
                    Version = envTheme.Value.PluginVersion,
                    ThemeVariables = themeVariables,
                    Edition = edition,
                };
                manifest.Serialize(manifestStream);
            }
        }

        private void ExportSnapshot(Envelope<Storage.Theme> envTheme, ZipArchive zipArchive)
        {
            // snapshot是一个非必须但是有意义文件
            if (envTheme.Value.Snapshot == null || envTheme.Value.Snapshot.Length == 0)
            {
                return;
            }

            using (var snapshotStream = zipArchive.CreateEntry("snapshot.svg").Open())
            {
                var data = envTheme.Value.Snapshot!;
                snapshotStream.Write(data, 0, data.Length);
                snapshotStream.Flush();
            }
        }

        /// <summary>
        /// Writes one entry per file of the theme, named by CssName, which import reads back
        /// through its .css suffix.
        /// </summary>
        private void ExportThemeFiles(Envelope<Storage.Theme> envTheme, ZipArchive zipArchive, IStorageSession session)
        {
            var themeFiles = session.Query<Storage.ThemeFile>().Where(p => p.Value.ThemeId == envTheme.Id).ToList();
            foreach (var themeFile in themeFiles)
            {
                using (var themeFileStream = zipArchive.CreateEntry(themeFile.Value.CssName).Open())
                {
                    var data = themeFile.Value.Data!;
                    themeFileStream.Write(data, 0, data.Length);
                    themeFileStream.Flush();
                }
            }
        }

        #endregion
    }
}
