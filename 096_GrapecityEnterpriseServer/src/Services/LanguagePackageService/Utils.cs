/*
 * Reads language-package zip archives. It pulls the JSON manifest, parses every
 * language-resources.json config, and resolves the resource files a config lists for one language
 * code. It then converts each resource (JSON, RESX or a JS/TS exported object) into a JSON string.
 * ExtractLocaleDataWithTargetKeyAsync ties these together: it resolves files through
 * ExtractResourceFilesAsync, converts each one via ExtractLocaleAsync, which dispatches by
 * extension, and groups the results by target key and namespace. The per-format converters log
 * parse failures and return null, while failures reading the manifest or configs are logged and
 * rethrown. The class also holds the numeric error codes used by the package validators.
 */
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    public static class Utils
    {
        /// <summary>
        /// File name of the package manifest; ExtractManifestAsync matches it with Contains on the
        /// full entry path, while the validator compares it exactly against an entry's file name.
        /// </summary>
        public static readonly string MANIFEST_ENTRY = "manifest.txt";
        /// <summary>
        /// File name of each resource config; configs are found by EndsWith on the full path, so
        /// one archive may hold several, for example one per directory.
        /// </summary>
        public static readonly string RESOURCE_CONFIG_ENTRY = "language-resources.json";

        /// <summary>
        /// Numeric codes grouped in blocks of one hundred, one block per region below, so a code's
        /// block shows which group of checks it belongs to.
        /// </summary>
        public static class LanguagePackageError
        {
            #region general error
            public const int PackageIdEmpty = 100001;
            public const int PackageNotFound = 100002;
            public const int ContentIsEmpty = 100003;
            public const int GetAttachmentFailed = 100004;
            public const int ParameterEmpty = 100005;

            public const int ServerInternalError = 100101;
            public const int DisplayNameIsEmpty = 100102;
            public const int SessionIdIsEmpty = 100103;
            public const int SessionContextNotExist = 100104;

            #endregion

            #region validate file name
            public const int ManifestFileNotExist = 100200;
            public const int ManifestIsNull = 100201;
            public const int ManifestContentError = 100202;
            public const int DisplayNameIsDuplicate = 100203;
            public const int ArchiveValidateError = 100204;
            public const int LanguageCodeError = 100205;
            public const int LanguageCodeDuplicatedError = 100206;
            public const int CyravexVersionError = 100207;
            public const int CyravexEditionError = 100208;
            public const int DisplayNameReservedError = 100209;
            public const int LangaugeCodeReservedError = 100210;
            public const int DisplayNameDuplicateOfficialPackageError = 100211;
            #endregion

            #region validate file architecture
            public const int FileCountError = 100300;
            public const int FileStructureError = 100301;
            public const int ResourceConfigFileError = 100302;
            public const int FileArchitectureValidateSelfError = 100303;
            #endregion

            #region validate file content
            public const int JSTSFileNoExport = 100400;
            public const int DeleteItemError = 100401;
            public const int InsertItemError = 100402;
            public const int ModifiedItemError = 100403;
            public const int ValidateFileContentError = 100404;
            public const int UselessFileError = 100405;
            #endregion

            #region migrate custom langauge package
            public const int OfficialPackageNotFound = 100500;
            public const int TargetVersionEmptyError = 100501;
            public const int NoNeedMigration = 100502;
            #endregion

            #region validate common error
            public const int ValidateCommonError = 100600;
            #endregion

            #region no licenese for custom language
            public const int NoCLPFeature = 100700;
            public const string NoCLPFeatureMessage = "The feature of custom languaga package is not including by the current license";
            #endregion
        }

        /// <summary>
        /// Opens the stream as a read-only zip, takes the first entry whose path contains
        /// manifest.txt and deserializes it as JSON, tolerating comments and trailing commas. An
        /// unreadable or zero-length stream yields null rather than an exception. A missing
        /// manifest entry or an empty LanguageCode throws, and any exception inside the try is
        /// logged and rethrown.
        /// </summary>
        public async static Task<PackageManifest> ExtractManifestAsync(Stream stream)
        {
            if (!stream.CanRead || stream.Length == 0)
            {
                return null;
            }
            try
            {
                // leaveOpen is true, so the caller's stream stays open after this archive is
                // disposed.
                using var archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
                var manifestEntry = archive.Entries.FirstOrDefault(e => e.FullName.Contains(MANIFEST_ENTRY));
                if (manifestEntry == null)
                {
                    throw new Exception("Failed to extract manifest. There is no any manifest entry in the stream.");
                }

                using var manifestStream = manifestEntry.Open();
                var options = new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
                var manifest = await JsonSerializer.DeserializeAsync<PackageManifest>(manifestStream, options);
                if (string.IsNullOrEmpty(manifest.LanguageCode))
                {
                    throw new Exception("Invalid manifest format");
                }
                return manifest;
            }
            catch (Exception)
            {
                Log.Warning("[OfficialLngPackManagementService] extract manifest failed");
                throw;
            }
        }

        /// <summary>
        /// Deserializes every language-resources.json in an already opened archive, with
        /// case-insensitive property names. A null archive gives an empty list; a malformed config
        /// is logged and rethrown, so one bad config fails the whole call.
        /// </summary>
        public async static Task<IEnumerable<ResourceConfig>> ExtractResourceConfigsAsync(ZipArchive zipArchive)
        {
            var res = new List<ResourceConfig>();
            if (zipArchive == null)
            {
                return res;
            }
            try
            {
                var resourceConfigEntries = zipArchive.Entries.Where(e => e.FullName.EndsWith(RESOURCE_CONFIG_ENTRY));
                foreach (var entry in resourceConfigEntries)
                {
                    using var resourceConfigStream = entry.Open();
                    var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, PropertyNameCaseInsensitive = true };
                    var resConfig = await JsonSerializer.DeserializeAsync<ResourceConfig>(resourceConfigStream, options);
                    res.Add(resConfig);
                }

                return res;
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to extract resource config. Message:{0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Does the same as the archive overload, but opens the stream itself as a zip left open
        /// for the caller; a zero-length stream gives an empty list.
        /// </summary>
        public async static Task<IEnumerable<ResourceConfig>> ExtractResourceConfigsAsync(Stream stream)
        {
            var res = new List<ResourceConfig>();
            if (stream.Length == 0)
            {
                return res;
            }
            try
            {
                using var zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, true);
                var resourceConfigEntries = zipArchive.Entries.Where(e => e.FullName.EndsWith(RESOURCE_CONFIG_ENTRY));
                foreach (var entry in resourceConfigEntries)
                {
                    using var resourceConfigStream = entry.Open();
                    var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, PropertyNameCaseInsensitive = true };
                    var resConfig = await JsonSerializer.DeserializeAsync<ResourceConfig>(resourceConfigStream, options);
                    res.Add(resConfig);
                }

                return res;
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to extract resource config. Message:{0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// For one language code, collects the file list from every resource config that has a
        /// matching Resources item, and rewrites each file name from config-relative to a full
        /// archive path. Configs with no item for lngCode are skipped, so the result may be empty.
        /// </summary>
        public async static Task<List<ResourceFile>> ExtractResourceFilesAsync(ZipArchive zipArchive, string lngCode)
        {
            try
            {
                var res = new List<ResourceFile>();

                var resourceConfigEntries = zipArchive.Entries.Where(e => e.FullName.EndsWith(RESOURCE_CONFIG_ENTRY));
                foreach (var customConfig in resourceConfigEntries)
                {
                    using var resourceConfigStream = customConfig.Open();
                    var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, PropertyNameCaseInsensitive = true };
                    var config = await JsonSerializer.DeserializeAsync<ResourceConfig>(resourceConfigStream, options);
                    // Only the first item whose Lng equals lngCode is used, compared ordinally and
                    // case-sensitively.
                    var src = config.Resources.FirstOrDefault(r => r.Lng == lngCode);
                    if (src == null)
                    {
                        continue;
                    }

                    // Example: a config at pkg/en/language-resources.json gives baseDir pkg/en/,
                    // so a file named ./common.json becomes pkg/en/common.json, the form
                    // archive.GetEntry and the validator expect. Every occurrence of ./ in a name
                    // is replaced, and the ResourceFile objects are changed in place.
                    var baseDir = customConfig.FullName.Replace(RESOURCE_CONFIG_ENTRY, "");
                    foreach (var file in src.Files)
                    {
                        file.Name = file.Name.Replace("./", baseDir);
                    }
                    res.AddRange(src.Files);
                }

                return res.ToList();
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to extract resource config. Message:{0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds a map from target key to per-namespace locale data for one language. Each listed
        /// file is located by its full path, converted to a JSON string and tagged with the target
        /// keys and namespace from its ResourceFile. An exception while handling one file is logged
        /// and that file is left out, while a converter that returns null still contributes a null
        /// string.
        /// </summary>
        public async static Task<Dictionary<string, List<LocalData>>> ExtractLocaleDataWithTargetKeyAsync(string lngCode, Stream packageStream)
        {
            // The archive is created without leaveOpen, so disposing it at the end of the method
            // also closes packageStream.
            using var archive = new ZipArchive(packageStream, ZipArchiveMode.Read);
            List<ResourceFile> resourceConfigs = await ExtractResourceFilesAsync(archive, lngCode);
            var result = new List<EntryLocale>();
            foreach (var item in resourceConfigs)
            {
                try
                {
                    var entry = archive.GetEntry(item.Name);
                    var localeDataStr = await ExtractLocaleAsync(entry);
                    EntryLocale entryConfig = GetEntryConfig(item);
                    if (entryConfig == null)
                    {
                        continue;
                    }
                    entryConfig.LocaleData = localeDataStr;
                    result.Add(entryConfig);
                }
                catch (Exception ex)
                {
                    Log.Warning("Extract locale data error with file {0}.\n\tMessage:{1}", item.Name, ex.Message);
                }
            }

            // Grouping example: two files in namespace ns with TargetKeys "backend, web" produce
            // backend -> [ns: [data1, data2]] and web -> [ns: [data1, data2]]. A third file in
            // namespace other under backend adds a second LocalData to that key's list.
            Dictionary<string, List<LocalData>> targetResource = new();
            foreach (var resource in result)
            {
                foreach (var targetKey in resource.TargetKeys)
                {
                    if (!targetResource.ContainsKey(targetKey))
                    {
                        var localData = new LocalData()
                        {
                            NameSpace = resource.NameSpace,
                            LocaleData = new List<string>() { resource.LocaleData },
                        };
                        targetResource.Add(targetKey, new List<LocalData>() { localData });
                        continue;
                    }
                    // The key was found just above, so this lookup always succeeds; it only
                    // fetches the list to append to.
                    if (targetResource.TryGetValue(targetKey, out var resources))
                    {
                        var index = resources.FindIndex(l => l.NameSpace == resource.NameSpace);
                        if (index != -1)
                        {
                            resources[index].LocaleData.Add(resource.LocaleData);
                        }
                        else
                        {
                            var localData = new LocalData()
                            {
                                NameSpace = resource.NameSpace,
                                LocaleData = new List<string>() { resource.LocaleData }
                            };
                            resources.Add(localData);
                        }
                    }
                }
            }
            return targetResource;
        }

        /// <summary>
        /// Chooses a converter from the text after the last dot of the entry's file name. The match
        /// is case-sensitive, so .JSON or any unlisted extension yields null.
        /// </summary>
        private async static Task<string> ExtractLocaleAsync(ZipArchiveEntry entry)
        {
            var fullName = entry.Name;
            if (!fullName.Contains("."))
            {
                return null;
            }
            var index = fullName.LastIndexOf(".");
            var ext = fullName[(index + 1)..];
            switch (ext)
            {
                case "js":
                case "ts":
                    return await ExtractLocaleFromJSTSFileAsync(entry);
                case "json":
                    return await ExtractLocaleDataFromJSONFileAsync(entry);
                case "resx":
                    return await ExtractLocaleDataFromRESXFileAsync(entry);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Flattens a .resx file into a JSON object mapping each name to its value. It reads data
        /// elements directly under the root, takes the text of the first value child, and skips
        /// entries whose name or value is missing or empty. A repeated name makes Dictionary.Add
        /// throw, which, like any parse error, is logged and gives null.
        /// </summary>
        private async static Task<string> ExtractLocaleDataFromRESXFileAsync(ZipArchiveEntry entry)
        {
            var ext = GetExt(entry.Name);
            if (!string.Equals(ext, "resx"))
            {
                return null;
            }
            try
            {
                var doc = new XmlDocument();
                await using Stream fs = entry.Open();
                XmlReaderSettings set = new XmlReaderSettings();
                set.IgnoreComments = true;//忽略Xml注释
                using (XmlReader xmlReader = XmlReader.Create(fs, set))
                {
                    doc.Load(xmlReader);
                    XmlNodeList nodelist = doc.DocumentElement.ChildNodes;
                    var dict = new Dictionary<string, string>();
                    foreach (XmlNode node in nodelist)
                    {
                        // 读取xml节点信息
                        if (node.Name == "data")
                        {
                            string strName = string.Empty, strValue = string.Empty;
                            // 判断节点属性是否存在
                            if (node.Attributes["name"]?.Value == null)
                            {
                                strName = null;
                            }
                            else
                            {
                                strName = node.Attributes["name"].Value;
                            }
                            for (var cldNode = node.FirstChild; cldNode != null; cldNode = cldNode.NextSibling)
                            {
                                if (cldNode.Name == "value")
                                {
                                    strValue = cldNode.InnerText;
                                    break;
                                }
                            }
                            if (!string.IsNullOrEmpty(strName) && !string.IsNullOrEmpty(strValue))
                            {
                                dict.Add(strName, strValue);
                            }
                        }
                    }
                    var content = JsonSerializer.Serialize(dict, typeof(Dictionary<string, string>), new JsonSerializerOptions()
                    {
                        Encoder = JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All),
                    });
                    return content;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[LocaleExtractor] extract locale data from {0} error.\n\tException message: {1}", entry.FullName, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Parses the JSON entry, dropping comments and accepting trailing commas, then writes it
        /// back indented. The round trip checks that the entry is valid JSON and normalises its
        /// layout; invalid JSON is logged and gives null.
        /// </summary>
        private async static Task<string> ExtractLocaleDataFromJSONFileAsync(ZipArchiveEntry entry)
        {
            var ext = GetExt(entry.Name);
            if (!string.Equals(ext, "json"))
            {
                return null;
            }
            try
            {
                await using Stream openStreamTask = entry.Open();
                using var doc = await JsonDocument.ParseAsync(openStreamTask, options: new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                using (var memoryStream = new MemoryStream())
                {
                    var opts = new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All) };
                    using (var writer = new Utf8JsonWriter(memoryStream, opts))
                    {
                        doc.WriteTo(writer);
                        // The writer buffers its output, so it must be flushed before the memory
                        // stream's bytes are read, or the string could be empty or cut short.
                        await writer.FlushAsync();
                        var localeStr = new UTF8Encoding().GetString(memoryStream.ToArray());
                        return localeStr;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[LocaleExtractor] extract locale data from {0} error.\n\tException message: {1}", entry.FullName, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Turns a JS/TS file holding an exported object literal into JSON text line by line,
        /// without a JS parser. Leading blank lines are skipped, and the first non-blank line is
        /// read but not copied; an opening brace is written only if that line starts with export.
        /// Each later line with a colon becomes a quoted key/value pair, lines made only of braces
        /// are dropped, and other lines are logged and skipped.
        /// </summary>
        private async static Task<string> ExtractLocaleFromJSTSFileAsync(ZipArchiveEntry entry)
        {
            var ext = GetExt(entry.Name);
            if (ext != "js" && ext != "ts")
            {
                return null;
            }
            StringBuilder fileTextBuilder = null;
            using var reader = new StreamReader(entry.Open());
            var text = reader.ReadLine()?.Trim();
            while (string.IsNullOrEmpty(text) && !reader.EndOfStream)
            {
                text = reader.ReadLine()?.Trim();
            }

            fileTextBuilder = new StringBuilder();
            if (text != null && text.StartsWith("export"))
            {
                fileTextBuilder.Append('{');
            }
            while (!reader.EndOfStream)
            {
                var lineText = await reader.ReadLineAsync();
                if (lineText != null)
                {
                    // Cuts from the first "//" outside a quoted string, so a quoted value containing
                    // "//", such as a URL, is kept whole.
                    var commentMarkIndex = IndexOfLineComment(lineText);
                    if (commentMarkIndex != -1)
                    {
                        lineText = lineText[..commentMarkIndex];
                    }
                    lineText = lineText.Trim();

                    if (!string.IsNullOrEmpty(lineText))
                    {
                        // The split is at the first colon, so a value may itself contain colons.
                        // Example: title: 'Hello', // note becomes title: 'Hello', after the
                        // comment cut, then key title and value 'Hello', emitted as
                        // "title":"Hello",.
                        var index = lineText.IndexOf(":");

                        if (index != -1)
                        {
                            var key = lineText[..index];
                            var value = lineText[(index + 1)..].TrimEnd(',');
                            fileTextBuilder.Append(AddDoubleQuotes(key));
                            fileTextBuilder.Append(":");
                            fileTextBuilder.Append(AddDoubleQuotes(value));
                            fileTextBuilder.Append(",");
                        }
                        else if (!lineText.Contains("{") && !lineText.Contains("}"))
                        {
                            Log.Warning("Skip extract locale data in line {0} from {1}.", lineText, entry.FullName);
                        }
                    }
                }
            }
            // The closing brace follows the last pair's trailing comma; the parse below accepts it
            // because AllowTrailingCommas is set.
            fileTextBuilder.Append("\n}");
            try
            {
                var localeStr = fileTextBuilder.ToString();
                if(localeStr == "{}")
                {
                    Log.Warning("Get no any locale data when extracting locale data from {0}.", entry.FullName);
                }
                // Round-trips through JsonObject to check that the assembled text is valid JSON
                // and to reserialize it compactly; if it is not valid, the error is logged and
                // null is returned.
                var jsonObject = JsonSerializer.Deserialize<JsonObject>(localeStr, options: new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip });
                return JsonSerializer.Serialize(jsonObject, new JsonSerializerOptions { WriteIndented = false, Encoder = JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All) });
            }
            catch (Exception ex)
            {
                Log.Warning("Extract locale data from {0} error.\n\tException message: {1}", entry.FullName, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Maps a ResourceFile to its target keys and namespace. A null TargetKeys defaults to the
        /// single key backend; otherwise the comma list is split and trimmed, so "web, admin" gives
        /// web and admin.
        /// </summary>
        private static EntryLocale GetEntryConfig(ResourceFile resourceFile)
        {
            if (resourceFile == null)
            {
                return null;
            }

            var targetKeys = new List<string>();
            if (resourceFile.TargetKeys == null)
            {
                targetKeys.Add("backend");
            }
            else
            {
                targetKeys = resourceFile?.TargetKeys.Split(',').Select(t => t.Trim()).ToList();
            }
            if (targetKeys.Count == 0)
            {
                return null;
            }

            return new EntryLocale(targetKeys, resourceFile.NameSpace);
        }

        /// <summary>
        /// Returns the text after the last dot, so a.b.json gives json; a null or empty name, or
        /// one without a dot, gives null.
        /// </summary>
        private static string GetExt(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !fileName.Contains("."))
            {
                return null;
            }
            var index = fileName.LastIndexOf(".");
            var ext = fileName[(index + 1)..];
            return ext;
        }

        private static int IndexOfLineComment(string line)
        {
            char quote = '\0';
            // Stops one character short of the end because each step may look at line[i + 1].
            for (var i = 0; i < line.Length - 1; i++)
            {
                var c = line[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'' || c == '`')
                {
                    quote = c;
                }
                else if (c == '/' && line[i + 1] == '/')
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Normalises a key or value to a JSON string literal. Text already starting with a double
        /// quote is returned as is, and single-quoted text is unwrapped and re-escaped. Anything
        /// else, such as a bare identifier key, is simply wrapped in double quotes, and blank text
        /// gives null.
        /// </summary>
        private static string AddDoubleQuotes(string text)
        {
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (text.StartsWith("\""))
            {
                return text;
            }
            if (text.StartsWith("'"))
            {
                // Example: 'It\'s' loses its outer quotes to become It\'s, then the escaped quote
                // is unescaped to give It's, and the result is "It's". Trim removes every leading
                // and trailing single quote, inner double quotes end up escaped once, and tabs
                // become \t.
                text = text.Trim('\'')
                    .Replace("\\'", "'")
                    .Replace("\\\"", "\"")
                    .Replace("\"", "\\\"")
                    .Replace("\t", "\\t");
            }

            return "\"" + text + "\"";
        }
    }
}
