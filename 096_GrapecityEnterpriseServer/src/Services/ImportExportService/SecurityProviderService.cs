/*
 * Packages security-provider settings as a zip and restores them. Export copies the configuration
 * returned by the "api/v1/securityproviders/export" endpoint into a "securityProviders.config"
 * entry, then adds the files listed by GetResources. Those files come from a "SecurityProviders"
 * folder inside a "Portal" folder that sits beside the hosting content root. Import first extracts
 * every other entry into that folder, then posts the config back wrapped in a JSON object.
 * GetResources must produce the setting first, because its "files" item, holding paths relative to
 * the content root, is what ExportFiles resolves and filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IHostingEnvironment = Microsoft.AspNetCore.Hosting.IHostingEnvironment;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class SecurityProviderService : ResourceService
    {
        public override string Type => "sys-secprovider";

        public override bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            // Returns false for every setting, whatever it holds.
            return false;
        }

        public async override Task<SettingExportResult> ExportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Setting setting,
            CancellationToken token)
        {
            // The archive writes straight into writeStream, and disposing it writes the zip's
            // central directory, so the export result is created only after the block closes.
            using (ZipArchive archive = new ZipArchive(writeStream, ZipArchiveMode.Create))
            {
                // entry for config
                var entry = archive.CreateEntry("securityProviders.config");
                using (var entryStream = entry.Open())
                {
                    HttpClient httpClient = CreateClient(serviceProvider);
                    // ResponseHeadersRead lets the body be streamed into the zip entry instead of
                    // being buffered in memory first.
                    using (var res = await httpClient.GetAsync("api/v1/securityproviders/export", HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        // A non-success status throws here, before any config bytes are copied
                        // into the already-created entry.
                        res.EnsureSuccessStatusCode();
                        using (var configStream = await res.Content.ReadAsStreamAsync())
                        {
                            await configStream.CopyToAsync(entryStream);
                        }
                    }
                }
                // Runs while the archive is still open, so the provider files follow the config
                // entry in the same package.
                ExportFiles(serviceProvider, archive, setting);
            }
            return CreateExportResult(true);
        }

        public override IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string[] filters)
        {
            // Each call yields exactly one setting with a fresh GUID id; filters are not
            // consulted.
            var setting = CreateSetting(Guid.NewGuid().ToString(), Type, true);
            var path = GetSecurityProvidersPath(serviceProvider);
            // Null when either the Portal or the SecurityProviders folder is missing; the setting
            // is then yielded without NeedStream and without a "files" item.
            if (path != null)
            {
                var env = serviceProvider.GetService(typeof(IHostingEnvironment)) as IHostingEnvironment;
                var basePath = env.ContentRootPath;
                setting.NeedStream = true;
                // Example: with content root /app/Server, the file
                // /app/Portal/SecurityProviders/a/b.dll is stored as
                // "../Portal/SecurityProviders/a/b.dll".
                var files = path.EnumerateFiles("*.*", SearchOption.AllDirectories);

				// 获取相对于根目录的路径
				List<string> list = new List<string>();
				foreach(var file in files)
                {
                    var relativepath = Path.GetRelativePath(basePath, file.FullName);
                    list.Add(relativepath);
                }
                setting.Items.Add("files", list);
            }

            yield return setting;
        }

        public async override Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream,
            IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            using (ZipArchive archive = new ZipArchive(readStream, ZipArchiveMode.Read))
            {
                try
                {
                    // Files are extracted before the config entry is checked, so a package without
                    // a config still leaves its files on disk. The portal check runs only once
                    // there is at least one entry.
                    ImportFiles(serviceProvider, archive.Entries.Where(p => p.Name != "securityProviders.config"));
                }
                catch (PortalFolderNotFoundExpcetion ex)
                {
                    return CreateImportResult(false, ErrorCodes.PortalFolderNotFound, null, new { ex.Path }, defaultValue: false);
                }
                var entry = archive.GetEntry("securityProviders.config");
                if (entry == null)
                {
                    return CreateImportResult(false, ErrorCodes.ConfigFileNotFound, null, null, defaultValue: false);
                }
                using (var configEntryStream = entry.Open())
                {
                    var httpClient = CreateClient(serviceProvider);
                    // Streams the request body as {"securityProviders":<config>}, with the prefix
                    // passed in as state. The config bytes are copied raw, so the entry must
                    // itself hold a JSON value.
                    var content = new ActionOfStreamContent("securityProviders", (state, netStream) =>
                    {
                        var prefix = state as string;
                        // AutoFlush pushes the prefix out before CopyTo writes directly to
                        // netStream, bypassing the writer. Without it, the brace and key would
                        // land after the config. The writer is not disposed, so the request stream
                        // stays open.
                        var writer = new StreamWriter(netStream) { AutoFlush = true };
                        writer.Write("{\"" + prefix + "\":");
                        configEntryStream.CopyTo(netStream);
                        writer.Write("}");
                    })
                    {
                        Headers =
                        {
                            ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json"),
                        },
                    };
                    using (var res = await httpClient.PostAsync("api/v1/securityproviders/import", content))
                    {
                        res.EnsureSuccessStatusCode();

                        var resPayload = await res.Content.ReadAsStringAsync();
                        // The response may parse to null (empty body), a JArray, or an object, and
                        // the next check handles each case.
                        dynamic obj = JsonConvert.DeserializeObject(resPayload);

                        // Only an object carrying a non-empty "errors" array counts as a failure,
                        // and only the first message is reported.
                        if (obj != null && !(obj is JArray) && obj.errors != null && obj.errors.Count > 0)
                        {
                            return CreateImportResult(false, ErrorCodes.PostApiError, (string)obj.errors[0].message, null, defaultValue: false);
                        }
                    }
                }
            }
            return CreateImportResult(true, null, null, null, defaultValue: false);
        }

        protected override bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            return true;
        }

        private void ExportFiles(IServiceProvider serviceProvider, ZipArchive zipArchive, Setting setting)
        {

			// With no "files" item, meaning GetResources found no folder, the package holds only
			// the config entry.
			if (!setting.Items.TryGetValue("files", out var filesObj))
            {
                return;
            }
            var path = GetSecurityProvidersPath(serviceProvider);
            // The List<string> stored by GetResources satisfies this pattern. The folder must also
            // still exist at export time.
            if (filesObj is IEnumerable<string> files && path!=null)
            {
                foreach(string item in files)
                {
                    // Items are relative to the content root, so they are resolved against it.
                    var destpath = Path.GetFullPath(Path.Combine(GetBasePth(serviceProvider).FullName, item));
                    // Listed paths that resolve outside the SecurityProviders folder are skipped
                    // without error.
                    if(IsSubDirectoryOf(destpath, path.FullName))
                    {
                        // 在目标包中的路径
                        var relativeDestPath = Path.GetRelativePath(path.FullName, destpath);
                        // The entry name is relative to the SecurityProviders folder, so
                        // /app/Portal/SecurityProviders/a/b.dll becomes "a/b.dll", written with
                        // the platform separator.
                        zipArchive.CreateEntryFromFile(destpath, relativeDestPath);
                    }
                }
            }
        }
		
        private void ImportFiles(IServiceProvider serviceProvider, IEnumerable<ZipArchiveEntry> entries)
        {
            // Resolved lazily on the first entry and cached, so an empty entry list neither
            // creates folders nor throws.
            string destFolder = null;
            string GetDestFolder()
            {
                if (GetPortalPath(serviceProvider, out var portalPath) == null)
                {
                    // The reported path is relative to the content root, for example "../Portal".
                    throw new PortalFolderNotFoundExpcetion(Path.GetRelativePath(GetBasePth(serviceProvider).FullName, portalPath));
                }
                var secProvidersFolder = Path.Combine(portalPath, "SecurityProviders");
                var secProvidersDir = new DirectoryInfo(secProvidersFolder);
                if (!secProvidersDir.Exists)
                {
                    // The SecurityProviders folder is created on import if absent, although export
                    // only reads it when it already exists.
                    secProvidersDir.Create();
                }
                var dest = secProvidersDir.FullName;
                // The trailing separator keeps the StartsWith check below from accepting a sibling
                // such as "SecurityProvidersX".
                if (!dest.EndsWith(Path.DirectorySeparatorChar))
                {
                    dest += Path.DirectorySeparatorChar;
                }
                return dest;
            }
            foreach (var entry in entries)
            {
                if(destFolder  == null)
                {
                    destFolder = GetDestFolder();
                }
                string name = Path.GetFullPath(Path.Combine(destFolder, entry.FullName));
                // Entries whose names climb out of the destination folder, for example through
                // "..", are ignored.
                if (!name.StartsWith(destFolder, StringComparison.Ordinal))
                {
                    continue;
                }
                // An empty file name means the entry name ends in a separator, so the entry is a
                // directory.
                if (string.IsNullOrEmpty(Path.GetFileName(name)))
                {
                    Directory.CreateDirectory(name);
                    continue;
                }
                // Existing files are left untouched; extraction never overwrites.
                if (!File.Exists(name))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(name));
                    entry.ExtractToFile(name, false);
                }
            }
        }
		
        private DirectoryInfo GetBasePth(IServiceProvider serviceProvider)
        {
            var env = serviceProvider.GetService(typeof(IHostingEnvironment)) as IHostingEnvironment;
            return new DirectoryInfo(env.ContentRootPath);
        }

        /// <summary>
        /// Returns null rather than creating the folder when the portal or its SecurityProviders
        /// subfolder is missing.
        /// </summary>
        private DirectoryInfo GetSecurityProvidersPath(IServiceProvider serviceProvider)
        {
            var webRoot = GetPortalPath(serviceProvider, out var portalPath);
            if (webRoot!=null)
            {
                var secProvidersFolder = Path.GetFullPath(Path.Combine(webRoot.FullName, "SecurityProviders"));
                var secProvidersDir = new DirectoryInfo(secProvidersFolder);
                if (secProvidersDir.Exists)
                {
                    return secProvidersDir;
                }
            }
            return null;
        }

        /// <summary>
        /// Carries the portal path relative to the content root, so the import result can report
        /// it.
        /// </summary>
        class PortalFolderNotFoundExpcetion : Exception
        {
            public string Path { get; }
            public PortalFolderNotFoundExpcetion(string path)
            {
                this.Path = path;
            }
        }

        /// <summary>
        /// portalPath is filled in even when the Portal folder does not exist, so callers can
        /// report the expected location. It stays null only if the content root's parent is
        /// missing.
        /// </summary>
        private DirectoryInfo GetPortalPath(IServiceProvider serviceProvider, out string portalPath)
        {
            portalPath = null;
            var baseDir = GetBasePth(serviceProvider);
            var hostDir = baseDir.Parent;
            if (hostDir != null && hostDir.Exists)
            {
                portalPath = Path.GetFullPath(Path.Combine(hostDir.FullName, "Portal"));
                var portalDir = new DirectoryInfo(portalPath);
                if (portalDir.Exists)
                {
                    return portalDir;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up the candidate's ancestors and compares each full name exactly with the other
        /// path's full name. The candidate itself is not compared, so a path equal to other yields
        /// false. Any exception from path handling also yields false.
        /// </summary>
        private bool IsSubDirectoryOf(string candidate, string other)
        {
            bool isSubdirectory = false;
            try
            {
                for (var di = new DirectoryInfo(candidate); di.Parent != null; di = di.Parent)
                {
                    if (di.Parent.FullName == (new DirectoryInfo(other)).FullName)
                    {
                        isSubdirectory = true;
                        break;
                    }
                }
            }
            catch
            {
                return false;
            }
            return isSubdirectory;
        }

        /// <summary>
        /// These values are passed to CreateImportResult to identify the failure.
        /// </summary>
        class ErrorCodes
        {
            public const int ConfigFileNotFound = 1;
            public const int PostApiError = 2;
            public const int PortalFolderNotFound = 3;
        }

        /// <summary>
        /// HttpContent whose body is written by a callback that receives the stored state and the
        /// outgoing request stream.
        /// </summary>
        internal class ActionOfStreamContent : HttpContent
        {
            private readonly object _state;
            private readonly Action<object, Stream> _actionOfStream;
            public ActionOfStreamContent(object state, Action<object, Stream> actionOfStream)
            {
                _state = state;
                _actionOfStream = actionOfStream;
            }

            protected override Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext context)
            {
                // The callback runs synchronously on a task-pool thread, and the returned task
                // completes once it has written everything.
                return Task.Factory.StartNew((obj) =>
                {
                    var str = (obj as Stream);
                    _actionOfStream(_state, str);
                }, stream);
            }

            /// <summary>
            /// Reporting an unknown length means no Content-Length is precomputed, so the body is
            /// streamed as it is produced.
            /// </summary>
            protected override bool TryComputeLength(out long length)
            {
                length = -1;
                return false;
            }
        }
    }
}
