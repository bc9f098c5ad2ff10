/*
 * Turns an exported zip archive into imported documents and system settings. A parse step reads
 * the archive and checks that its manifest matches the files in it. It can give documents new ids,
 * prefix or suffix their titles, and grant a share role read access. It patches document contents
 * to match, and then keeps every attachment either in memory or, for multiple servers, in the
 * distributed cache under session keys. ProcessCore runs the import itself: plugins first decide
 * whether each document replaces or reuses an existing one, then settings are imported with the
 * documents they reference, and then every remaining reference tree is imported depth first. Each
 * result is recorded once, and in multiple-server mode progress is mirrored to the cache so other
 * servers can follow it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Services.DistributedCache.Redis;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using StorageImportContext = Grapecity.Enterprise.Server.Storage.ImportContext;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Grapecity.Enterprise.Server;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Distributed;

namespace Grapecity.Enterprise.Server.Services.ImportExportService;

/// <summary>
/// Stateless between calls apart from injected services, so one instance can serve many import
/// sessions; every per-import value lives in the context objects it builds and in ProcessCore's
/// locals.
/// </summary>
public class ImportService : IImportService
{
    /// <summary>
    /// Matches either a 24-hex-digit id or a GUID with or without hyphens, case-insensitively; the
    /// lookarounds refuse matches glued to further hex digits, so a 25-digit hex run is left whole
    /// instead of yielding a 24-digit id. PatchOtherStream uses it to swap old ids for new ones
    /// inside document text.
    /// </summary>
    private static readonly Regex documentIdRegex =
        new Regex(@"(?<![0-9a-f])([0-9a-f]{24}|[0-9a-f]{8}-?([0-9a-f]{4}-?){3}[0-9a-f]{12})(?![0-9a-f])", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Document types that also need a licensed plugin for a second type before they can be
    /// imported: "smdsc" needs an "rdl" plugin and "geoJson" a "dbd" plugin. Keys compare
    /// case-insensitively. CheckAssociatedPlugin reads it.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> _licensedLink = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"smdsc", "rdl"},
        {"geoJson", "dbd"},
    };

    private readonly IConfiguration _configuration;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IStorageSessionFactory _sessionFactory;

    /// <summary>
    /// Passed into every import context so plugins and ReplaceWithNewId can reach the registered
    /// resource services.
    /// </summary>
    private readonly ResourceLocator _resourceLocator;

    /// <summary>
    /// Created only when the multiple-server setting is true; otherwise it stays null. ProcessCore
    /// touches it only behind its own multipleServers check, and ParseImportStreamAsync and
    /// BuildImportContextAsync use it directly.
    /// </summary>
    private readonly RedisDistributedCacheService _redisCacheService;
    /// <summary>
    /// Splits a thumbnail reference of the form
    /// "$$Resource/&lt;type&gt;/&lt;id&gt;.&lt;module&gt;": id stops at the first dot and module
    /// takes everything after it. For "$$Resource/Image/abc.png" the groups are "Image", "abc" and
    /// "png". The pattern is not anchored, so it may match inside a longer string.
    /// </summary>
    private static readonly Regex resourceUrl = new Regex(@"\$\$Resource/(?<resourceType>[^/]*)/(?<id>[^\.]*)\.(?<module>.*)", RegexOptions.Compiled);

    /// <summary>
    /// Delegate bound once, through reflection, to a non-public instance method of ServerPlugin
    /// that takes a StorageImportContext. ProcessCore calls it to add self references and
    /// references that close a cycle after a document has been imported. If that method cannot be
    /// found, GetMethod yields null and type initialization fails.
    /// </summary>
    private static Action<ServerPlugin, StorageImportContext> AddDocumentReference = typeof(ServerPlugin).GetMethod("AddDocumentReference", BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate(typeof(Action<ServerPlugin, StorageImportContext>)) as Action<ServerPlugin, StorageImportContext>;

    public ImportService(
        IConfiguration configuration,
        IServiceScopeFactory serviceScopeFactory,
        IStorageSessionFactory sessionFactory,
        ResourceLocator resourceLocator)
    {
        _configuration = configuration;
        _serviceScopeFactory = serviceScopeFactory;
        _sessionFactory = sessionFactory;
        _resourceLocator = resourceLocator;

        // Multiple-server mode needs the setting to parse as the boolean true; a missing or
        // unparsable value leaves the cache service null.
        if (bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var multipleServers) && multipleServers)
            _redisCacheService = RedisDistributedCacheService.FromConfiguration(configuration);
    }

    /// <summary>
    /// Single-server path: the whole import is parsed into memory and returned as one context whose
    /// ImportFunc is ProcessCore. documentIds holds the archive ids of non-reserved documents and
    /// settingIds holds the settings that carry a stream; both come back before any id
    /// regeneration, so callers still see the archive's own ids.
    /// </summary>
    public ImportContext ParseImportStream(Stream sourceStream,
        out string[] documentIds, out string[] settingIds,
        ImportOptions options = null)
    {
        // Options are checked and normalized before the archive is opened, so a bad provider,
        // share type or prefix fails fast. The checks also change patch provider names in place.
        CheckOptions(options);

        // ZipArchive closes the source stream when it is disposed, because leaveOpen is not
        // passed. That is why every needed entry is copied into a MemoryStream before the method
        // returns.
        using var zipArchive = new ZipArchive(sourceStream, ZipArchiveMode.Read);
        // The manifest is the first entry whose name merely contains the marker text, so it can
        // sit in any folder of the archive.
        var manifestFile = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Contains("export.manifest"));
        if (manifestFile == null)
        {
            throw new ImportServiceException(new ImportError()
            {
                ErrorCode = 100002,
                ErrorText = "manifest file cannot be found"
            });
        }

        Manifest manifest = null;
        using (var stream = manifestFile.Open())
        {
            manifest = ParseManifest(stream);
        }

        // File names are compared without their extensions across all entries, resources included.
        // "a.json" and "a.bin" therefore collide, which the id-keyed dictionary below could not
        // hold.
        if (ContainsDuplicates(zipArchive.Entries.Select(entry => Path.GetFileNameWithoutExtension(entry.Name))))
        {
            throw new ImportServiceException(new ImportError()
            {
                ErrorCode = 100011,
                ErrorText = "An attachment with the same name exists"
            });
        }

        var entries = new Dictionary<string, ZipArchiveEntry>();
        var docResources = new Dictionary<string, ZipArchiveEntry>();
        foreach (var entry in zipArchive.Entries)
        {
            // Entries whose path begins with "$$" are document resources. They are keyed by their
            // full file name, such as "abc.png", which is the "id.module" key that AddResource
            // looks up.
            if (entry.FullName.StartsWith("$$")) // resource
            {
                docResources.Add(entry.Name, entry);
                continue;
            }
            // Every other entry is keyed by its file name stem, which is expected to be a manifest
            // document or setting id.
            var id = Path.GetFileNameWithoutExtension(entry.Name);

            entries.Add(id, entry);
        }

        // This call may rewrite manifest.Docs with new ids and titles, so the context below must
        // read the manifest only after it.
        var (documentIdArray, settingIdArray) = CheckZipArchiveValid(manifest, entries.Keys.ToArray(), options,
            out Dictionary<string, string> idMap,
            out var nameMap);
        documentIds = documentIdArray;
        settingIds = settingIdArray;

        var context = new ImportContext()
        {
            Refs = manifest.Refs,
            Docs = manifest.Docs,
            Sets = manifest.Sets,
            Status = ImportStatus.Uploaded,
            SettingStatus = ImportStatus.Uploaded,
            SessionFactory = _sessionFactory,
            ServiceScopeFactory = _serviceScopeFactory,

            ResourceLocator = _resourceLocator,
            ImportFunc = ProcessCore,
        };

        // docMap is built after the pipeline has run, so its keys are the new ids. That is why the
        // lookup below uses attachmentKey and not the archive key.
        var needPatch = NeedPatchContent(options);
        var docMap = manifest.Docs.ToDictionary(p => p.Id);
        foreach (var key in documentIds.Concat(settingIds))
        {
            // Every key exists here: CheckZipArchiveValid has already thrown for any document or
            // stream-carrying setting without an entry.
            var entry = entries[key];
            var ms = new MemoryStream((int)entry.Length);
            using (var stream = entries[key].Open())
            {
                stream.CopyTo(ms);
                ms.Position = 0;
            }

            // Archive entries carry the old ids. With GenerateNewId, idMap maps old to new, so the
            // attachment is stored under the same id the rewritten manifest now uses.
            var attachmentKey = key;
            if (idMap?.Count > 0 && idMap.TryGetValue(key, out var id))
            {
                attachmentKey = id;
            }

            if (needPatch && docMap.TryGetValue(attachmentKey, out var doc))
            {
                // PatchStream may dispose the stream it is given and return a new one, so ms must
                // be reassigned.
                ms = PatchStream(doc, ms, options, idMap, nameMap);
            }

            context.Attachment.Add(attachmentKey, ms);
        }

        // Resources are copied byte for byte; they are never patched.
        foreach (var key in docResources)
        {
            var ms = new MemoryStream((int)key.Value.Length);
            using (var stream = key.Value.Open())
            {
                stream.CopyTo(ms);
                ms.Position = 0;
            }

            context.DocumentResource.Add(key.Key, ms);
        }
        return context;
    }



    /// <summary>
    /// Multiple-server variant of ParseImportStream. It runs the same checks, but each attachment
    /// and resource goes to the distributed cache under a key built from the session id. The
    /// serialized context is stored under the session id itself, so any server can rebuild it with
    /// BuildImportContextAsync. It uses the cache service without checking for null, so it depends
    /// on multiple-server mode.
    /// </summary>
    public async Task<ImportContext2> ParseImportStreamAsync(
        string sessionId, Stream sourceStream, ImportOptions options = null)
    {
        CheckOptions(options);

        using (var zipArchive = new ZipArchive(sourceStream, ZipArchiveMode.Read))
        {

            var manifestFile = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Contains("export.manifest"));
            if (manifestFile == null)
            {
                throw new ImportServiceException(new ImportError()
                {
                    ErrorCode = 100002,
                    ErrorText = "manifest file cannot be found"
                });
            }

            Manifest manifest = null;
            using (var stream = manifestFile.Open())
            {
                manifest = ParseManifest(stream);
            }

            if (ContainsDuplicates(zipArchive.Entries.Select(entry => Path.GetFileNameWithoutExtension(entry.Name))))
            {
                throw new ImportServiceException(new ImportError()
                {
                    ErrorCode = 100011,
                    ErrorText = "An attachment with the same name exists"
                });
            }

            var entries = new Dictionary<string, ZipArchiveEntry>();
            var docResources = new Dictionary<string, ZipArchiveEntry>();
            foreach (var entry in zipArchive.Entries)
            {
                if (entry.FullName.StartsWith("$$")) // resource
                {
                    docResources.Add(entry.Name, entry);
                    continue;
                }

                var id = Path.GetFileNameWithoutExtension(entry.Name);

                entries.Add(id, entry);
            }

            var (documentIds, settingIds) = CheckZipArchiveValid(manifest, entries.Keys.ToArray(), options,
                out Dictionary<string, string> idMap,
                out var nameMap);

            var context = new ImportContext2()
            {
                Refs = manifest.Refs,
                Docs = manifest.Docs,
                Sets = manifest.Sets,
                Status = ImportStatus.Uploaded,
                SettingStatus = ImportStatus.Uploaded,
            };
            var needPatch = NeedPatchContent(options);
            var docMap = manifest.Docs.ToDictionary(p => p.Id);
            foreach (var key in documentIds.Concat(settingIds))
            {
                var entry = entries[key];
                var ms = new MemoryStream((int)entry.Length);
                using (var stream = entries[key].Open())
                {
                    stream.CopyTo(ms);
                    ms.Position = 0;
                }

                var attachmentKey = key;
                if (idMap?.Count > 0 && idMap.TryGetValue(key, out var id))
                {
                    attachmentKey = id;
                }
                if (needPatch && docMap.TryGetValue(attachmentKey, out var doc))
                {
                    ms = PatchStream(doc, ms, options, idMap, nameMap);
                }
                // FillDocumentsAsync later takes the id back as the last underscore-separated part
                // of this key.
                var redisKey = ImportExportUtils.AttachmentKey(sessionId, attachmentKey);
                // Every cached item expires one hour after it is written, according to
                // DefaultCacheOptions.
                await _redisCacheService.SetStreamAsync(redisKey, ms, DefaultCacheOptions);
                context.Attachments.Add(redisKey);
            }

            foreach (var docResource in docResources)
            {
                var ms = new MemoryStream((int)docResource.Value.Length);
                using (var stream = docResource.Value.Open())
                {
                    stream.CopyTo(ms);
                    ms.Position = 0;
                }
                var redisKey = ImportExportUtils.ResourceKey(sessionId, docResource.Key);
                await _redisCacheService.SetStreamAsync(redisKey, ms, DefaultCacheOptions);
                context.DocumentResources.Add(redisKey);
            }

            // The context is written after every attachment and resource, so a server that finds
            // the context can fetch each key it lists, as long as none has expired.
            await _redisCacheService.SetAsync(sessionId, context.ToByteArray(), DefaultCacheOptions);

            return context;

        }
    }

    /// <summary>
    /// Rebuilds an in-memory ImportContext from a cached ImportContext2. The services and
    /// ProcessCore are attached here because the cached form does not carry them. Attachment and
    /// resource streams are then reloaded from the cache.
    /// </summary>
    public async Task<ImportContext> BuildImportContextAsync(ImportContext2 context)
    {

        var importContext = context.ToImportContext();
        importContext.SessionFactory = _sessionFactory;
        importContext.ServiceScopeFactory = _serviceScopeFactory;
        importContext.ResourceLocator = _resourceLocator;
        importContext.ImportFunc = ProcessCore;
        await FillDocumentsAsync(importContext.Attachment, context.Attachments);
        await FillDocumentsAsync(importContext.DocumentResource, context.DocumentResources);
        return importContext;
    }
    /// <summary>
    /// Loads each cached stream into a fresh MemoryStream keyed by the last underscore-separated
    /// part of its key; a key ending in "_doc42" loads under "doc42". Keys with no such part, or
    /// whose stream has expired or gone, are skipped silently. A repeated id makes Add throw.
    /// </summary>
    private async Task FillDocumentsAsync(Dictionary<string, MemoryStream> docs, IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            var id = key.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (string.IsNullOrEmpty(id)) continue;
            using (var stream = await _redisCacheService.GetStreamAsync(key))
            {
                if (stream == null) continue;
                // Copied because the cached stream is disposed when this using block ends; the
                // copy is rewound so the importer reads it from the start.
                var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                ms.Seek(0, SeekOrigin.Begin);
                docs.Add(id, ms);
            }
        }
    }
    #region Private Function

    /// <summary>
    /// Null options skip every check. Otherwise it does three things: patch provider names are
    /// checked and swapped for the loaded provider's exact spelling, share types must be known
    /// names, and any prefix or suffix must itself be a valid document name.
    /// </summary>
    private void CheckOptions(ImportOptions options)
    {
        if (options == null) return;
        if (options.Patchs != null)
        {
            foreach (var p in options.Patchs)
            {
                // Throws for a rejected provider. When a matching non-system provider is loaded,
                // its spelling replaces the one given: a patch naming "mysql" against a loaded
                // "MySql" ends up as "MySql".
                CheckDataSourceProvider(p.Provider, options.LoadedDataProviders, out var provider);
                if (!string.IsNullOrEmpty(provider))
                {
                    p.Provider = provider;
                }
            }
        }

        if (options.Share != null)
        {
            // Only these four friendly names are accepted, compared case-insensitively; any other
            // name throws. The mapped values are not used here; ProcessDocmentPipeline maps the
            // same names to document types.
            Dictionary<string, string> allowed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"report","rdl"},
                {"dashboard","dbd"},
                {"dataset","dataset"},
                {"datasource","dsc"},
            };
            foreach (var type in options.Share.Types ?? Array.Empty<string>())
            {
                if (!allowed.TryGetValue(type, out var actual))
                {
                    throw new NotSupportedShareDocumentTypeException(type);
                }
            }
        }

        // An empty prefix or suffix means no change and is not validated.
        if (!string.IsNullOrEmpty(options.DocPrefix) && !IsValidDocumentName(options.DocPrefix))
        {
            throw new InvalidDocumentPrefixOrSuffixException(options.DocPrefix);
        }

        if (!string.IsNullOrEmpty(options.DocSuffix) && !IsValidDocumentName(options.DocSuffix))
        {
            throw new InvalidDocumentPrefixOrSuffixException(options.DocSuffix);
        }
    }

    /// <summary>
    /// Decides which providers are refused. With loaded providers, those in the File category are
    /// refused, and the canonical name is looked up among non-system providers only. With none
    /// loaded, a fixed list of four file-based names is refused and no canonical name is found.
    /// Comparison is case-insensitive, so "CSV" is refused like "csv".
    /// </summary>
    private void CheckDataSourceProvider(string provider, DataProvider[] loaded, out string actualProviderName)
    {
        actualProviderName = null;

        string[] rejected = null;
        if (loaded != null && loaded.Length > 0)
        {
            rejected = loaded.Where(p => p.Category == ProviderCategory.File).Select(p => p.Name).ToArray();
            var actual = loaded.Where(p => p.Category != ProviderCategory.System).FirstOrDefault(p => p.Name.Equals(provider, StringComparison.OrdinalIgnoreCase));
            actualProviderName = actual?.Name;
        }
        else
        {
            rejected = new string[] { "excel", "csv", "json", "xml" };
        }

        if (rejected.Contains(provider, StringComparer.OrdinalIgnoreCase))
        {
            throw new NotSupportedDataSourceTypeException(provider);
        }
    }

    /// <summary>
    /// Whitespace-only names fail before the pattern is tried.
    /// </summary>
    private bool IsValidDocumentName(string name)
    {
        return !string.IsNullOrWhiteSpace(name) && _validDocumentNameRegex.IsMatch(name);
    }

    /// <summary>
    /// Accepts one or more characters that do not start with a dot and contain none of \ &lt; &gt;
    /// : ? / | * or a double quote. "Q1 report" passes, while ".bak" and "a/b" fail.
    /// </summary>
    private static readonly Regex _validDocumentNameRegex = new(@"^(?!\.)((?!(\\|<|>|:|\?|\/|\||\*|\"")).)+$", RegexOptions.Compiled);

    /// <summary>
    /// True only when ids are regenerated or at least one patch is given; title-only options leave
    /// contents untouched here.
    /// </summary>
    private bool NeedPatchContent(ImportOptions options)
        => options != null && (options.GenerateNewId || (options.Patchs?.Length ?? 0) != 0);

    /// <summary>
    /// Only dataset, report, data source and dashboard contents are rewritten; any other type is
    /// returned as is. Data sources receive connection patches; the other three receive id and name
    /// rewriting. The original title is used because the pipeline may already have added a prefix
    /// or suffix to Title, while patches name data sources by their exported title.
    /// </summary>
    private MemoryStream PatchStream(ExportDocument2 doc, MemoryStream ms, ImportOptions options,
        Dictionary<string, string> idMap, Dictionary<string, (string Old, string New)> nameMap)
    {
        var type = doc.DocumentType;
        var title = doc.OriginalName ?? doc.Title; // 优先使用原始名称

        if (type != "dataset"
            && type != "rdl"
            && type != "dsc"
            && type != "dbd")
        {
            return ms;
        }

        return type == "dsc"
            ? PatchDataSourceStream(ms, title, options.Patchs, options.LoadedDataProviders)
            : PatchOtherStream(ms, type, idMap, nameMap);
    }

    /// <summary>
    /// Applies the first patch whose trimmed Name equals the data source's original title, ignoring
    /// case. The document is read as a flat JSON object of strings. Provider and ConnectionString
    /// are replaced only when the document already has those keys; missing keys are never added.
    /// When no patch matches, or the patch sets neither field, the input stream is returned
    /// untouched.
    /// </summary>
    private MemoryStream PatchDataSourceStream(
        MemoryStream ms, string originalName, PatchContent[] patchs, DataProvider[] loaded)
    {
        if (patchs == null || patchs.Length == 0) return ms;

        var patch = patchs.FirstOrDefault(p => (p.Name ?? "").Trim().Equals(originalName, StringComparison.OrdinalIgnoreCase));
        if (patch == null || (string.IsNullOrEmpty(patch.Provider) && string.IsNullOrEmpty(patch.Conn))) return ms;

        var json = "";
        var encoding = Encoding.UTF8;
        // Disposes the incoming stream; from here on the method returns a new stream.
        using (ms)
        using (var reader = new StreamReader(ms))
        {
            // The encoding the reader ends up with, UTF-8 unless a byte order mark says otherwise,
            // is reused when writing, so the patched file keeps its encoding.
            encoding = reader.CurrentEncoding;
            json = reader.ReadToEnd();
        }

        var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);

        if (!string.IsNullOrEmpty(patch.Provider) && parsed.TryGetValue("Provider", out var provider))
        {
            // The provider already in the document is checked here; the patch's own provider was
            // checked by CheckOptions.
            CheckDataSourceProvider(provider, loaded, out var _);
            parsed["Provider"] = patch.Provider;
        }
        if (!string.IsNullOrEmpty(patch.Conn) && parsed.ContainsKey("ConnectionString"))
        {
            parsed["ConnectionString"] = patch.Conn;
        }

        ms = new MemoryStream();
        // leaveOpen keeps ms usable after the writers are disposed, and the position is reset so
        // the importer reads from the start.
        using (var writer = new StreamWriter(ms, encoding, 8096, leaveOpen: true))
        using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
        {
            JsonSerializer ser = new JsonSerializer();
            ser.Serialize(jsonWriter, parsed);
            jsonWriter.Flush();
        }
        ms.Position = 0;
        return ms;
    }

    /// <summary>
    /// Returns the stream untouched when neither map has entries. For datasets it first renames
    /// embedded data sources whose titles changed, then swaps every known old id for its new one.
    /// Renaming has to come first because nameMap is keyed by old ids, which the text still holds
    /// until the id swap. The result is always UTF-8 without a byte order mark.
    /// </summary>
    private MemoryStream PatchOtherStream(
        MemoryStream ms, string documentType, Dictionary<string, string> idMap, Dictionary<string, (string Old, string New)> nameMap)
    {
        if (idMap == null || idMap.Count == 0)
        {
            if (nameMap == null || nameMap.Count == 0) return ms;
        }

        var json = "";
        using (ms)
        using (var reader = new StreamReader(ms))
        {
            json = reader.ReadToEnd();
        }

        // Example: with nameMap {"ds1": ("Sales", "New-Sales")}, a Query.DataSources entry with Id
        // "ds1" and Name "sales" becomes "New-Sales". The old name is compared case-insensitively,
        // and text is re-serialized only if something changed.
        if (documentType == "dataset" && (nameMap?.Count ?? 0) > 0)
        {
            var parsed = JObject.Parse(json);
            var sources = parsed["Query"]?["DataSources"];
            bool changed = false;
            foreach (var ds in sources)
            {
                var name = ds.Value<string>("Name");
                var id = ds.Value<string>("Id");
                if (nameMap.TryGetValue(id, out var map) && name.Equals(map.Old, StringComparison.OrdinalIgnoreCase))
                {
                    changed = true;
                    ds["Name"] = map.New;
                }
            }
            if (changed) json = parsed.ToString();
        }

        if (idMap?.Count > 0)
        {
            // Every id-shaped token found in idMap is replaced; ids of documents outside this
            // archive are left as they are. This also reaches ids inside strings and URLs, not
            // just id fields.
            json = documentIdRegex.Replace(json, (match) =>
                match.Success ? (idMap.TryGetValue(match.Value, out var value) ? value : match.Value) : match.Value);
        }

        return new MemoryStream(Encoding.UTF8.GetBytes(json));
    }

    /// <summary>
    /// Stops at the first repeat, because HashSet.Add returns false for a value it already holds.
    /// </summary>
    private bool ContainsDuplicates<T>(IEnumerable<T> enumerable)
    {
        var knownKeys = new HashSet<T>();
        return enumerable.Any(item => !knownKeys.Add(item));
    }

    /// <summary>
    /// Any read or JSON error is wrapped in ParseManifestException. An empty manifest can
    /// deserialize to null, which CheckZipArchiveValid then reports as a broken manifest.
    /// </summary>
    private Manifest ParseManifest(Stream stream)
    {
        try
        {
            using var sr = new StreamReader(stream);
            using var reader = new JsonTextReader(sr);
            return new JsonSerializer().Deserialize<Manifest>(reader);
        }
        catch (Exception ex)
        {
            throw new ParseManifestException(ex);
        }
    }

    /// <summary>
    /// Checks that the documents reachable through the reference trees are exactly the manifest's
    /// documents, and that every non-reserved document and stream-carrying setting has a file. Then
    /// it runs the option pipeline. Example: refs A→B with docs {A, B} passes; docs {A, B, C}
    /// fails, because 2 reachable ids do not equal 3 documents.
    /// </summary>
    private (string[] DocumentIds, string[] SettingIds) CheckZipArchiveValid(
        Manifest manifest, string[] entrieNames, ImportOptions options,
        out Dictionary<string, string> IdMap, out Dictionary<string, (string Old, string New)> nameMap)
    {
        // Both outputs start null, so callers see null maps whenever no options were given.
        IdMap = default;
        nameMap = null;
        // 1. 校验是否有编号重复的文档
        if (manifest == null || (manifest.Docs.Count == 0 && manifest.Refs.Count == 0 && manifest.Sets.Count == 0))
        {
            throw new ManifestBrokenException();
        }

        // A repeated document id makes ToDictionary throw ArgumentException here, before any
        // manifest check runs.
        var docMap = manifest.Docs.ToDictionary(p => p.Id);
        // 2. 校验是否有多余文档
        var docIdSet = new HashSet<string>();
        var refs = manifest.Refs;

        // Walks every reference tree with an explicit stack. The set folds together ids that are
        // referenced from several places.
        Stack<Reference> refsStack = new Stack<Reference>(refs);
        while (refsStack.Count > 0)
        {
            var r = refsStack.Pop();
            docIdSet.Add(r.Id);
            if (r.References?.Count > 0)
            {
                r.References.ForEach(r => refsStack.Push(r));
            }
        }

        // Equal counts together with the subset test below mean the reachable ids and the manifest
        // ids are the same set.
        if (docIdSet.Count != docMap.Count)
        {
            throw new ManifestBrokenException();
        }

        var docIds = docMap.Keys.ToArray();
        if (!docIdSet.IsSubsetOf(docIds))
        {
            throw new ManifestBrokenException();
        }

        // 3. 校验文档附件中是否少文件
        var entries = new HashSet<string>(entrieNames);
        // Whatever is left after removing ids that have files, and system-reserved ids, is
        // missing. Reserved documents ship without files because ProcessCore finds them on the
        // server by title.
        docIdSet.ExceptWith(entries.Concat(docMap.Where(d => d.Value.IsSystemReserved.GetValueOrDefault(false)).Select(d => d.Key)));
        if (docIdSet.Count > 0)
        {
            throw new AttachmentNotFoundException()
            {
                NotFounds = docIdSet.ToArray()
            };
        }

        // 4. 系统设置中需要附件的是否以及包含在附件中
        var settingIds = new string[0];
        if (manifest.Sets != null && manifest.Sets.Count > 0)
        {
            // Only settings flagged NeedStream must have a file; their ids are returned so the
            // caller loads those files too.
            settingIds = manifest.Sets.Where(p => p.NeedStream).Select(p => p.Id).ToArray();
            var notFound = settingIds.ToHashSet();
            notFound.ExceptWith(entries);
            if (notFound.Count > 0)
            {
                throw new AttachmentNotFoundException()
                {
                    NotFounds = notFound.ToArray()
                };
            }
        }

        // ToList forces the lazy pipeline, so idMap and nameMap are filled before ReplaceWithNewId
        // reads them and before the caller patches contents.
        if (options != null && manifest.Docs != null)
        {
            IdMap = new Dictionary<string, string>();
            nameMap = new Dictionary<string, (string Old, string New)>();
            manifest.Docs = ProcessDocmentPipeline(manifest.Docs, options, IdMap, nameMap).ToList();
            if (IdMap.Count > 0)
                ReplaceWithNewId(manifest, IdMap);
        }

        // docMap was keyed before the pipeline changed any ids, so these are archive ids, which
        // match the entry keys the callers look up. Reserved documents are left out because they
        // have no files.
        var documentIds = docMap.Where(d => !d.Value.IsSystemReserved.GetValueOrDefault(false)).Select(d => d.Key).ToArray();
        return (documentIds, settingIds.ToArray());
    }

    /// <summary>
    /// A lazy iterator that changes each non-reserved document in place. It adds a read permission
    /// for the share role where the share filter matches, swaps the id for a new GUID when asked,
    /// and wraps the title in the prefix and suffix. Reserved documents pass through unchanged. The
    /// share filter runs before the id swap, so include and exclude lists use archive ids.
    /// </summary>
    private IEnumerable<ExportDocument2> ProcessDocmentPipeline(
        IEnumerable<ExportDocument2> docs, ImportOptions options,
        Dictionary<string, string> idMap, Dictionary<string, (string Old, string New)> nameMap)
    {
        var prefix = options.DocPrefix;
        var suffix = options.DocSuffix;

        var titleChanged = !string.IsNullOrEmpty(options.DocPrefix) || !string.IsNullOrEmpty(options.DocSuffix);

        // Without a share role no document is shared.
        Func<ExportDocument2, bool> shouldShareTo = doc => false;

        if (options.Share != null && !string.IsNullOrEmpty(options.Share.Id))
        {
            var sharedTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // No share types given means dashboards and reports only.
            if (options.Share.Types == null || options.Share.Types.Length == 0)
            {
                sharedTypes.Add("dbd");
                sharedTypes.Add("rdl");
            }
            else
            {
                var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"report","rdl"},
                    {"dashboard","dbd"},
                    {"dataset","dataset"},
                    {"datasource","dsc"},
                };
                // Unknown type names are ignored here; CheckOptions has already thrown for them.
                foreach (var type in options.Share.Types)
                {
                    if (dict.TryGetValue(type, out var actual))
                    {
                        sharedTypes.Add(actual);
                    }
                }
            }

            var include = options.Share.Include?.ToHashSet() ?? new HashSet<string>();
            var exclude = options.Share.Exclude?.ToHashSet() ?? new HashSet<string>();

            if (include.Count == 0)
            {
                // include 为空，<type>应在可分享类型内，<exclude>生效
                if (exclude.Count == 0)
                {
                    shouldShareTo = (doc) => sharedTypes.Contains(doc.DocumentType);
                }
                else
                {
                    shouldShareTo = (doc) => sharedTypes.Contains(doc.DocumentType) && !exclude.Contains(doc.Id);
                }
            }
            else
            {
                // With a non-empty include list, only listed documents of a shareable type are
                // shared, and exclude can still remove some of them.
                if (exclude.Count == 0)
                {
                    shouldShareTo = (doc) => sharedTypes.Contains(doc.DocumentType) && include.Contains(doc.Id);
                }
                else
                {
                    shouldShareTo = (doc) =>
                        sharedTypes.Contains(doc.DocumentType)
                        && include.Contains(doc.Id)
                        && !exclude.Contains(doc.Id);
                }
            }
        }

        foreach (var doc in docs)
        {
            if (!doc.IsSystemReserved.GetValueOrDefault(false))
            {
                // patch share
                if (shouldShareTo(doc))
                {
                    if (doc.Permissions == null)
                    {
                        doc.Permissions = new List<Permission>();
                    }
                    doc.Permissions.Add(new Permission()
                    {
                        Role = options.Share.Id,
                        Operations = Operations.CanRead.ToStringValue()
                    });
                }
                // patch id
                var oldId = doc.Id;
                // Archive ids are unique after CheckZipArchiveValid, so this Add cannot meet a
                // duplicate.
                if (options.GenerateNewId)
                {
                    var newId = Guid.NewGuid().ToString();
                    idMap.Add(doc.Id, newId);
                    doc.Id = newId;
                }
                // patch title
                if (titleChanged)
                {
                    // With prefix "New-", suffix "-v2" and title "Sales", the title becomes
                    // "New-Sales-v2" and OriginalName keeps "Sales".
                    doc.OriginalName = doc.Title;
                    doc.Title = (string.IsNullOrEmpty(prefix) ? "" : prefix) + doc.Title + (string.IsNullOrEmpty(suffix) ? "" : suffix);
                    // Keyed by the archive id because dataset contents still hold old ids when
                    // PatchOtherStream renames data sources.
                    nameMap.Add(oldId, (doc.OriginalName, doc.Title));
                }
            }
            yield return doc;
        }
    }

    /// <summary>
    /// Applies idMap to the manifest: reference ids are rewritten through the whole tree. Then each
    /// setting whose type a resource service handles, and which that service says refers to
    /// documents, has its embedded document ids rewritten by that service. Settings of other types
    /// are left as they are.
    /// </summary>
    private void ReplaceWithNewId(Manifest manifest, Dictionary<string, string> map)
    {
        void ReplaceRefsId(Reference r)
        {
            if (map.TryGetValue(r.Id, out var newId))
            {
                r.Id = newId;
            }
            if (r.References != null)
            {
                foreach (var p in r.References)
                {
                    ReplaceRefsId(p);
                }
            }
        }
        var refs = manifest.Refs ?? new List<Reference>();
        var sets = manifest.Sets ?? new List<Setting>();

        foreach (var @ref in refs)
        {
            ReplaceRefsId(@ref);
        }

        var rss = _resourceLocator.GetResourceServices();
        var setLookup = sets.ToLookup(p => p.Type);

        foreach (var rs in rss)
        {
            if (setLookup.Contains(rs.Type))
            {
                foreach (var set in setLookup[rs.Type])
                {
                    if (rs.IsReferenceDocument(set))
                    {
                        rs.ReplaceRefDocumentIds(set, map);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each category is a chain of names from root to leaf. The chain is matched against existing
    /// tags level by level, starting with a null parent, so "Finance" → "Q1" looks for a root tag
    /// "Finance" and then "Q1" under it. Tags are never created: if any level is missing, a warning
    /// is logged and that category is skipped. The document is linked to the leaf tag only if the
    /// link is not already there. Changes are queued on the session, and the caller applies them.
    /// </summary>
    private void AddTags(IStorageSession session, Envelope<Document> docEnv, List<Category> categories, ILogger logger)
    {
        var documentType = docEnv.Value.DocumentType;
        if (categories != null)
        {
            foreach (var category in categories)
            {
                var paths = new List<string>();
                paths.Add(category.Name);

                var node = category;
                while (node.Next != null)
                {
                    node = node.Next;
                    paths.Add(node.Name);
                }

                string parentId = null;
                Envelope<Tag> tag = null;
                node = category;
                do
                {
                    // parentId carries the id of the previous level, so equal names under
                    // different parents are told apart.
                    tag = session.Query<Tag>().Where(p => p.Value.Name == node.Name && p.Value.ParentId == parentId).FirstOrDefault();
                    if (tag == null)
                    {
                        break;
                    }
                    parentId = tag.Id;
                    node = node.Next;
                } while (node != null);

                if (tag == null)
                {
                    logger?.LogWarning("Cannot find the tag {0}", string.Join(" - ", paths));
                    continue;
                }

                var documentTag = session.Query<DocumentTag>().Any(p => p.Value.DocumentId == docEnv.Id && p.Value.TagId == tag.Id);
                if (!documentTag)
                {
                    session.Add(new DocumentTag(){DocumentId = docEnv.Id, TagId = tag.Id});
                    logger?.LogDebug("Add tag {0} on document ID {1} successfully", string.Join(" - ", paths), docEnv.Id);
                }
            }
        }
    }
    /// <summary>
    /// Runs one import. Plugins first decide, per document, whether it replaces or reuses an
    /// existing one, and matching documents are re-keyed to the existing ids. Settings are then
    /// imported, each pulling in the documents it references. After that every reference tree not
    /// yet imported is done depth first, children before parents. Results are recorded once per id,
    /// and in multiple-server mode the context snapshot, results and a final completion flag are
    /// written to the cache so other servers can report progress.
    /// </summary>
    private async Task ProcessCore(object context)
    {
        var processContext = context as ProcessImportingContext;
        var importContext = processContext.Context;

        var sessionId = processContext.SessionId;

        // 提取信息
        List<Reference> refs = importContext.Refs;
        List<Setting> sets = importContext.Sets;
        ILicensedPlugins plugins = importContext.Plugins;
        Dictionary<string, MemoryStream> attachments = importContext.Attachment;

        Dictionary<string, MemoryStream> documentResources = importContext.DocumentResource;

        ConcurrentDictionary<string, DocumentImportResult> processResult = importContext.Result;
        ConcurrentDictionary<string, SettingImportResult> processSettingResult = importContext.Result2;

        IStorageSessionFactory sessionFactory = importContext.SessionFactory;
        var serviceScopeFactory = importContext.ServiceScopeFactory;
        AuditLogData auditLogData = importContext.AuditLogData;
        ResourceLocator resourceLocator = importContext.ResourceLocator;
        ILogger logger = importContext.Logger;
        var circularRefEdges = new CircularRefEdges();
        var currentUser = importContext.CurrentUser ?? Users.LocalAdmin;
        // importContext2 is the cacheable snapshot of this run. In multiple-server mode its key
        // lists are rebuilt from the in-memory dictionaries with the same key scheme
        // ParseImportStreamAsync uses.
        var importContext2 = importContext.ToImportContext2();

        var multipleServers = bool.TryParse(_configuration[ConfigurationKeys.EnableMultipleServers], out var multi) && multi;
        if (multipleServers)
        {
            importContext2.Attachments = importContext.Attachment.Keys
                .Select(k => ImportExportUtils.AttachmentKey(sessionId, k)).ToList();
            importContext2.DocumentResources =
                importContext.DocumentResource.Keys.Select(k => ImportExportUtils.ResourceKey(sessionId, k)).ToList();
        }
        // Map archive ids to the existing documents that replace or reuse them. The info form also
        // carries version mappings for plugins.
        var MapSourceIdToTargetInfo = new Dictionary<string, ImportMigrationInfo>();
        var MapSourceIdToTargetId = new Dictionary<string, string>();
        using (var session = sessionFactory.OpenSession(currentUser))
        {
            foreach (var doc in importContext.Docs)
            {
                // Documents without a file, which are the reserved ones, skip existence
                // validation.
                if (attachments.TryGetValue(doc.Id, out var documentStream))
                {
                    var ctx = new ExistenceValidationContext(doc.Id, doc.DocumentType, documentStream);
                    var plugin = CheckCorrespondingPlugin(plugins, doc.DocumentType);
                    if (plugin != null)
                    {
                        var existenceValidationResult = plugin.ValidateDocumentExistence(ctx, session);
                        var importOperation = existenceValidationResult.ImportDocumentOperation;
                        var existingId = existenceValidationResult.ExistingId;
                        // Only these three operations with a known existing id re-key the
                        // document; any other outcome keeps the archive id but still keeps the
                        // validation result for the plugin.
                        if ((importOperation == DocumentOperation.Replace ||
                             importOperation == DocumentOperation.ReplaceAndPanic ||
                             importOperation == DocumentOperation.Reuse)
                            && existingId != null)
                        {
                            var migrationInfo = new ImportMigrationInfo
                            {
                                TargetId = existingId,
                                VersionMapping = new Dictionary<string, string>(),
                            };
                            // For ReplaceAndPanic, differing versions reported by the plugin are
                            // mapped new to existing; for example, "2" and "1" give {"2": "1"}.
                            if (importOperation == DocumentOperation.ReplaceAndPanic)
                            {
                                var errorInfo = existenceValidationResult.ErrorInfo;
                                if (errorInfo.TryGetValue("newVersion", out var newVersion) &&
                                    errorInfo.TryGetValue("existingVersion", out var existingVersion) &&
                                    newVersion != existingVersion)
                                {
                                    migrationInfo.VersionMapping.Add(newVersion, existingVersion);
                                }
                            }
                            MapSourceIdToTargetId.Add(doc.Id, existingId);
                            MapSourceIdToTargetInfo.Add(doc.Id, migrationInfo);
                            // The stream moves to the existing id; any stream already held under
                            // that key is dropped from the dictionary first, so Add cannot throw.
                            importContext.Attachment.Remove(doc.Id);
                            if (importContext.Attachment.ContainsKey(existingId))
                            {
                                importContext.Attachment.Remove(existingId);
                            }
                            importContext.Attachment.Add(existingId, documentStream);

                            var oldId = doc.Id;
                            // The id changes in place, so the docs dictionary, the refs rewrite
                            // and later attachment lookups all use the target id.
                            doc.Id = existingId;
                            if (multipleServers)
                            {
                                var oldRedisId = ImportExportUtils.AttachmentKey(sessionId, oldId);
                                importContext2.Attachments.Remove(oldRedisId);
                                var newRedisId = ImportExportUtils.AttachmentKey(sessionId, existingId);
                                importContext2.Attachments.Add(newRedisId);
                                await _redisCacheService.SetStreamAsync(newRedisId, documentStream, DefaultCacheOptions);
                            }
                        }
                        doc.ExistenceValidationResult = existenceValidationResult;

                        if (multipleServers)
                        {
                            // The snapshot is saved after each validated document, so other
                            // servers see the re-keyed attachments.
                            await _redisCacheService.SetAsync(sessionId, importContext2.ToByteArray(), DefaultCacheOptions);
                        }
                    }
                }
            }
        }

        // Two archive documents can be re-keyed to the same existing id; only the first is kept,
        // so the ToDictionary below cannot throw.
        importContext.Docs = importContext.Docs.DistinctBy(d => d.Id).ToList();

        // 替换 refs 里面的 MapSourceIdToTargetId

        void ReplaceMappingId(List<Reference> refs)
        {
            // Rewrites ids and reverse-reference lists through the whole tree so they agree with
            // the re-keyed documents and attachments.
            foreach (var @ref in refs)
            {
                if (MapSourceIdToTargetId.TryGetValue(@ref.Id, out var newId)) @ref.Id = newId;
                if (@ref.References != null) ReplaceMappingId(@ref.References);
                if (@ref.ReverseReferenced != null)
                {
                    for (var i = 0; i < @ref.ReverseReferenced.Count; i++)
                    {
                        if (MapSourceIdToTargetId.TryGetValue(@ref.ReverseReferenced[i], out var reverseNewId))
                        {
                            @ref.ReverseReferenced[i] = reverseNewId;
                        }

                    }
                }
            }
        }
        ReplaceMappingId(refs);
        Dictionary<string, ExportDocument2> docs = importContext.Docs.ToDictionary(d => d.Id);

        async Task<DocumentImportResult> ImportReference(Reference reference)
        {
            // Only the first result for an id is recorded and logged; later calls just return
            // their result. In multiple-server mode the result is written to the cache and its key
            // appended to the session's result list. A failure also marks every document that
            // reverse-references this one as failed with 100041, overwriting any result already
            // recorded for it.
            async Task<DocumentImportResult> ProcessResult(Reference @ref, DocumentImportResult r)
            {
                var id = @ref.Id;
                if (processResult.TryAdd(id, r))
                {
                    var rstsKey = string.Empty;
                    var docRsts = new List<string>();
                    if (multipleServers)
                    {
                        var rst = DocumentImportResult2.FromDocumentImportResult(r);
                        if (string.IsNullOrWhiteSpace(rst.Id)) rst.Id = id;
                        var docKey = ImportExportUtils.DocResultKey(sessionId, rst.Id);
                        var value = rst.ToByteArray();

                        await _redisCacheService.SetAsync(docKey, value, DefaultCacheOptions);
                        rstsKey = ImportExportUtils.DocResultsKey(sessionId);
                        // The list is read, extended and written back, so all keys recorded so far
                        // for the session stay in it.
                        var rstsData = await _redisCacheService.GetAsync(rstsKey);
                        if (rstsData != null)
                        {
                            docRsts =
                                JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(rstsData));
                        }
                        docRsts.Add(docKey);
                        rstsData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(docRsts));
                        await _redisCacheService.SetAsync(rstsKey, rstsData, DefaultCacheOptions);
                    }


                    if (r.Success)
                    {
                        logger?.LogDebug("Import document {@Document} successfully", r.Document);
                    }
                    else
                    {
                        if (@ref.ReverseReferenced?.Count > 0)
                        {
                            foreach (var reverseId in @ref.ReverseReferenced)
                            {
                                var title = docs.TryGetValue(reverseId, out var doc) ? doc.Title : reverseId;
                                processResult[reverseId] = new DocumentImportResult()
                                {
                                    Success = false,
                                    Error = new ImportError()
                                    {
                                        ErrorCode = 100041,
                                        ErrorText = $"Check circular reference document <{title}> import failed, this document may be corrupted.",
                                        Context = new { Title = title }
                                    }
                                };

                                if (multipleServers)
                                {
                                    var rKey = ImportExportUtils.DocResultKey(sessionId, reverseId);
                                    var body = DocumentImportResult2
                                        .FromDocumentImportResult(processResult[reverseId]).ToByteArray();
                                    await _redisCacheService.SetAsync(rKey, body, DefaultCacheOptions);
                                    if (!docRsts.Contains(rKey))
                                    {
                                        docRsts.Add(rKey);
                                        var rstsData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(docRsts));
                                        await _redisCacheService.SetAsync(rstsKey, rstsData, DefaultCacheOptions);
                                    }
                                }
                            }
                        }
                        logger?.LogError(r.Error.Context as Exception, "Import document {@Document} failed", docs[id]);
                        logger?.LogError($"Error code '{r.Error.ErrorCode}', error message '{r.Error.ErrorText}'");
                    }
                }
                return r;
            }
            // Depth-first import. Each distinct child not yet recorded is imported first, inside a
            // circularRefEdges scope that holds its reverse edges while it runs. If any child
            // failed, except with ReplaceAndPanic, this document fails with 100040 and its plugin
            // is never called.
            async Task<DocumentImportResult> Import(Reference reference)
            {
                var id = reference.Id;
                var results = new List<DocumentImportResult>();

                if (reference.References?.Count > 0)
                {
                    foreach (var @ref in reference.References.DistinctBy(p => p.Id))
                    {
                        if (!processResult.TryGetValue(@ref.Id, out var refResult))
                        {
                            using (circularRefEdges.Append(@ref.Id, @ref.ReverseReferenced))
                            {
                                refResult = await Import(@ref);
                            }
                        }
                        results.Add(refResult);
                    }

                    if (results.Any(r => !r.Success && r.Operation != DocumentOperation.ReplaceAndPanic))
                    {
                        var dependencyFailedResult = new DocumentImportResult()
                        {
                            Success = false,
                            Error = new ImportError()
                            {
                                ErrorCode = 100040,
                                ErrorText = "The reference document import failed"
                            }
                        };
                        return await ProcessResult(reference, dependencyFailedResult);
                    }
                }
                // A child's import can already have recorded this id, for example by marking it
                // failed through a cycle, so that result is returned instead of importing again.
                if (processResult.TryGetValue(reference.Id, out var resultRef))
                {
                    return resultRef;
                }
                var doc = docs[reference.Id];

                #region 查找匹配的模块

                // Passes the plugin only the migrations whose target is one of the documents just
                // resolved as children. A document without children gets an empty map.
                Dictionary<string, ImportMigrationInfo> migrinfo = new();
                if (results.Any())
                {
                    migrinfo = MapSourceIdToTargetInfo
                        .Where(p => results.Any(r => r.Document?.Id == p.Value.TargetId))
                        .ToDictionary(p => p.Key, p => p.Value);
                }

                var plugin = CheckCorrespondingPlugin(plugins, doc.DocumentType);
                if (plugin != null)
                {
                    #region 系统内置模块的导入处理

                    // Reserved documents are never imported. The server's reserved document with
                    // the same title and type stands in for it, so documents that depend on it can
                    // still reference it.
                    if (doc.IsSystemReserved.GetValueOrDefault(false))
                    {
                        using (var session = sessionFactory.OpenSession(currentUser))
                        {
                            var builtInDoc = session.Query<Document>()
                                .Where(d => d.Value.Title == doc.Title &&
                                            d.Value.DocumentType == doc.DocumentType &&
                                            (d.Value.IsSystemReserved ?? false))
                                .FirstOrDefault();
                            if (builtInDoc == null)
                            {
                                return await ProcessResult(reference, new DocumentImportResult()
                                {
                                    Success = false,
                                    Error = new ImportError()
                                    {
                                        ErrorCode = 100008,
                                        ErrorText = $"The builtIn document <{doc.Title}> can't be found"
                                    }
                                });
                            }

                            return await ProcessResult(reference, new DocumentImportResult()
                            {
                                Success = true,
                                Document = builtInDoc
                            });
                        }
                    }

                    #endregion

                    #region 关联模块的插件检查

                    
                    // The plugin for the linked type must be licensed as well, otherwise the
                    // document fails with 100050.
                    if (!CheckAssociatedPlugin(plugins, doc.DocumentType, doc.FileExt))
                    {
                        return await ProcessResult(reference, new DocumentImportResult()
                        {
                            Success = false,
                            Error = new ImportError()
                            {
                                ErrorCode = 100050,
                                ErrorText = $"The corresponding plugin for the document <{doc.Title}> with type <{doc.DocumentType}> is not registered"
                            }
                        });
                    }

                    #endregion

                    var documentStream = attachments[reference.Id];
                    try
                    {
                        var resultValue = new DocumentImportResult();
                        // Each document gets its own session and service scope. Changes are
                        // applied only when the plugin returns without throwing; an exception
                        // becomes a 100090 result that carries the exception message.
                        using var session = sessionFactory.OpenSession(currentUser);
                        using var serviceScope = serviceScopeFactory.CreateScope();

                        // ReverseReferences lists the cycle edges currently open for this
                        // document, which circularRefEdges has built up through the nested Append
                        // scopes.
                        var ic = new StorageImportContext()
                        {
                            ImportSession = session,
                            ServiceProvider = serviceScope.ServiceProvider,
                            ExportDocumemnt = doc,
                            DocumentStream = documentStream,
                            RefDocuments = results.Select(r => r.Document).ToArray(),
                            CancelToken = CancellationToken.None,
                            SelfReferenced = reference.SelfReferenced ?? false,
                            ReverseReferences = circularRefEdges.GetReverseReferenceIds(doc.Id).ToArray(),
                            MapSourceIdToTargetInfo = migrinfo,
                            ExistenceValidationResult = doc.ExistenceValidationResult
                        };
                        resultValue = await plugin.ImportDocument(ic);

                        if (resultValue.Success && resultValue.Document != null)
                        {
                            AddTags(session, resultValue.Document, doc.Categories, logger);

                            // A document that references itself can only point to itself once it
                            // exists, so that link is added after the import.
                            if (reference.SelfReferenced ?? false)
                            {
                                AddDocumentReference(plugin as ServerPlugin, new StorageImportContext
                                {
                                    ImportSession = session,
                                    DocumentEnvelop = resultValue.Document,
                                    RefDocuments = new[] { resultValue.Document }
                                });
                            }

                            // Documents that reverse-reference this one may already have been
                            // imported without it. Now that it exists, the reference from each of
                            // them to it is added, which closes the cycle.
                            if (reference.ReverseReferenced?.Count > 0)
                            {
                                foreach (var reverseId in reference.ReverseReferenced)
                                {
                                    if (processResult.TryGetValue(reverseId, out var rref) && rref.Success && rref.Document != null)
                                    {
                                        AddDocumentReference(plugin as ServerPlugin, new StorageImportContext
                                        {
                                            ImportSession = session,
                                            DocumentEnvelop = rref.Document,
                                            RefDocuments = new[] { resultValue.Document }
                                        });
                                    }
                                }
                            }
                            // patch permissions
                            if (doc.Permissions != null && doc.Permissions.Count > 0)
                            {
                                // Each operations string is split on commas and parsed
                                // case-insensitively, and unknown words are skipped. The parsed
                                // flags are ORed onto the role's current flags, so permissions
                                // only grow. A role with no parsable operation, or an empty role,
                                // is left alone.
                                var acls = session.GetAclEntries(resultValue.Document);
                                doc.Permissions.ForEach((p) =>
                                {
                                    var ops = p.Operations.Split(',', StringSplitOptions.RemoveEmptyEntries);
                                    var os = new List<Operations>();
                                    foreach (var op in ops)
                                    {
                                        if (Enum.TryParse<Operations>(op.Trim(), ignoreCase: true, out Operations o))
                                        {
                                            os.Add(o);
                                        }
                                    }
                                    if (os.Count == 0 || string.IsNullOrEmpty(p.Role)) return;
                                    var exists = Operations.None;
                                    if (acls.ContainsKey(p.Role))
                                    {
                                        exists = acls[p.Role];
                                    }
                                    // 将多种操作合并
                                    exists = os.Aggregate(exists, (o1, o2) => o1 | o2);
                                    session.ChangePermission(resultValue.Document, p.Role, exists);
                                });
                            }

                            // The thumbnail is stored as a new resource. On success the document
                            // points at the new path and is saved again; on failure only a warning
                            // is logged.
                            if (!string.IsNullOrEmpty(doc.Thumbnail))
                            {
                                var thumbnail = AddResource(resultValue.Document.Id, doc.Thumbnail, documentResources, serviceScope.ServiceProvider.GetRequiredService<IResourceService>(), session);

                                if (!string.IsNullOrEmpty(thumbnail))
                                {
                                    resultValue.Document.Value.Thumbnail = thumbnail;
                                    session.Update(resultValue.Document);
                                }
                                else
                                {
                                    logger?.LogWarning($"The thumbnail <{doc.Thumbnail}> of document <{resultValue.Document.Id} - {resultValue.Document.Value.Title}> import failed");
                                }

                            }

                        }
                        session.ApplyChanges();
                        return await ProcessResult(reference, resultValue);
                    }
                    catch (Exception ex)
                    {
                        var r = new DocumentImportResult()
                        {
                            Success = false,
                            Error = new ImportError()
                            {
                                ErrorCode = 100090,
                                ErrorText = ex.Message,
                                Context = ex
                            }
                        };
                        return await ProcessResult(reference, r);
                    }
                    finally
                    {
                        // Runs on every outcome. The attachment is removed and closed, and in
                        // multiple-server mode its cache entry is deleted and the snapshot saved
                        // again, so a resumed run will not expect it. Any resource stored under
                        // this document id is also removed and closed.
                        attachments.Remove(reference.Id, out var stream);
                        if (multipleServers)
                        {
                            var attachmentKey = ImportExportUtils.AttachmentKey(sessionId, reference.Id);
                            if (importContext2.Attachments.Contains(attachmentKey))
                            {
                                importContext2.Attachments.Remove(attachmentKey);
                                await _redisCacheService.RemoveAsync(attachmentKey);
                                await _redisCacheService.SetAsync(sessionId, importContext2.ToByteArray(),
                                    DefaultCacheOptions);
                            }
                        }

                        stream?.Close();
                        stream = null;
                        if (documentResources.Remove(reference.Id, out var resource))
                        {
                            resource?.Close();
                            resource = null;
                        }
                    }
                }
                else
                {
                    // No plugin handles this type at all, so the document fails with 100050.
                    var r = new DocumentImportResult()
                    {
                        Success = false,
                        Error = new ImportError()
                        {
                            ErrorCode = 100050,
                            ErrorText = $"Cannot find the corresponding plugin for the document <{doc.Title}>, and type <{doc.DocumentType}>"
                        }
                    };
                    return await ProcessResult(reference, r);
                }

                #endregion
            }

            return await Import(reference);
        }

        importContext.SettingStatus = ImportStatus.Importing;

        if (multipleServers)
        {
            importContext2.SettingStatus = ImportStatus.Importing;
            await _redisCacheService.SetAsync(sessionId, importContext2.ToByteArray(), DefaultCacheOptions);
        }
        // Settings are handled one resource service at a time. Each service is initialized once,
        // and errors there are logged but not fatal. Then each of its settings has its document
        // ids remapped from archive ids to replaced or reused targets. Only settings that validate
        // and do not exist yet are imported. The order of the services matters, because the
        // associated-type mappings below contain only settings already processed.
        var rss = resourceLocator.GetResourceServices();
        var setLookup = sets.ToLookup(p => p.Type);
        foreach (var rs in rss)
        {
            if (setLookup.Contains(rs.Type))
            {
                using (var serviceScope = serviceScopeFactory.CreateScope())
                using (var session = sessionFactory.OpenSession(currentUser))
                {
                    try
                    {
                        await rs.InitImportResource(session, serviceScope.ServiceProvider,
                            CancellationToken.None);
                    }
                    catch (Exception e)
                    {
                        logger?.LogError(e, $"initialize {rs.Type} resource error");
                    }
                }
                foreach (var set in setLookup[rs.Type])
                {
                    if (rs.IsReferenceDocument(set))
                    {
                        rs.ReplaceRefDocumentIds(set, MapSourceIdToTargetId);
                    }
                    using var ss = serviceScopeFactory.CreateScope();
                    using var session = sessionFactory.OpenSession(currentUser);

                    bool validate = rs.Validate(session, ss.ServiceProvider, set);
                    bool exist = rs.CheckExist(session, ss.ServiceProvider, set);
                    if (validate && !exist)
                    {
                        // 获得附件流
                        MemoryStream stream = null;
                        if (set.NeedStream)
                        {
                            // Setting files are stored under the setting's archive id, which the
                            // pipeline never changes.
                            stream = attachments[set.Id];
                        }
                        try
                        {
                            // Documents the setting references are imported first, through their
                            // reference trees, so they exist before the setting is stored.
                            var refDocs = rs.GetRefDocuments(session, ss.ServiceProvider, set);

                            if (refDocs != null && refDocs.Length > 0)
                            {
                                foreach (var refDof in refDocs)
                                {
                                    if (TryFindRef(refs, refDof, out var reference))
                                    {
                                        using (circularRefEdges.Append(reference.Id, reference.ReverseReferenced))
                                        {
                                            await ImportReference(reference);
                                        }
                                    }
                                }
                            }

                            var idMappingLst = new List<IdMapping>();
                            // Passes the original and current ids of settings already imported for
                            // the associated types, so this setting can point at the imported
                            // copies.
                            if (rs.AssociateTypes != null && rs.AssociateTypes.Length > 0)
                            {
                                // 将当前批次的处理对象 和 当前的 service  关系 塞给 service
                                foreach (var rr in processSettingResult.Values)
                                {
                                    if (rs.AssociateTypes.Contains(rr.Type) && rr.Setting != null &&
                                        !string.IsNullOrEmpty(rr.MappingID))
                                    {
                                        idMappingLst.Add(new IdMapping()
                                        {
                                            OriginalId = rr.Setting.Id,
                                            CurrentId = rr.MappingID,
                                            ResourceType = rr.Type,
                                        });
                                    }
                                }
                            }

                            var result = await rs.ImportSetting(session, ss.ServiceProvider, stream,
                                idMappingLst.ToArray(),
                                set, CancellationToken.None);
                            // Setting is attached only to successful or ignored results, and
                            // success logging depends on it.
                            if (result.Success || result.Ignore)
                            {
                                result.Setting = set;
                            }

                            session.ApplyChanges();

                            await ProcessSettingImportResult(set, result);
                            await rs.PostAction(session, ss.ServiceProvider, set, CancellationToken.None);
                        }
                        catch (Exception e)
                        {
                            await ProcessSettingImportResult(set, new SettingImportResult()
                            {
                                Success = false,
                                Error = new ImportError()
                                {
                                    ErrorCode = 200001,
                                    ErrorText = "custom",
                                    Context = e
                                },
                                Type = rs.Type
                            });
                        }
                        finally
                        {
                            // The stream is closed but stays in the attachments dictionary.
                            if (set.NeedStream && stream != null)
                            {
                                stream.Close();
                                stream = null;
                            }
                        }
                    }
                    else
                    {
                        // An existing but valid setting gets 200003; a setting that fails
                        // validation gets 200002.
                        await ProcessSettingImportResult(set, new SettingImportResult()
                        {
                            Success = false,
                            Error = new ImportError()
                            {
                                ErrorCode = validate ? 200003 : 200002,
                                ErrorText = "custom",
                                Context = new {rs.Type, Name = set.Name}
                            },
                            Type = rs.Type
                        });
                    }
                }
            }
        }

        // The first result for a setting id wins. In multiple-server mode it is stored as JSON and
        // its key appended to the session's setting result list with the same read, extend and
        // write pattern used for documents. CleanSetting shortens long values before they reach
        // the log.
        async Task ProcessSettingImportResult(Setting set, SettingImportResult result)
        {
            if (processSettingResult.TryAdd(set.Id, result) && multipleServers)
            {
                var setRstKey = ImportExportUtils.SetResultKey(sessionId, set.Id);
                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                await _redisCacheService.SetAsync(setRstKey, data, DefaultCacheOptions);
                var setRstsKey = ImportExportUtils.SetResultsKey(sessionId);
                var rsts = await _redisCacheService.GetAsync(setRstsKey);
                var rstsData = rsts == null
                    ? new List<string>()
                    : JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(rsts));
                rstsData.Add(setRstKey);
                await _redisCacheService.SetAsync(setRstsKey, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rstsData)), DefaultCacheOptions);
            }


            if (result.Success)
            {
                logger?.LogDebug("Import system setting {@Setting} successfully", CleanSetting(result.Setting));
            }
            else
            {
                logger?.LogError(result.Error?.Context as Exception, "Import system setting {@Setting} failed", CleanSetting(set));
            }
        }

        // Settings finish before the remaining documents, so their status shows done while
        // documents are still importing.
        importContext.SettingStatus = ImportStatus.Imported;
        if (multipleServers)
        {
            importContext2.SettingStatus = ImportStatus.Imported;
            await _redisCacheService.SetAsync(sessionId, importContext2.ToByteArray(), DefaultCacheOptions);
        }

        // Imports every top-level tree not already handled by the setting phase; each call imports
        // its children before itself.
        foreach (var reference in refs)
        {
            if (!processResult.ContainsKey(reference.Id))
            {
                using (circularRefEdges.Append(reference.Id, reference.ReverseReferenced))
                {
                    await ImportReference(reference);
                }
            }
        }

        importContext.SwitchToNewStatus(ImportStatus.Imported, ImportStatus.Importing);

        //log
        if (auditLogData == null || importContext.AuditLogService == null)
        {
            return;
        }

        using (var session = sessionFactory.OpenSession(currentUser))
        {
            // One audit entry for each successful result, including reserved and reused documents
            // that were only resolved.
            var rt = processResult.Values.Where((v) => v.Success);
            foreach (var r in rt)
            {
                AuditLogImpl.AddDocumentAuditLog(session, importContext.AuditLogService,
                    auditLogData.UserInfo, auditLogData.RequestID,
                    "Document Import", auditLogData.RequestDevice,
                    auditLogData.RequestSource, r.Document.Id, r.Document.Value.Title,
                    r.Document.Value.DocumentType, r.Document.Version.ToString(), auditLogData.ClientIP, auditLogData.ServerIP,
                    null, "Document imported successfully", false);
            }
        }

        if (multipleServers)
        {
            // Written last, as a single byte, so servers polling the session know that all results
            // are final.
            var completeFlagKey = ImportExportUtils.CompleteFlagKey(sessionId);
            await _redisCacheService.SetAsync(completeFlagKey, new byte[]{1}, DefaultCacheOptions);
        }
    }
    /// <summary>
    /// Returns the first plugin that lists the document type, ignoring case, or null when none
    /// does.
    /// </summary>
    public IServerPlugin CheckCorrespondingPlugin(ILicensedPlugins plugins, string documentType)
    {
        var plugin = plugins.FirstOrDefault(x =>
            x.DocumentTypes.Any(y => string.Equals(y.Key, documentType, StringComparison.OrdinalIgnoreCase)));

        return plugin;
    }

    /// <summary>
    /// "smdsc" documents whose extension, with any leading dots trimmed, is exactly "modelx" need a
    /// dashboard plugin. Other linked types need the plugin named in _licensedLink, and unlinked
    /// types always pass. The "smdsc" and extension checks here are case-sensitive.
    /// </summary>
    public bool CheckAssociatedPlugin(ILicensedPlugins plugins, string documentType, string fileExtension)
    {
        if (documentType == "smdsc" && fileExtension.TrimStart('.') == "modelx")
        {
            var plugin1 = CheckCorrespondingPlugin(plugins, "dbd");
            if (plugin1 == null)
            {
                return false;
            }

            return true;
        }

        if (_licensedLink.TryGetValue(documentType, out var associated))
        {
            var plugin2 = CheckCorrespondingPlugin(plugins, associated);
            if (plugin2 == null) return false;
        }

        return true;
    }

    /// <summary>
    /// Searches the trees depth first, checking each node before its children, and returns the
    /// first node with the id.
    /// </summary>
    private bool TryFindRef(List<Reference> list, string documentId, out Reference reference)
    {
        reference = null;
        foreach (var @ref in list)
        {
            if (@ref.Id == documentId)
            {
                reference = @ref;
                return true;
            }

            if (@ref.References != null && @ref.References.Count > 0 && TryFindRef(@ref.References, documentId, out reference))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Stores a thumbnail as a server resource. The thumbnail reference must match resourceUrl with
    /// all three parts present, and its type must parse, ignoring case, to a ResourceType. The
    /// stream is looked up as "id.module", which is the resource entry's file name.
    /// "$$Resource/Image/abc.png" finds "abc.png" and returns "api/resource/png/" followed by the
    /// new resource id. Any failed step returns null, which the caller logs as a warning.
    /// </summary>
    private string AddResource(
        string documentId, string thumbnail, Dictionary<string, MemoryStream> documentResources, IResourceService resourceService, IStorageSession session)
    {
        var m = resourceUrl.Match(thumbnail);
        if (m.Success == false)
        {
            return null;
        }

        string resourceTypeCode = null;
        string module = null;
        string id = null;
        if (m.Groups["resourceType"].Success)
        {
            resourceTypeCode = m.Groups["resourceType"].Value;
        }
        if (m.Groups["module"].Success)
        {
            module = m.Groups["module"].Value;
        }
        if (m.Groups["id"].Success)
        {
            id = m.Groups["id"].Value;
        }

        if (string.IsNullOrEmpty(resourceTypeCode) || string.IsNullOrEmpty(module) || string.IsNullOrEmpty(id))
        {
            return null;
        }

        if (!Enum.TryParse<ResourceType>(resourceTypeCode, ignoreCase: true, out var resType))
        {
            return null;
        }

        if (documentResources.TryGetValue(id + "." + module, out var stream))
        {
            var resEnvId = resourceService.AddResource(resType, module, stream.ToArray(), documentId, session);
            return $"api/resource/{module}/{resEnvId}";
        }

        return null;
    }
    /// <summary>
    /// One hour counted from each write; saving a key again starts its hour over.
    /// </summary>
    private static readonly DistributedCacheEntryOptions DefaultCacheOptions = new DistributedCacheEntryOptions
    {
        AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(1)
    };

    #endregion


    /// <summary>
    /// Copies a setting for logging, keeping only id, name, flag and type. Any string item longer
    /// than 10 characters is cut to its first 7 characters plus "...", so "abcdefghijkl" is logged
    /// as "abcdefg...". Other values are copied as they are.
    /// </summary>
    private static Setting CleanSetting(Setting setting)
    {
        var result = new Setting
        {
            Id = setting.Id,
            Name = setting.Name,
            NeedStream = setting.NeedStream,
            Type = setting.Type
        };

        foreach (var item in setting.Items)
        {
            if (item.Value is string str && str.Length > 10)
            {
                result.Items[item.Key] = str.Substring(0, 7) + "...";
            }
            else
            {
                result.Items[item.Key] = item.Value;
            }
        }

        return result;
    }
}
