/*
 * Provides an admin-only HTTP API for custom themes, which are stored as Theme records with one
 * ThemeFile record per CSS file. A theme is added in two steps: Upload parses a zip package into a
 * context held by the upload service, and Submit turns the context for the returned session id
 * into stored records. Update sends each chosen theme's variables to an external designer service,
 * downloads the rebuilt package, and runs it through the same ParseStream and UpdateThemeFiles
 * path in background tasks. Those tasks record their progress in update contexts, which Query
 * reads back and removes once every one of them is complete. Each successful change clears the
 * custom theme cache.
 */
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Authorize = Microsoft.AspNetCore.Authorization.AuthorizeAttribute;

namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    [Area("Admin")]
    [@Authorize("AdminOnly")]
    [Route("admin/api/CustomTheme")]
    public class UploadThemeController : BaseController<UploadThemeController>
    {
        /// <summary>
        /// Built-in theme names, compared case-insensitively. Submit rejects any display name in
        /// this set even when updateIfExist is true, so "Dark-Forest" is refused because it matches
        /// "dark-forest".
        /// </summary>
        static HashSet<string> builtInThemeMap = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "default","light","ars","blue","red","forest","dark-forest","green","warm-light","minimal-blue"
        };

        /// <summary>
        /// Lists every theme, newest first. A theme is flagged OutOfDate when its PluginVersion is
        /// lower than the product version read from version.txt beside the entry assembly; for
        /// example, a product at 2.1.0 marks a theme at 2.0.5 as out of date.
        /// </summary>
        [HttpGet]
        public IActionResult ListThemes([FromServices] IStorageSession session)

        {
            var productVersion = default(Version);
            string  fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "version.txt");
            
            // If the file is missing or its text does not parse, productVersion stays null and
            // OutOfDate is false for every theme.
            if (global::System.IO.File.Exists(fileName))
            {
                string verBuild = global::System.IO.File.ReadAllText(fileName);
                Version.TryParse(verBuild, out productVersion);
            }
            
            var themes = session.Query<Theme>().
                OrderByDescending(p => p.Created).
                Select(p => new
                {
                    p.Id,
                    Created = p.Created.FixToLocalTime(),
                    p.Value.PluginVersion,
                    p.Value.DisplayName,
                    Variables = p.Value.GetVariables(),
                    OutOfDate = productVersion != null && new Version(p.Value.PluginVersion) < productVersion
                }).
                ToList();
            return Json(themes);
        }

        /// <summary>
        /// Deletes a theme and all its CSS file records in one ApplyChanges call. Deletion is
        /// refused while the portal is configured to use that theme.
        /// </summary>
        [HttpDelete("{themeId}")]
        public IActionResult DeleteTheme(string themeId, [FromServices] IStorageSession session, [FromServices] ICustomThemeCache customThemeCache
                        , [FromServices] IConfigurationService configuration
            )
        {
            if (string.IsNullOrEmpty(themeId))
                return ErrorResult(100001, "themeId is empty");
            try
            {
                var theme = session.Query<Theme>().
                    Where(p => p.Id == themeId).
                    FirstOrDefault();
                if (theme == null)
                    return ErrorResult(100002, "theme doesn't exist", new { themeId });
                // The configured value may be wrapped in double quotes, so they are trimmed first.
                // For example, "\"custom:Ocean\"" becomes custom:Ocean and blocks deleting a theme
                // displayed as Ocean. A missing setting becomes "" and never matches, and the
                // comparison is ordinal and case-sensitive.
                string portalTheme = configuration["portal:portal:theme"] ?? "";
                portalTheme = portalTheme.Trim('\"');
                if (portalTheme.Equals($"custom:{theme.Value.DisplayName}"))
                    return ErrorResult(100011, "theme is used", new { theme.Value.DisplayName });
                session.Delete(theme);
                // ThemeFile records point to their theme only through ThemeId, so they are looked
                // up here and deleted by Id together with the theme.
                var fileIds = session.Query<ThemeFile>().
                    Where(p => p.Value.ThemeId == themeId).
                    Select(p => p.Id).
                    ToList();
                foreach (var fileId in fileIds)
                {
                    session.Delete<ThemeFile>(fileId);
                }
                session.ApplyChanges();
                // The cache is cleared only after the changes are applied, so it does not keep
                // serving the deleted theme.
                customThemeCache.Clear();
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                return ErrorResult(100003, ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole request body as a zip theme package with no request size limit. The
        /// parsed context is stored in the upload service, and the returned sessionId is what
        /// Submit later needs.
        /// </summary>
        [HttpPost("upload")]
        [DisableRequestSizeLimit]
        public IActionResult Upload([FromServices] IConfiguration configuration, [FromServices] IUploadCustomThemeService uploadCustomThemeService)
        {
            long requestSize = HttpContext.Request.ContentLength.Value;
            // A body with a declared length of zero is rejected before any zip parsing is tried.
            if (requestSize <= 0)
            {
                return ErrorResult(100004, "Content is empty");
            }
            try
            {
                var context = ParseStream(configuration, HttpContext.Request.Body, uploadCustomThemeService);
                uploadCustomThemeService.Add(context);
                return Json(new
                {
                    success = true,
                    sessionId = context.SessionId
                });
            }
            catch (ThemeException ex)
            {
                // ParseStream throws ThemeException with a prebuilt error response (manifest
                // missing or edition mismatch), which is returned as it is.
                return ex.Result;
            }
            catch (Exception ex)
            {
                return ErrorResult(100003, ex.Message);
            }
        }

        /// <summary>
        /// Commits an uploaded context as a theme under displayName. It either creates a new theme
        /// or overwrites an existing theme with the same display name when updateIfExist is set.
        /// </summary>
        [HttpGet]
        [Route("submit/{displayName}/{sessionId}")]
        public IActionResult Submit(string displayName, string sessionId, [FromQuery] bool updateIfExist,
            [FromServices] IStorageSession session,
            [FromServices] ICustomThemeCache customThemeCache,
            [FromServices] IUploadCustomThemeService uploadCustomThemeService)
        {
            if (string.IsNullOrEmpty(displayName))
                return ErrorResult(100006, "displayName is empty");
            if (string.IsNullOrEmpty(sessionId))
                return ErrorResult(100007, "sessionId is empty");
            // The context exists only if an earlier Upload returned this sessionId and it has not
            // been removed since.
            if (!uploadCustomThemeService.TryGetContext(sessionId, out var context))
                return ErrorResult(100008, "Session <" + sessionId + "> context doesn't find", new { sessionId });
            var origin = session.Query<Theme>().
                    Where(p => p.Value.DisplayName == displayName).
                    FirstOrDefault();
            // An existing name without updateIfExist, or any built-in name, is rejected. Names are
            // matched exactly against stored display names.
            if ((!updateIfExist && origin != null) || builtInThemeMap.Contains(displayName))
                return ErrorResult(100009, "displayName is duplicate", new { displayName });
            try
            {
                // The update path keeps the record's Id and Name and replaces its version and
                // variables. The snapshot is replaced only when the new package contains one,
                // otherwise the old snapshot is kept. The CSS records are then reconciled by name.
                if (updateIfExist && origin != null)
                {
                    origin.Value.PluginVersion = context.Version;
                    origin.Value.SetVariables(context.ThemeVariables);
                    var snapshot = context.GetSnapshot();
                    if (snapshot != null)
                    {
                        origin.Value.Snapshot = snapshot.ToArray();
                    }
                    session.Update(origin, ignoreMissing: true);
                    UpdateThemeFiles(session, origin.Id, context);
                }
                else
                {
                    // A new theme takes its Name from the context's ClassName and its display name
                    // from the route.
                    var theme = new Theme()
                    {
                        DisplayName = displayName,
                        PluginVersion = context.Version,
                        Name = context.ClassName
                    };
                    theme.SetVariables(context.ThemeVariables);
                    var snapshot = context.GetSnapshot();
                    if (snapshot != null)
                    {
                        theme.Snapshot = snapshot.ToArray();
                    }
                    // The value returned by Add supplies the Id that links each ThemeFile to this
                    // theme.
                    var ed = session.Add(theme);
                    var cssResult = context.GetCssFileStreams();
                    foreach (var r in cssResult)
                    {
                        session.Add(new ThemeFile()
                        {
                            ThemeId = ed.Id,
                            CssName = r.cssName,
                            Data = r.cssFile.ToArray()
                        });
                    }
                }
                session.ApplyChanges();
                customThemeCache.Clear();
                // The upload context is removed only after a successful commit. When an exception
                // occurs it stays registered under the same session id.
                uploadCustomThemeService.Remove(context);
                return Json(new
                {
                    success = true
                });
            }
            catch (Exception ex)
            {
                return ErrorResult(100003, ex.Message);
            }
        }

        /// <summary>
        /// Streams a theme's variables as a JSON attachment named
        /// "&lt;DisplayName&gt;.themeConfig". An empty or unknown themeId gives 404.
        /// </summary>
        [HttpGet]
        [Route("download/config/{themeId}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public IActionResult DownloadConfig(string themeId,
            [FromServices] IStorageSession session)
        {
            // Sets the download headers on the response. Its EmptyResult return value is ignored
            // by the caller.
            IActionResult DownloadConfigrationAsFile(HttpResponse response, string fileName)
            {
                response.ContentType = "application/octet-stream";

                var contentDisposition = new ContentDispositionHeaderValue("attachment");
                contentDisposition.SetHttpFileName(fileName);
                response.Headers["Content-Disposition"] = contentDisposition.ToString();

                return new EmptyResult();
            }
            if (string.IsNullOrEmpty(themeId))
                return NotFound();
            var origin = session.Query<Theme>().
                Where(p => p.Id == themeId).
                FirstOrDefault();
            if (origin == null)
                return NotFound();
            var data = origin.Value.GetVariables();
            // Headers must be set before anything is written to Response.Body, because headers can
            // no longer change once the body starts to go out.
            DownloadConfigrationAsFile(Response, origin.Value.DisplayName + ".themeConfig");
            // Serialize leaves Response.Body open, and the method then returns EmptyResult so MVC
            // writes nothing more.
            Serialize(data, Response.Body);
            return new EmptyResult();
        }

        /// <summary>
        /// Starts background rebuilds of the given themes through the external designer service and
        /// returns right away. The caller polls Query with the same ids to see the outcome.
        /// </summary>
        [HttpPost("update")]
        public IActionResult Update([FromBody]string[] updateIds, 
                        [FromServices] IConfiguration configuration,
                        [FromServices] IStorageSessionFactory sessionFactory,
                        [FromServices] ICustomThemeCache themeCache, 
                        [FromServices] IUploadCustomThemeService uploadCustomThemeService)
        {
            if (updateIds == null || updateIds.Length == 0)
            {
                return ErrorResult(100013, "updateIds is empty");
            }
            // Base address of the designer service. The relative paths home/build and api/download
            // are resolved against it.
            string url = configuration["ThemeDesigner:Url"];
            if(string.IsNullOrEmpty(url))
            {
                return ErrorResult(100014, "cannot find ThemeDesigner:Url section in configuration");
            }
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // ToList runs the storage query first. The tuple projection is lazy and runs in
                // memory as the foreach goes.
                IEnumerable<(string Id, ThemeVariables Variables)> themes = session.Query<Theme>().
                    Where(p => updateIds.Contains(p.Id)).
                    ToList().
                    Select(p => (p.Id, p.Value.GetVariables()));
                // Redirects are not followed. The infinite timeout removes HttpClient's default
                // limit, so a build request waits as long as the designer takes.
                var handler = new HttpClientHandler()
                {
                    AllowAutoRedirect = false
                };
                var client = new HttpClient(handler);
                client.Timeout = Timeout.InfiniteTimeSpan;
                client.BaseAddress = new Uri(url);
                // The raw text of version.txt is sent to the build and later stored as each
                // theme's PluginVersion.
                string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "version.txt");
                var productVersionStr = global::System.IO.File.ReadAllText(fileName);
                var list = new List<Task>();
                foreach (var theme in themes)
                {
                    // A theme whose earlier update is still running and not completed is skipped,
                    // so two tasks do not work on it at once. A finished or failed context is
                    // reset and reused, and a theme with no context gets a new one.
                    if(uploadCustomThemeService.TryGetUpdateContext(theme.Id, out UpdateThemeContext context))
                    {
                        if(context.State == UpdateThemeState.Running && !context.TaskCompleted)
                        {
                            continue;
                        }
                        context.State = UpdateThemeState.Running;
                        context.TaskCompleted = false;
                    } else
                    {
                        context = new UpdateThemeContext()
                        {
                            Id = theme.Id,
                            State = UpdateThemeState.Running
                        };
                        uploadCustomThemeService.Add(context);
                    }
                    // These values are copied into locals so the task lambda captures this
                    // iteration's id and variables.
                    var id = theme.Id;
                    var variables = theme.Variables;
                    // Starts the work without waiting for it. This request only reports that the
                    // tasks were started.
                    var task = Task.Run(() => UpdateTheme(client, sessionFactory, configuration, id, productVersionStr, variables, uploadCustomThemeService));
                    list.Add(task);
                    // UpdateTheme records Success or Fail itself. This continuation only overrides
                    // the state when the task threw, with code 100019, and it always marks the
                    // context completed so Query can release it.
                    task.ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            context.State = UpdateThemeState.Fail;
                            context.ErrorCode = 100019;
                            context.ErrorContext = new { t.Exception.GetBaseException().Message };
                        }
                        context.TaskCompleted = true;
                        uploadCustomThemeService.Update(context);
                    });
                }
                if(list.Count > 0)
                {
                    // The client is shared by all tasks, so it is disposed only after every task
                    // has ended. The cache is then cleared, and any error during this cleanup is
                    // swallowed.
                    Task.WhenAll(list).ContinueWith(t =>
                    {
                        try
                        {
                            client?.Dispose();
                            client = null;
                            themeCache.Clear();
                        }
                        catch
                        {
                        }
                    });
                }
                return Json(new
                {
                    success = true
                });
            }
        }

        /// <summary>
        /// Returns the update contexts for the given ids and skips ids that have none. When every
        /// returned context is completed, they are all removed, so the next poll returns an empty
        /// list. For example, with A done and B running, both are returned and neither is removed.
        /// </summary>
        [HttpPost("query")]
        [ProducesResponseType(typeof(IEnumerable<UpdateThemeContext>), 200)]
        public IActionResult Query([FromBody]string[] updateIds, [FromServices] IUploadCustomThemeService uploadCustomThemeService)
        {
            var contexts = new List<UpdateThemeContext>();
            foreach(var id in updateIds)
            {
                if(uploadCustomThemeService.TryGetUpdateContext(id, out UpdateThemeContext context))
                {
                    contexts.Add(context);
                }
            }
            // All is true for an empty list, so in that case nothing is removed and an empty array
            // is returned.
            if(contexts.All(r => r.TaskCompleted))
            {
                foreach (var context in contexts)
                {
                    uploadCustomThemeService.Remove(context);
                }
            }

            return Json(contexts);
        }

        /// <summary>
        /// Rebuilds one theme in three steps: POST {version, variables} to home/build to get a new
        /// build id, GET api/download/&lt;id&gt; for the package, then parse it and rewrite the
        /// stored record and CSS files. Failures are recorded with codes: 100015 for a build HTTP
        /// error, 100016 when no build id is returned, 100017 for a download HTTP error, 100018
        /// when the theme has gone, and 100019 for a storage error. Parse failures record the
        /// ThemeException code.
        /// </summary>
        private async Task UpdateTheme(HttpClient client, IStorageSessionFactory sessionFactory,
            IConfiguration configuration, string id, string version, ThemeVariables variables, IUploadCustomThemeService uploadCustomThemeService)
        {
            using (var memory = new MemoryStream())
            {
                Serialize(new
                {
                    version,
                    variables
                }, memory);
                // The stream is rewound after serializing, so StreamContent sends the JSON from
                // its start.
                memory.Position = 0;
                string newThemeId;
                using (var data = new StreamContent(memory))
                {
                    data.Headers.ContentType = new global::System.Net.Http.Headers.MediaTypeHeaderValue("application/json")
                    {
                        CharSet = Encoding.UTF8.WebName
                    };
                    using var request = new HttpRequestMessage(HttpMethod.Post, "home/build")
                    {
                        Content = data
                    };
                    // ResponseHeadersRead returns once the headers arrive, and the body is read
                    // only when the status is successful.
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                    if (response.IsSuccessStatusCode)
                    {
                        var text = await response.Content.ReadAsStringAsync();
                        var obj = JsonConvert.DeserializeObject<BuildResponse>(text);
                        if (!string.IsNullOrEmpty(obj.themeId))
                        {
                            newThemeId = obj.themeId;
                        }
                        else
                        {
                            FailUpdate(uploadCustomThemeService, id, 100016, new { Message = obj.Error?.Message });
                            return;
                        }
                    }
                    else
                    {
                        FailUpdate(uploadCustomThemeService, id, 100015, new { response.StatusCode });
                        return;
                    }
                }
                IUploadThemeContext context = null;
                if (!string.IsNullOrEmpty(newThemeId))
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, "api/download/" + newThemeId);
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                    if (response.IsSuccessStatusCode)
                    {
                        var stream = await response.Content.ReadAsStreamAsync();
                        try
                        {
                            // Only ThemeException is caught here. Any other parse error escapes
                            // the task and is recorded as 100019 by the continuation in Update.
                            context = ParseStream(configuration, stream, uploadCustomThemeService);
                        }
                        catch (ThemeException ex)
                        {
                            FailUpdate(uploadCustomThemeService, id, ex.ErrorCode, ex.Context);
                            return;
                        }
                    }
                    else
                    {
                        FailUpdate(uploadCustomThemeService, id, 100017, new { response.StatusCode });
                        return;
                    }
                }
                if (context != null)
                {
                    try
                    {
                        using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                        {
                            var origin = session.Query<Theme>().
                                Where(p => p.Id == id).
                                FirstOrDefault();
                            if (origin == null)
                            {
                                FailUpdate(uploadCustomThemeService, id, 100018);
                                return;
                            }
                            // The stored version becomes the product version sent to the build.
                            // The variables are left as they were, because they were the input to
                            // the build.
                            origin.Value.PluginVersion = version;
                            var snapshot = context.GetSnapshot();
                            if (snapshot != null)
                            {
                                origin.Value.Snapshot = snapshot.ToArray();
                            }
                            session.Update(origin, ignoreMissing: true);
                            UpdateThemeFiles(session, id, context);
                            session.ApplyChanges();
                            SuccessUpdate(uploadCustomThemeService, id);
                        }
                    }
                    catch (Exception ex)
                    {
                        FailUpdate(uploadCustomThemeService, id, 100019, new { ex.Message });
                    }
                    finally
                    {
                        // The parsed context's contents are cleared whether the storage update
                        // succeeded or failed.
                        context.ClearContents();
                    }
                }
            }
        }
        
        /// <summary>
        /// Reconciles a theme's ThemeFile records with the CSS files in a context by CssName. For
        /// example, with stored a.css and b.css and a package holding a.css and c.css, a.css is
        /// updated, b.css is deleted and c.css is inserted. The caller must call ApplyChanges
        /// afterwards.
        /// </summary>
        private void UpdateThemeFiles(IStorageSession session, string id, IUploadThemeContext context)
        {
            var themeFiles = session.Query<ThemeFile>().
                Where(p => p.Value.ThemeId == id).
                ToList();
            var inserts = new List<ThemeFile>();
            var updates = new List<Envelope<ThemeFile>>();
            var toDeletes = new List<Envelope<ThemeFile>>();
            var usedKeys = new HashSet<string>();
            foreach (var tf in themeFiles)
            {
                if(context.TryGetCssFileStream(tf.Value.CssName, out MemoryStream stream))
                {
                    usedKeys.Add(tf.Value.CssName);
                    tf.Value.Data = stream.ToArray();
                    updates.Add(tf);
                }
                else
                {
                    toDeletes.Add(tf);
                }
            }
            // Names already matched to an existing record are excluded, so only new CSS names
            // become inserts.
            var streams = context.GetCssFileStreams(name => !usedKeys.Contains(name));
            foreach(var stream in streams)
            {
                inserts.Add(new ThemeFile()
                {
                    CssName = stream.cssName,
                    Data = stream.cssFile.ToArray(),
                    ThemeId = id
                });
            }
            if(inserts.Count > 0)
            {
                foreach (var theme in inserts)
                {
                    session.Add(theme);
                }
            }
            if(updates.Count > 0)
            {
                foreach (var theme in updates)
                {
                    session.Update(theme, ignoreMissing: true);
                }
            }
            if (toDeletes.Count > 0)
            {
                foreach (var theme in toDeletes)
                {
                    session.Delete(theme);
                }
            }
        }
        
        /// <summary>
        /// Reads a theme zip package into a new upload context. It requires manifest.txt, checks
        /// the manifest's edition against the product, and copies the optional snapshot.svg and
        /// every .css entry into memory streams. Disposing the archive also closes readStream,
        /// which is why the entries are copied out before this returns.
        /// </summary>
        private IUploadThemeContext ParseStream(IConfiguration configuration, Stream readStream, IUploadCustomThemeService uploadCustomThemeService)
        {
            using (var archive = new ZipArchive(readStream, ZipArchiveMode.Read))
            {
                var manifest = archive.Entries.FirstOrDefault(entry =>
                {
                    // Entries are matched by file name alone, whatever folder they are in. The
                    // match is ordinal and case-sensitive, and the first match wins.
                    return entry.Name.Equals("manifest.txt");
                });
                if (manifest == null)
                {
                    throw new ThemeException()
                    {
                        Result = ErrorResult(100005, "manifest file cannot be found"),
                        ErrorCode = 100005
                    };
                }
                Manifest obj = null;
                using (var stream = manifest.Open())
                {

                    obj = DeserializeStream<Manifest>(stream);
                }
                // A ProductEdition of "zh" in any case expects a manifest edition of CN, and any
                // other ProductEdition expects EN, both compared in upper case. For example, "Zh"
                // with a manifest edition of "cn" passes, while an empty manifest edition always
                // fails.
                if (string.IsNullOrEmpty(obj.Edition) || obj.Edition.ToUpper() != (configuration["ProductEdition"].ToUpper() == "ZH" ? "CN" : "EN"))
                {
                    throw new ThemeException()
                    {
                        Result = ErrorResult(100012, "theme edition does not match the system"),
                        ErrorCode = 100012
                    };
                }
                // The context takes its name, version and variables from the manifest, not from
                // the request.
                var context = uploadCustomThemeService.CreateContext(obj.Name, obj.Version, obj.ThemeVariables);
                var snapshot = archive.Entries.FirstOrDefault(entry =>
                {
                    return entry.Name.Equals("snapshot.svg");
                });
                if (snapshot != null)
                {
                    // The capacity comes from the entry's uncompressed length.
                    var svgStream = new MemoryStream((int)snapshot.Length);
                    using (var stream = snapshot.Open())
                    {

                        stream.CopyTo(svgStream);
                        // The stream is rewound so whoever reads the snapshot starts at its first
                        // byte.
                        svgStream.Position = 0;
                    }
                    context.SetSnapshot(svgStream);
                }
                // Matching uses file names ending in ".css" in any folder, and each one is stored
                // under its bare file name.
                var cssFiles = archive.Entries.Where(p => p.Name.EndsWith(".css"));
                foreach (var entry in cssFiles)
                {
                    var cssStream = new MemoryStream((int)entry.Length);
                    using (var stream = entry.Open())
                    {
                        stream.CopyTo(cssStream);
                        cssStream.Position = 0;
                    }
                    context.AddCssFileStream(entry.Name, cssStream);
                }
                return context;
            }
        }

        /// <summary>
        /// Marks the tracked update as Success. It does nothing if the id no longer has a context.
        /// </summary>
        private void SuccessUpdate(IUploadCustomThemeService uploadCustomThemeService, string id)
        {
            if(uploadCustomThemeService.TryGetUpdateContext(id, out UpdateThemeContext context))
            {
                context.State = UpdateThemeState.Success;
                uploadCustomThemeService.Update(context);
            }
        }

        /// <summary>
        /// Records a failure code and optional detail on the tracked update. It does nothing if the
        /// id no longer has a context.
        /// </summary>
        private void FailUpdate(IUploadCustomThemeService uploadCustomThemeService, string id, int errorCode, object context = null)
        {
            if (uploadCustomThemeService.TryGetUpdateContext(id, out UpdateThemeContext updateContext))
            {
                updateContext.State = UpdateThemeState.Fail;
                updateContext.ErrorCode = errorCode;
                updateContext.ErrorContext = context;
                uploadCustomThemeService.Update(updateContext);
            }
        }

        /// <summary>
        /// Deserializes JSON from a stream with Newtonsoft defaults. Disposing the reader also
        /// closes the given stream.
        /// </summary>
        private T DeserializeStream<T>(Stream stream)
        {
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(stream))
            {
                using (var reader = new JsonTextReader(sr))
                {
                    return serializer.Deserialize<T>(reader);
                }
            }
        }

        /// <summary>
        /// Writes value as JSON with the default buffer size and leaves s open, so the response
        /// body or memory stream can still be used afterwards. Flushing pushes all buffered text
        /// into s before the writers are disposed.
        /// </summary>
        private void Serialize<T>(T value, Stream s)
        {
            using (var writer = new StreamWriter(s, null, -1, true))
            {
                using (var jsonWriter = new JsonTextWriter(writer))
                {
                    var ser = new JsonSerializer();
                    ser.Serialize(jsonWriter, value);
                    jsonWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Every API error is a normal JSON response shaped like {success:false, error:{code,
        /// message, context}}, so clients must check success and not the HTTP status.
        /// </summary>
        private IActionResult ErrorResult(int code, string message, object context = null)
        {
            return Json(new
            {
                success = false,
                error = new
                {
                    code,
                    message,
                    context
                }
            });
        }


        /// <summary>
        /// Shape of manifest.txt. Newtonsoft matches property names case-insensitively by default,
        /// and Edition must be CN or EN to pass ParseStream.
        /// </summary>
        class Manifest
        {
            public string Name { get; set; }
            public string Version { get; set; }
            public ThemeVariables ThemeVariables { get; set; }
            public string Edition { get; set; }
        }

        /// <summary>
        /// Reply from the designer's build call. A non-empty themeId means success, otherwise
        /// Error.Message is recorded with code 100016.
        /// </summary>
        class BuildResponse
        {
            public BuildError Error { get; set; }
            public string themeId { get; set; }
        }

        class BuildError
        {
            public string Message { get; set; }
        }

        /// <summary>
        /// Carries a parse failure out of ParseStream. Upload returns Result and UpdateTheme
        /// records ErrorCode and Context. ParseStream sets only Result and ErrorCode, so Context
        /// reaches the update record as null.
        /// </summary>
        class ThemeException : Exception
        {
            public IActionResult Result { get; set; }
            public int ErrorCode { get; set; }
            public object Context { get; set; }
        }
    }
}
