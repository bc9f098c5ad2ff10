/*
 * Brings stored custom themes up to the product version, which is read from version.txt beside the
 * entry assembly, by sending each theme's variables to a theme designer service and importing the
 * zip it returns. Execute opens a DI scope and runs Update. Update checks a SystemRecord marker
 * for that version, selects the themes whose plugin version is lower, and runs UpdateTheme for
 * them concurrently over one shared HttpClient. UpdateTheme posts to home/build, downloads
 * api/download/{themeId}, unpacks the zip with ParseStream, and saves the theme and its CSS files
 * through UpdateThemeFiles in its own storage session. Errors inside Update's try block are
 * logged, not rethrown.
 */
using System.Net.Http.Headers;
using System.Text;
using System.IO.Compression;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Grapecity.Enterprise.Server;

/// <summary>
/// Instances are created only through Execute, so every dependency comes from a fresh service
/// scope.
/// </summary>
internal class CustomThemeUpdater
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<CustomThemeUpdater> _logger;
    private readonly IServiceProvider _services;
    private readonly IStorageSessionFactory _sessionFactory;

    private CustomThemeUpdater(IServiceProvider services)
    {
        _services = services;
        _configuration = services.GetRequiredService<IConfiguration>();
        _logger = services.GetRequiredService<ILogger<CustomThemeUpdater>>();
        _sessionFactory = services.GetRequiredService<IStorageSessionFactory>();
    }

    /// <summary>
    /// postImportAction runs after Update returns, including its early returns, and before the
    /// scope is disposed. An exception thrown outside Update's try block skips it.
    /// </summary>
    public static async Task Execute(IServiceProvider services, Action postImportAction)
    {
        using (var scope = services.GetRequiredService<IServiceScopeFactory>().CreateScope())
        {
            var importer = new CustomThemeUpdater(scope.ServiceProvider);
            await importer.Update();
            postImportAction?.Invoke();
        }
    }

    /// <summary>
    /// Checks for an existing marker first, so repeated runs never add duplicate rows for one
    /// version. The record is only staged, and the caller must call ApplyChanges.
    /// </summary>
    private void AddThemeUpdatedFlag(IStorageSession session, string version)
    {
        var query = session.Query<SystemRecord>();
        var enveloped = query.Any(s => s.Value.Category.Equals("CustomTheme") && s.Value.Key.Equals("version") && s.Value.Value.Equals(version));
        if (enveloped)
            return;
        var systemSetting = new SystemRecord
        {
            Category = "CustomTheme",
            Key = "version",
            Value = version
        };
        session.Add(systemSetting);
    }

    /// <summary>
    /// Opens a short-lived session of its own. The match is exact string equality against the raw
    /// version.txt text, so any whitespace in that file must match too.
    /// </summary>
    private bool CurrentVersionThemesUpdated(string version)
    {
        using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
        var query = session.Query<SystemRecord>();
        return query.Any(s => s.Value.Category.Equals("CustomTheme") && s.Value.Key.Equals("version") && s.Value.Value.Equals(version));
    }

    /// <summary>
    /// Disposing the StreamReader also closes the stream passed in.
    /// </summary>
    private T DeserializeStream<T>(Stream stream)
    {
        var serializer = new Newtonsoft.Json.JsonSerializer();
        using var sr = new StreamReader(stream);
        using var jsonTextReader = new Newtonsoft.Json.JsonTextReader(sr);
        return serializer.Deserialize<T>(jsonTextReader);
    }

    /// <summary>
    /// Entries are matched by file name only, so a manifest.txt in any folder qualifies, and the
    /// first match wins.
    /// </summary>
    private UploadThemeContext ParseStream(IConfiguration configuration, Stream readStream)
    {
        using var archive = new ZipArchive(readStream, ZipArchiveMode.Read);
        // manifest
        var manifestEntry = archive.Entries.FirstOrDefault(entry => entry.Name.Equals("manifest.txt"));
        if (manifestEntry == null)
            throw new InvalidOperationException("manifest file cannot be found");
        Manifest manifest = null;
        using (var mannfestStream = manifestEntry.Open())
        {
            manifest = DeserializeStream<Manifest>(mannfestStream);
        }

        // A ProductEdition of "ZH" in any case maps to "CN" and any other value maps to "EN". The
        // manifest Edition is compared ignoring case, so "cn" passes on a ZH system.
        if (string.IsNullOrEmpty(manifest.Edition) ||
            manifest.Edition.ToUpper() != (configuration["ProductEdition"].ToUpper() == "ZH" ? "CN" : "EN"))
            throw new InvalidOperationException("theme edition does not match the system");

        var context = new UploadThemeContext();
        context.ClassName = manifest.Name;
        context.Version = manifest.Version;
        context.ThemeVariables = manifest.ThemeVariables;

        // snapshot
        var snapshotEntry = archive.Entries.FirstOrDefault(entry => entry.Name.Equals("snapshot.svg"));
        if (snapshotEntry != null)
        {
            // The entry is copied into memory because the archive and its entry streams are closed
            // when this method returns. The position is rewound so readers start at the first
            // byte.
            var snapshotStream = new MemoryStream((int)snapshotEntry.Length);
            using (var entryStream = snapshotEntry.Open())
            {
                entryStream.CopyTo(snapshotStream);
                snapshotStream.Position = 0;
            }

            context.Snapshot = snapshotStream;
        }

        // archives
        foreach (var entry in archive.Entries.Where(p => p.Name.EndsWith(".css")))
        {
            var cssStream = new MemoryStream((int)entry.Length);
            using (var entryStream = entry.Open())
            {
                entryStream.CopyTo(cssStream);
                cssStream.Position = 0;
            }

            context.Archives.Add(entry.Name, cssStream);
        }

        return context;
    }

    /// <summary>
    /// leaveOpen keeps the target stream usable after the writer is disposed, so the caller can
    /// rewind it and send it.
    /// </summary>
    private void Serialize<T>(T value, Stream s)
    {
        using (var writer = new StreamWriter(s, leaveOpen: true))
        {
            using (var jsonWriter = new Newtonsoft.Json.JsonTextWriter(writer))
            {
                var ser = new Newtonsoft.Json.JsonSerializer();
                ser.Serialize(jsonWriter, value);
                jsonWriter.Flush();
            }
        }
    }

    private async Task Update()
    {
        var productVersion = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "version.txt");
        Version version = null;
        string productVersionStr = null;
        if (System.IO.File.Exists(productVersion))
        {
            productVersionStr = File.ReadAllText(productVersion);
            // A parse failure leaves version null and ends the run at the next check.
            // productVersionStr keeps the raw text, which is both the marker value and the version
            // sent to the service.
            Version.TryParse(productVersionStr, out version);
        }
        else
        {
            _logger.LogDebug("Cannot find version.txt file.");
            return;
        }

        if (version == null)
        {
            _logger.LogDebug("Cannot parse the production version.");
            return;
        }

        var allThemesUpdated = false;
        try
        {
            if (CurrentVersionThemesUpdated(productVersionStr))
            {
                _logger.LogInformation($"Custom theme has been updated already in the current production version {productVersionStr}.");
                return;
            }
            var url = _configuration["ThemeDesigner:Url"];
            if (string.IsNullOrEmpty(url))
            {
                _logger.LogInformation("Cannot find ThemeDesigner:Url section in the configuration.");
                return;
            }

            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);

            var list = session.Query<Theme>().Select(p => new
            {
                p.Id,
                PluginVersion = p.Value.PluginVersion
            }).ToList();

            // Uses Version ordering, where missing components count as lower. Product "5.1.0"
            // selects a theme at "5.1" or "5.0.2" but not one at "5.1.0". A null or malformed
            // PluginVersion throws here, and the catch logs it without writing the marker.
            var themeList = list.Where(p => version > new Version(p.PluginVersion)).Select(p => p.Id).ToList();
            if (themeList.Count == 0)
            {
                _logger.LogInformation("No lower version of the custom theme can be updated.");
                // Having nothing to update counts as success, so the finally block writes the
                // marker.
                allThemesUpdated = true;
                return;
            }

            var updateIds = themeList.ToHashSet();

            var tasks = new List<Task>();
            var anyFailed = false;
            // ToList loads the rows before GetVariables runs. The Select stays lazy and is
            // enumerated by the foreach below.
            var needUpdateThemes = session.Query<Theme>().Where(p => updateIds.Contains(p.Id))
                .ToList()
                .Select(p => new KeyValuePair<string, ThemeVariables>(p.Id, p.Value.GetVariables()));

            // Redirects are disabled, so a 3xx reply fails EnsureSuccessStatusCode in UpdateTheme.
            // ThemeDesigner:Timeout is in seconds: "30" gives 30 seconds, while "0", a negative
            // value or non-numeric text gives no timeout.
            var client = new HttpClient(new HttpClientHandler() { AllowAutoRedirect = false });
            client.Timeout = int.TryParse(_configuration["ThemeDesigner:Timeout"], out int timeout) && timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan;
            client.BaseAddress = new Uri(url);
            foreach (var theme in needUpdateThemes)
            {
                // Every theme starts at once on the thread pool. The continuation observes the
                // fault, so WhenAll never throws for a theme. The continuations only ever set
                // anyFailed to true, which makes them safe to run in any order.
                var updateTask = Task.Run(() => UpdateTheme(client, _sessionFactory, _configuration, theme.Key, productVersionStr, theme.Value)).ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        anyFailed = true;
                        _logger.LogError(t.Exception?.InnerException, $"Failed to update custom theme {theme.Key}: {t.Exception?.InnerException?.Message}");
                    }
                });
                tasks.Add(updateTask);
            }

            if (tasks.Count > 0)
                await Task.WhenAll(tasks);
            allThemesUpdated = !anyFailed;
            _logger.LogInformation("Custom themes updated.");
        }
        catch (Exception ex)
        {
            // allThemesUpdated stays false on this path, so the marker is not written.
            _logger.LogError(ex, ex.Message);
        }
        finally
        {
            // The flag is written only when every selected theme was updated, so a later start
            // with the same version.txt content retries themes that failed here.
            if (allThemesUpdated && !string.IsNullOrEmpty(productVersionStr))
            {
                // A new session is needed because the one opened in the try block has been
                // disposed by the time this runs.
                using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
                {
                    AddThemeUpdatedFlag(session, productVersionStr);
                    session.ApplyChanges();
                }
            }
        }
    }

    /// <summary>
    /// Each call opens its own session and applies its own changes, so one theme's failure does not
    /// roll back another's.
    /// </summary>
    private async Task UpdateTheme(
        HttpClient client,
        IStorageSessionFactory sessionFactory,
        IConfiguration configuration,
        string id,
        string version,
        ThemeVariables variables)
    {
        using var memory = new MemoryStream();
        // Newtonsoft writes a KeyValuePair as an object with Key set to the version and Value set
        // to the variables.
        Serialize(new KeyValuePair<string, ThemeVariables>(version, variables), memory);
        memory.Position = 0;
        using var content = new StreamContent(memory);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = Encoding.UTF8.WebName };

        using var buildRequest = new HttpRequestMessage(HttpMethod.Post, "home/build");
        buildRequest.Content = content;
        var buildResponse = await client.SendAsync(buildRequest, HttpCompletionOption.ResponseHeadersRead);
        buildResponse.EnsureSuccessStatusCode();
        var responseString = await buildResponse.Content.ReadAsStringAsync();
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<BuildResponse>(responseString);

        string themeId = string.Empty;
        // A reply without themeId throws with the service's error message, which may be null, and
        // that failure is logged by the continuation in Update.
        if (!string.IsNullOrEmpty(result.themeId))
        {
            themeId = result.themeId;
        }
        else
        {
            throw new Exception(result.Error?.Message);
        }

        UploadThemeContext uploadThemeContext = null;
        if (!string.IsNullOrEmpty(themeId))
        {
            using var downloadRequest = new HttpRequestMessage(HttpMethod.Get, "api/download/" + themeId);
            var downloadResponse = await client.SendAsync(downloadRequest, HttpCompletionOption.ResponseHeadersRead);
            downloadResponse.EnsureSuccessStatusCode();
            var downloadStream = await downloadResponse.Content.ReadAsStreamAsync();
            // ParseStream throws on a missing manifest or an edition mismatch, which fails only
            // this theme.
            uploadThemeContext = ParseStream(configuration, downloadStream);
        }

        if (uploadThemeContext != null)
        {
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);
            var enveloped = session.Get<Theme>(id);
            // Setting PluginVersion to the product version means the next run no longer selects
            // this theme, even if the marker was not written because of other failures.
            enveloped.Value.PluginVersion = version;
            // With no snapshot.svg in the zip, the stored snapshot is kept.
            if (uploadThemeContext.Snapshot != null)
            {
                enveloped.Value.Snapshot = uploadThemeContext.Snapshot.ToArray();
            }
            session.Update(enveloped);
            UpdateThemeFiles(session, id, uploadThemeContext);
            session.ApplyChanges();
        }
    }

    /// <summary>
    /// Syncs stored CSS files with the archive by CssName. With a.css and b.css stored and b.css
    /// and c.css in the archive, b is updated, a is deleted and c is inserted. Changes are only
    /// staged here, and the caller applies them.
    /// </summary>
    private void UpdateThemeFiles(IStorageSession session, string id, UploadThemeContext context)
    {
        // Query theme files from DB
        var query = session.Query<ThemeFile>().Where(p => p.Value.ThemeId == id);
        var queryList = query.ToList();

        // files need insert
        var insertThemeFileList = new List<ThemeFile>();
        // files need update
        var updateQueryThemeFileList = new List<Envelope<ThemeFile>>();
        // files need delete
        var deleteThemeFileList = new List<Envelope<ThemeFile>>();

        var usedKeys = new HashSet<string>();
        foreach (var dbFileInfo in queryList)
        {
            if (context.Archives.TryGetValue(dbFileInfo.Value.CssName, out var stream))
            {
                usedKeys.Add(dbFileInfo.Value.CssName);
                dbFileInfo.Value.Data = stream.ToArray();
                updateQueryThemeFileList.Add(dbFileInfo);
            }
            else
            {
                deleteThemeFileList.Add(dbFileInfo);
            }
        }

        foreach (var archive in context.Archives.Where(p => !usedKeys.Contains(p.Key)))
        {
            insertThemeFileList.Add(new ThemeFile
            {
                CssName = archive.Key,
                Data = archive.Value.ToArray(),
                ThemeId = id
            });
        }

        // do insert
        if (insertThemeFileList.Count > 0)
        {
            foreach (var theme in insertThemeFileList)
            {
                session.Add(theme);
            }
        }

        // do change
        if (updateQueryThemeFileList.Count > 0)
        {
            foreach (var theme in updateQueryThemeFileList)
            {
                session.Update(theme);
            }
        }

        // do delete
        if (deleteThemeFileList.Count > 0)
        {
            foreach (var theme in deleteThemeFileList)
            {
                session.Delete(theme);
            }
        }
    }

    /// <summary>
    /// Newtonsoft matches property names ignoring case, so themeId binds regardless of the JSON
    /// casing.
    /// </summary>
    private class BuildResponse
    {
        public BuildError Error { get; set; }

        public string themeId { get; set; }
    }

    private class BuildError
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Archives is keyed by zip entry file name, and each stream is rewound to the start.
    /// </summary>
    private class UploadThemeContext
    {
        public Dictionary<string, MemoryStream> Archives { get; } = new Dictionary<string, MemoryStream>();
        public string ClassName { get; set; }
        public MemoryStream Snapshot { get; set; }
        public ThemeVariables ThemeVariables { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Deserialized from manifest.txt. Edition must match the product edition before the theme is
    /// accepted.
    /// </summary>
    private class Manifest
    {
        public string Edition { get; set; }
        public string Name { get; set; }
        public ThemeVariables ThemeVariables { get; set; }
        public string Version { get; set; }
    }
}
