/*
 * Exports and imports custom language packages as zip archives. Listing queries every
 * CustomLanguagePackage record and turns each into a Setting that carries its language code and
 * version. Export writes a zip holding the serialized package as "manifest.txt", the package
 * attachment as "attchment.clg" and one ".clpfile" entry per linked LanguagePackageFile, named by
 * its TargetKey. Import reads those same entry names back, uploads the attachment, adds the
 * package record and then a LanguagePackageFile for each ".clpfile" entry. InitImportResource
 * caches the existing packages so that CheckExist can detect clashes.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Server.Storage;
    using GrapeCity.Enterprise.Storage.Facade;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;

    internal class CustomLanguagePackService : ResourceService
    {
        /// <summary>
        /// Snapshot of the packages already in storage; it starts empty, is filled by
        /// InitImportResource and is read by CheckExist.
        /// </summary>
        private List<LanguagePackViewModel> languagePacks = new List<LanguagePackViewModel>();

        /// <summary>
        /// Codes returned in failed import results.
        /// </summary>
        class ErrorCodes
        {
            public const int ManifestNotExist = 1;
            public const int LanguageCodeNotExist = 2;
            public const int ContentIsEmpty = 3;
        }

        /// <summary>
        /// Type identifier for this resource kind.
        /// </summary>
        public override string Type => "sys-clp";

        public override Task InitImportResource(IStorageSession session, IServiceProvider serviceProvider, CancellationToken token)
        {
            // Loads at most once per instance while packages exist; if storage had none, each call
            // queries again.
            if (!this.languagePacks.Any())
            {
                this.languagePacks = this.GetCustomLanguagePacks(session);
            }
           
            return Task.CompletedTask;
        }

        /// <summary>
        /// Filters match package ids, and null or empty filters export every package; storage is
        /// queried at call time and only the projection is lazy.
        /// </summary>
        public override IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string[] filters)
        {            

            return this.GetCustomLanguagePacks(session)
                .Where(p => filters == null || filters.Length == 0 || filters.Contains(p.Id))
                .Select(p =>
                {
                    // The storage id becomes the setting id and the display name becomes the
                    // setting name.
                    var setting = this.CreateSetting(p.Id, p.DisplayName, true);
                    setting.Items.Add("LanguageCode", p.LanguageCode);
                    setting.Items.Add("ProductionVersion", p.ProductionVersion);

                    return setting;
                });
        }


        /// <summary>
        /// Flat projection of a stored package, used for listing and for clash checks.
        /// </summary>
        private class LanguagePackViewModel
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }
            public string LanguageCode { get; set; }
            public string ProductionVersion { get; set; }
        }

        private List<LanguagePackViewModel> GetCustomLanguagePacks(IStorageSession session)
        {
            // ProductionVersion is taken from the stored package's CyravexVersion.
            return session.Query<CustomLanguagePackage>()
                    .Select(env => new LanguagePackViewModel()
                    {
                        Id = env.Id,
                        DisplayName = env.Value.DisplayName,
                        ProductionVersion = env.Value.CyravexVersion,
                        LanguageCode = env.Value.LanguageCode
                    })
                    .ToList();
        }

        /// <summary>
        /// Fails when no package has the setting's id. Disposing the archive writes the zip's
        /// central directory, so writeStream holds a complete zip only after the using block.
        /// Because leaveOpen is not set, disposing the archive also disposes writeStream.
        /// </summary>
        public override Task<SettingExportResult> ExportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Setting setting, CancellationToken token)
        {
            var envCustomLanguagePack = session.Query<CustomLanguagePackage>().Where(p => p.Id == setting.Id).FirstOrDefault();
            if (envCustomLanguagePack == null)
            {
                return Task.FromResult(this.CreateExportResult(false));
            }

            using (ZipArchive archive = new ZipArchive(writeStream, ZipArchiveMode.Create))
            {
                this.ExportManifest(envCustomLanguagePack, archive);
                this.ExtractLanguagePackageAttachment(envCustomLanguagePack, archive, session);
                this.ExportCustomLanguagePackFiles(envCustomLanguagePack, archive, session);
            }

            return Task.FromResult(this.CreateExportResult(true));
        }

        /// <summary>
        /// The package value is serialized into "manifest.txt", the same entry that import
        /// deserializes.
        /// </summary>
        private void ExportManifest(Envelope<CustomLanguagePackage> envCustomLanguagePack, ZipArchive zipArchive)
        {
            using (var manifestStream = zipArchive.CreateEntry("manifest.txt").Open())
            {
                var packageInfo = envCustomLanguagePack.Value;

                packageInfo.Serialize(manifestStream);
            }
        }

        /// <summary>
        /// Copies the package's stored attachment bytes into "attchment.clg"; import rejects a zip
        /// whose entry is missing or empty.
        /// </summary>
        private void ExtractLanguagePackageAttachment(Envelope<CustomLanguagePackage> envCustomLanguagePack, ZipArchive zipArchive, IStorageSession session)
        {
            using (var attchmentStream = zipArchive.CreateEntry("attchment.clg").Open())
            {
                using (var packageStream = session.GetAttachmentContent<CustomLanguagePackage>(envCustomLanguagePack.Id))
                {
                    packageStream.CopyTo(attchmentStream);
                    packageStream.Flush();
                }
            }
        }

        private void ExportCustomLanguagePackFiles(Envelope<CustomLanguagePackage> envCustomLanguagePack, ZipArchive zipArchive, IStorageSession session)
        {
            // Each file of this package becomes an entry named TargetKey plus ".clpfile"; for
            // example, TargetKey "Designer" yields "Designer.clpfile".
            var envLanguageFiles = session.Query<LanguagePackageFile>().Where(p => p.Value.LanguagePackageId == envCustomLanguagePack.Id);
            foreach (var envLanguageFile in envLanguageFiles)
            {
                using (var entryStream = zipArchive.CreateEntry(envLanguageFile.Value.TargetKey + ".clpfile").Open())
                {
                    var data = envLanguageFile.Value.Data;
                    entryStream.Write(data, 0, data.Length);
                    entryStream.Flush();
                }
            }
        }

        /// <summary>
        /// Passes only when the setting contains a LanguageCode item.
        /// </summary>
        protected override bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            var exist1 = setting.Items.TryGetValue("LanguageCode", out _);
            var exist2 = setting.Items.TryGetValue("LanguageCode", out _);

            return exist1 && exist2;
        }

        /// <summary>
        /// A match on either language code or display name with any cached package counts as
        /// existing. This relies on InitImportResource having filled the cache; an empty cache
        /// yields false.
        /// </summary>
        public override bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            var exist = setting.Items.TryGetValue("LanguageCode", out var languageCode);
            return this.languagePacks.Any(l => l.LanguageCode == languageCode.ToString()) ||
                this.languagePacks.Any(l => l.DisplayName == setting.Name);
        }

        /// <summary>
        /// The setting argument is not read, because all data comes from the zip. Entries are
        /// matched by Name, the file name without its directory path.
        /// </summary>
        public override async Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            using (var zipArchive = new ZipArchive(readStream, ZipArchiveMode.Read))
            {
                var manifestEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals("manifest.txt"));
                if (manifestEntry == null)
                {
                    return this.CreateImportResult(false, ErrorCodes.ManifestNotExist);
                }
                else
                {
                    CustomLanguagePackage manifest = null;
                    using (var manifestStream = manifestEntry.Open())
                    {
                        manifest = manifestStream.Deserialize<CustomLanguagePackage>();
                    }

                    // A manifest that deserializes to null is reported with the same code as a
                    // missing one.
                    if (manifest == null)
                    {
                        return this.CreateImportResult(false, ErrorCodes.ManifestNotExist);
                    }

                    if (String.IsNullOrEmpty(manifest.LanguageCode))
                    {
                        return this.CreateImportResult(false, ErrorCodes.LanguageCodeNotExist);
                    }

                    var attchmentEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals("attchment.clg"));
                    // Length is the uncompressed size, so an empty attachment is rejected before
                    // anything is stored.
                    if (attchmentEntry == null || attchmentEntry.Length == 0)
                    {
                        return this.CreateImportResult(false, ErrorCodes.ContentIsEmpty, "attchment is empty", new
                        {
                            manifest.DisplayName
                        });
                    }

                    using (var attchmentStream = attchmentEntry.Open())
                    {
                        // The attachment upload and package record are written before any file
                        // entry is checked, so a later empty ".clpfile" returns failure after
                        // these writes have already happened.
                        var fileId = await session.UploadAttachmentAsync<CustomLanguagePackage>(attchmentStream);
                        var addedCustomLanguagePackage = session.Add(manifest, fileId);

                        var entries = zipArchive.Entries.Where(p => p.Name.EndsWith(".clpfile"));
                        foreach (var entry in entries)
                        {
                            // Strips the 8 characters of ".clpfile", turning "Designer.clpfile"
                            // into "Designer".
                            var targetKey = entry.Name.Substring(0, entry.Name.Length - 8);
                            if (entry.Length == 0)
                            {
                                return this.CreateImportResult(false, ErrorCodes.ContentIsEmpty, entry.Name + " is empty", new
                                {
                                    entry.Name
                                });
                            }

                            byte[] fileData = null;
                            using (var stream = entry.Open())
                            {
                                // Capacity is preset to the entry's uncompressed length, cast to
                                // int.
                                using (var ms = new MemoryStream((int)entry.Length))
                                {
                                    await stream.CopyToAsync(ms);
                                    ms.Position = 0;
                                    fileData = ms.ToArray();
                                }
                            }

                            // A second emptiness check, this time on the bytes actually read.
                            if (fileData == null || fileData.Length == 0)
                            {
                                return this.CreateImportResult(false, ErrorCodes.ContentIsEmpty, entry.Name + " is empty", new
                                {
                                    entry.Name
                                });
                            }

                            // Links each file to the newly added package's id and copies the
                            // manifest's language code.
                            session.Add(new LanguagePackageFile()
                            {
                                LanguagePackageId = addedCustomLanguagePackage.Id,
                                LanguageCode = manifest.LanguageCode,
                                TargetKey = targetKey,
                                Data = fileData
                            });
                        }
                    }

                    return this.CreateImportResult(true);
                }
            }
        }
    }
}
