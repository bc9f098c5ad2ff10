/*
 * Supplies font collections to the reporting engine, combining fonts stored on a backend server
 * with fonts registered from local folders. The manager builds one local factory from
 * configuration when it is constructed. It shares that factory and the memory cache with each
 * per-request server factory it creates. The server factory recognises families prefixed
 * "server-font-" and maps them to a document id through the request's document references. It then
 * downloads the font, following a JSON url indirection when the server answers with JSON, and
 * falls back to the local factory when the family is not a server font or the download fails. The
 * local factory resolves families through configured substitutes and fallback names against fonts
 * registered from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GrapeCity.ActiveReports.Drawing.Core;
using Grapecity.Enterprise.WorkerApp;
using System.Threading.Tasks;
using System.IO;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Drawing;
using System.Runtime.InteropServices;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    /// <summary>
    /// Holds one local factory per manager instance and creates a new server-aware factory on each
    /// call to MakeBelrovanFontsFactory.
    /// </summary>
    public class BelrovanFontsFactoryManager : IFontsFactoryManager
    {
        /// <summary>
        /// GetOriginalName matches this prefix case-insensitively.
        /// </summary>
        private static readonly string _originalNamePrefix = "ORIGINAL_NAME=";
        private readonly IFontsFactory _defaultFontsFactory;
        private readonly IMemoryCache _cache;

        public BelrovanFontsFactoryManager(IConfiguration config, IMemoryCache cache, ILogger logger)
        {
            // The local factory is built here once from the "FontsFactorySettings" configuration
            // section, so folder scanning and font registration happen when the manager is
            // constructed, not per request.
            _defaultFontsFactory = BelrovanLocalFontsFactory.MakeBelrovanFontsFactory(config, logger);
            _cache = cache;
        }

        /// <summary>
        /// Each call returns a fresh factory bound to one server and one request's document
        /// references, while the local factory and cache are shared by all of them. A null
        /// documentReferences is rejected by the factory's constructor.
        /// </summary>
        public IFontsFactory MakeBelrovanFontsFactory(IBackendServer server, List<DocumentReference> documentReferences)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            return new BelrovanServerFontsFactory(_defaultFontsFactory, _cache, server, documentReferences);
        }

        /// <summary>
        /// Works out where a font's bytes live. For a docType ending in "webfont", the server's
        /// font resource is read as JSON and its "url" is returned. For any other type, contentUrl
        /// is returned as given and no request is made.
        /// </summary>
        public static async Task<Uri> MakeFontUriAsync(IBackendServer server, Uri contentUrl, string docId, string docType)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            Uri resultUrl;

            if (docType.EndsWith("webfont"))
            {
                // The IBackendServer resolves the relative path, and a non-success status throws
                // before any JSON is read.
                using (var response = await server.Get(new Uri("/api/resources/fonts/" + docId, UriKind.Relative)))
                {
                    response.EnsureSuccessStatusCode();
                    var requestUri = await DeserializeWebFontAsync(response.Content);
                    resultUrl = requestUri;
                }
            }
            else
            {
                resultUrl = contentUrl;
            }

            return resultUrl;
        }

        /// <summary>
        /// For example, "ORIGINAL_NAME=Arial" and "original_name=Arial" both give "Arial". Null,
        /// empty, or a string without the prefix gives an empty string.
        /// </summary>
        public static string GetOriginalName(string meta)
        {
            if (string.IsNullOrEmpty(meta))
            {
                return string.Empty;
            }

            if (!meta.StartsWith(_originalNamePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }

            return meta.Substring(_originalNamePrefix.Length);
        }

        /// <summary>
        /// Per-request factory that serves server-stored fonts and hands every other family to the
        /// shared local factory.
        /// </summary>
        private class BelrovanServerFontsFactory : IFontsFactory
        {
            private readonly IMemoryCache _cache;
            private readonly IFontsFactory _defaultFontsFactory;
            private readonly IBackendServer _server;
            private readonly List<DocumentReference> _documentReferences;
            /// <summary>
            /// Families starting with this prefix, in any case, name server fonts, and all others
            /// go straight to the local factory.
            /// </summary>
            private readonly string _fontPrefix = "server-font-";

            public BelrovanServerFontsFactory(IFontsFactory defaultFontsFactory, IMemoryCache cache, IBackendServer server, List<DocumentReference> documentReferences)
            {
                _defaultFontsFactory = defaultFontsFactory ?? throw new ArgumentNullException(nameof(defaultFontsFactory));
                _server = server ?? throw new ArgumentNullException(nameof(server));
                _documentReferences = documentReferences ?? throw new ArgumentNullException(nameof(documentReferences));
                _cache = cache;
            }

            public FontCollection GetFonts(FontInfo fontInfo)
            {
                string docId = null;
                // docId stays null for ordinary family names, and that null is still part of the
                // cache key.
                if (fontInfo.Family.StartsWith(_fontPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    var fontId = fontInfo.Family.Substring(_fontPrefix.Length);
                    docId = _documentReferences.Find(r => string.Equals(r.ResourceName, "server:///" + fontId, StringComparison.InvariantCultureIgnoreCase))?.DocumentId ?? fontId;
                }
                // Results are cached per FontInfo, server URL and resolved server font document
                // with a three-minute sliding expiry, so repeated lookups of the same family,
                // weight and style skip both the server round trip and the local search.
                return _cache.GetOrCreate((fontInfo, _server.Url, docId), (entry) =>
                {
                    entry.SlidingExpiration = TimeSpan.FromMinutes(3);
                    if (docId != null)
                    {
                        // Waits synchronously on the download inside the cache delegate, because
                        // GetOrCreate needs a synchronous result.
                        var serverFont = GetServerFontAsync(docId).Result;
                        if (serverFont is not null)
                        {
                            var fonts = new FontCollection();
                            fonts.Add(serverFont);
                            // The server font is both the primary font and its own fallback entry.
                            fonts.AppendFallbackFonts(serverFont);

                            return fonts;
                        }
                    }

                    // This is reached for non-server families and when the download returned null.
                    // The result is cached under the same key, so a failed download is not retried
                    // until the entry expires.
                    return _defaultFontsFactory.GetFonts(fontInfo);

                });
            }

            /// <summary>
            /// Downloads one font resource and returns null on any exception, such as a network
            /// error, non-success status, bad JSON or unreadable font data, so the caller can fall
            /// back to local fonts.
            /// </summary>
            private async Task<Font> GetServerFontAsync(string id)
            {
                try
                {
                    using (var response = await _server.Get(new Uri("/api/resources/fonts/" + id, UriKind.Relative)))
                    {
                        response.EnsureSuccessStatusCode();

                        // A JSON response is a web-font descriptor whose "url" points at the
                        // actual font file, so a second request is made. Any other media type is
                        // treated as the font bytes themselves.
                        if (response.Content.Headers.ContentType.MediaType == "application/json")
                        {
                            var requestUri = await DeserializeWebFontAsync(response.Content);

                            using (var responseWebFont = await _server.Get(requestUri))
                            {
                                responseWebFont.EnsureSuccessStatusCode();

                                using (var ms = new MemoryStream())
                                {
                                    using (var dataStream = await responseWebFont.Content.ReadAsStreamAsync())
                                    {
                                        dataStream.CopyTo(ms);
                                        // The stream is buffered into memory because
                                        // Font.FromArray takes a byte array.
                                        return Font.FromArray(ms.ToArray());
                                    }
                                }
                            }
                        }
                        else
                        {
                            using (var ms = new MemoryStream())
                            {
                                using (var dataStream = await response.Content.ReadAsStreamAsync())
                                {
                                    dataStream.CopyTo(ms);
                                    return Font.FromArray(ms.ToArray());
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// These are default serializer options, so property matching relies on the
        /// JsonPropertyName attribute on WebFontContract.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions();

        internal class WebFontContract
        {
            [JsonPropertyName("url")]
            public Uri Url { get; set; }
        }

        /// <summary>
        /// MakeFontUriAsync and GetServerFontAsync both use this method, which reads the body as an
        /// object with a "url" property and returns that value.
        /// </summary>
        private static async Task<Uri> DeserializeWebFontAsync(HttpContent content)
        {
            using (var dataStream = await content.ReadAsStreamAsync())
            {
                var response = await JsonSerializer.DeserializeAsync<WebFontContract>(dataStream, Options);
                return response.Url;
            }
        }

        /// <summary>
        /// Resolves fonts from families registered from disk, applying configured substitutes and
        /// fallback names.
        /// </summary>
        private class BelrovanLocalFontsFactory : IFontsFactory
        {
            private static readonly string _configPath = "FontsFactorySettings";
            private static readonly IEnumerable<string> _defaultFallbackFonts;
            private static readonly string _defaultFontsPath;
            private readonly FontCollection _systemFonts;
            private readonly IEnumerable<string> _fallbackFonts;
            private readonly Dictionary<string, string> _substitutes;
            private readonly ILogger _logger;

            public static IFontsFactory MakeBelrovanFontsFactory(IConfiguration config, ILogger logger)
            {
                if (config == null)
                {
                    throw new ArgumentNullException(nameof(config));
                }

                if (logger == null)
                {
                    throw new ArgumentNullException(nameof(logger));
                }

                // Without this section, default settings are used. Folders are null, so the OS
                // fonts folder is scanned, and fallbacks and substitutes are null, so the
                // constructor applies its defaults.
                if (!(config.GetSection(_configPath)?.Exists() ?? false))
                {
                    return new BelrovanLocalFontsFactory(new FontsFactorySettings(), logger);
                }

                // Binding goes through the contract type, and ToFontsFactorySettings drops folders
                // that do not exist on disk.
                var fontsFactorySettingsContract = config.GetSection(_configPath).Get<FontsFactorySettingsContract>();

                return new BelrovanLocalFontsFactory((fontsFactorySettingsContract).ToFontsFactorySettings(), logger);
            }

            /// <summary>
            /// Runs once per process. Windows gets two named fallback families and other platforms
            /// get none, and the fonts folder comes from the OS special folder.
            /// </summary>
            static BelrovanLocalFontsFactory()
            {
                bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
                _defaultFallbackFonts = isWindows ? new[] { "Microsoft Sans Serif", "MS UI Gothic" } : Array.Empty<string>();

                _defaultFontsPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (string.IsNullOrEmpty(_defaultFontsPath) && isWindows)
                {
                    // Value of the parameter Environment.SpecialFolder.Fonts is empty in windows docker container
                    _defaultFontsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts");
                }
            }
            private BelrovanLocalFontsFactory(FontsFactorySettings fontsFactorySettings, ILogger logger)
            {
                if (fontsFactorySettings == null)
                {
                    throw new ArgumentNullException(nameof(fontsFactorySettings));
                }

                _logger = logger ?? throw new ArgumentNullException(nameof(logger));

                // A configured fallback list, even an empty one, replaces the platform defaults,
                // which are used only when the list is missing.
                _fallbackFonts = fontsFactorySettings.FallbackFonts ?? _defaultFallbackFonts;
                _substitutes = fontsFactorySettings.Substitutes ?? new Dictionary<string, string>();

                _logger.LogInformation("Init a fallback fonts " + string.Join(", ", _fallbackFonts.ToArray()));

                _systemFonts = new FontCollection();
                // Any failure while enumerating or registering folders is swallowed. Fonts
                // registered before the failure stay in the collection, and the factory works with
                // what it has.
                try
                {
                    // When no folders are configured, the OS fonts folder is scanned instead. A
                    // recursive entry registers every subdirectory at any depth as well as the
                    // folder itself.
                    var folders = fontsFactorySettings.Folders?.Any() == true ?
                        fontsFactorySettings.Folders.SelectMany(f =>
                        {
                            if (!f.Recurse)
                            {
                                return new[] { f.Path };
                            }

                            // Problem: The recurse option doesn't select the parent path.
                            // Solution: Use 'Append' method to add parent path later.
                            // Result: Both the children and parent folders are loaded.
                            return Directory.EnumerateDirectories(f.Path, "*", SearchOption.AllDirectories).Append(f.Path);
                        }) : new List<string> { _defaultFontsPath };

                    foreach (var folder in folders)
                    {
                        _systemFonts.RegisterDirectory(folder, true);
                    }
                }
                catch { } // ignore

                // Logs every registered font once, at construction.
                foreach (var f in _systemFonts)
                {
                    logger.LogInformation($"Init a font named \"{f.FullFontName}\"");
                }
            }

            /// <summary>
            /// Builds the result from at most one match for the requested family plus at most one
            /// match per fallback name, in fallback order.
            /// </summary>
            FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
            {
                var fonts = new List<Font>();
                // Any weight whose numeric value is at least SemiBold's is looked up as bold, and
                // only the Italic style is looked up as italic.
                var weight = (int)fontInfo.Weight >= (int)GrapeCity.ActiveReports.Drawing.FontWeight.SemiBold;
                var italic = fontInfo.Style == GrapeCity.ActiveReports.Drawing.FontStyle.Italic;
                Font font = null;

                // If the family is a key in the substitutes dictionary, its mapped name is
                // searched instead. For example, with {"Foo":"Bar"}, a request for "Foo" searches
                // for "Bar".
                font = _systemFonts.FindFamilyName(_substitutes.ContainsKey(fontInfo.Family) ? _substitutes[fontInfo.Family] : fontInfo.Family, weight, italic);
                if (font is not null)
                {
                    fonts.Add(font);
                }

                foreach (var fallbackName in _fallbackFonts)
                {
                    font = _systemFonts.FindFamilyName(fallbackName, weight, italic);
                    if (font is not null)
                    {
                        fonts.Add(font);
                    }
                }

                var fontCollection = new FontCollection();
                // The first font found becomes the primary font. That is the requested family if
                // it matched, otherwise the first matching fallback.
                if (fonts.Count > 0)
                {
                    fontCollection.Add(fonts[0]);
                }

                // Every font found, including the primary, is appended as a fallback, and if
                // nothing matched the collection stays empty.
                fontCollection.AppendFallbackFonts(fonts.ToArray());

                _logger.LogInformation($"Get font by name {fontInfo.Family}, found \"{string.Join(", ", fontCollection.Select(f => f.FullFontName).ToArray())}\"");
                _logger.LogInformation("Fallback font \"" + string.Join(", ", fontCollection.GetFallbackFonts().Select(f => f.FullFontName)) + "\"");

                return fontCollection;
            }
        }
    }
}
