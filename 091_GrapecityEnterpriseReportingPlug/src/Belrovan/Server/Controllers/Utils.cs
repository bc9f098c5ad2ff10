using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Grapecity.Enterprise.Reporting.Plugin;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Server.Controllers
{
    public static class Utils
    {
        private const string EnableDocumentDraftKey = "portal:portal:EnableDocumentDraft";
        private const string SystemCachingSettingsKey = "reports:reporting:cachingSettings";

        public static bool EnableDocumentDraft(IConfiguration settings)
        {
            return bool.TryParse(settings[EnableDocumentDraftKey], out var enabled) && enabled;
        }

        /// <summary>
        /// Stored document ids are GUIDs, optionally with a ".revision" suffix or the draft prefix;
        /// anything else is a readable name to be resolved.
        /// </summary>
        public static bool IsId(string id)
        {
            return StorageDocumentId.TryParse(id, out var documentId) && Guid.TryParse(DocumentDraft.ParseId(documentId.DocId), out _);
        }

        public static bool TryParseStorageDocumentId(string id)
        {
            return IsId(id);
        }

        public static bool TryParseTemporaryId(string id, out string temporaryId)
        {
            return Grapecity.Enterprise.WorkerApp.Utils.TryParseTemporaryId(id, out temporaryId);
        }

        /// <summary>
        /// The system caching settings kept as JSON under reports:reporting:cachingSettings; null
        /// when none are set.
        /// </summary>
        public static SystemCachingSettings ReadSystemCachingSettings(IConfiguration settings)
        {
            var json = settings[SystemCachingSettingsKey];
            return string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<SystemCachingSettings>(json);
        }

        public static bool IsExportCachingEnabled(ReportCachingSettings reportCachingSettings)
        {
            return reportCachingSettings != null && reportCachingSettings.CacheEnabled && reportCachingSettings.ReportCacheEnabled;
        }

        /// <summary>
        /// A hash of the report id, the current user and the given parts in their order.
        /// </summary>
        public static string GenerateCacheKey(List<string> parts, IStorageSession storageSession, string reportId)
        {
            var source = string.Join("|", new[] { reportId, storageSession.CurrentUser?.Key }.Concat(parts.Select(p => p ?? string.Empty)));
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
        }

        public static byte[] ReadStreamToByteArray(Stream stream)
        {
            using var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }

        public static DateTimeOffset ConvertCachingExpirationToDateTimeOffset(ReportCachingSettings reportCachingSettings)
        {
            var now = DateTimeOffset.Now;
            var value = reportCachingSettings.Value;
            switch (reportCachingSettings.Interval)
            {
                case Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Hour:
                    return now.AddHours(value);
                case Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Day:
                    return now.AddDays(value);
                case Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Week:
                    return now.AddDays(7 * value);
                case Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Month:
                    return now.AddMonths(value);
                default:
                    throw new NotSupportedException("CachingInterval");
            }
        }

        /// <summary>
        /// Sets one key of the document's JSON meta, keeping the others.
        /// </summary>
        public static void SetMeta<T>(Envelope<T> document, string key, string[] values) where T : Document
        {
            var meta = string.IsNullOrEmpty(document.Value.Meta)
                ? new Dictionary<string, object>()
                : JsonSerializer.Deserialize<Dictionary<string, object>>(document.Value.Meta);
            meta[key] = values;
            document.Value.Meta = JsonSerializer.Serialize(meta);
        }

        public static string MakeFileName(string title, string fileExt)
        {
            return title + (!string.IsNullOrEmpty(fileExt) && fileExt.StartsWith(".") ? fileExt : "." + fileExt);
        }

        public static string GetUserFunctionsLanguageName<TLanguage>(TLanguage language) where TLanguage : struct, Enum
        {
            return Enum.GetName(language);
        }
    }
}
