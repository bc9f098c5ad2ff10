using System;
using System.IO;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    /// <summary>
    /// An uploaded, validated language package waiting to be committed (LanguagePackageController
    /// upload → commit). Sessions live 30 minutes.
    /// </summary>
    internal sealed class UploadLanguagePackContext : IUploadLanguagePackContext
    {
        public string SessionId { get; set; } = Guid.NewGuid().ToString("N");
        public PackageManifest Manifest { get; set; }
        public byte[] ArchiveBytes { get; set; }
    }

    /// <summary>Upload sessions in this process's memory (single server).</summary>
    internal sealed class MemoryUploadLanguagePackageService : IUploadLanguagePackageService
    {
        private static readonly ExpirationDictionary<string, IUploadLanguagePackContext> _cache = new ExpirationDictionary<string, IUploadLanguagePackContext>();

        public void Add(IUploadLanguagePackContext context) => _cache.Add(context.SessionId, context, TimeSpan.FromMinutes(30));

        public IUploadLanguagePackContext CreateContext(PackageManifest manifest, MemoryStream archiveStream)
            => new UploadLanguagePackContext { Manifest = manifest, ArchiveBytes = archiveStream?.ToArray() };

        public void Remove(IUploadLanguagePackContext context) => _cache.Remove(context.SessionId);

        public bool TryGetContext(string sessionId, out IUploadLanguagePackContext context)
        {
            context = null;
            return !string.IsNullOrEmpty(sessionId) && _cache.TryGetValue(sessionId, out context);
        }
    }

    /// <summary>
    /// Upload sessions in the distributed cache (EnableMultipleServers), so the commit may reach
    /// another server than the upload.
    /// </summary>
    internal sealed class DistributedUploadLanguagePackageService : IUploadLanguagePackageService
    {
        private const string KeyPrefix = "upload-language-package:";
        private readonly IDistributedCache _cache;

        public DistributedUploadLanguagePackageService(IDistributedCache cache)
        {
            _cache = cache;
        }

        public void Add(IUploadLanguagePackContext context)
        {
            var json = JsonConvert.SerializeObject(new UploadLanguagePackContext
            {
                SessionId = context.SessionId,
                Manifest = context.Manifest,
                ArchiveBytes = context.ArchiveBytes,
            });
            _cache.SetString(KeyPrefix + context.SessionId, json, new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(30) });
        }

        public IUploadLanguagePackContext CreateContext(PackageManifest manifest, MemoryStream archiveStream)
            => new UploadLanguagePackContext { Manifest = manifest, ArchiveBytes = archiveStream?.ToArray() };

        public void Remove(IUploadLanguagePackContext context) => _cache.Remove(KeyPrefix + context.SessionId);

        public bool TryGetContext(string sessionId, out IUploadLanguagePackContext context)
        {
            context = null;
            if (string.IsNullOrEmpty(sessionId))
            {
                return false;
            }
            var json = _cache.GetString(KeyPrefix + sessionId);
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            context = JsonConvert.DeserializeObject<UploadLanguagePackContext>(json);
            return context != null;
        }
    }

    public static class UploadLanguagePackageServiceExtensions
    {
        /// <summary>
        /// Same mode rule as AddUploadCustomThemeService: only EnableMultipleServers=true selects
        /// the shared store (the distributed cache service, AddFennetixDistributedCacheService).
        /// </summary>
        public static IServiceCollection AddUploadCustomLanguagePackageService(this IServiceCollection services, IConfiguration configuration)
        {
            var multipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var multi) && multi;
            if (multipleServers)
            {
                services.AddSingleton<IUploadLanguagePackageService, DistributedUploadLanguagePackageService>();
            }
            else
            {
                services.AddSingleton<IUploadLanguagePackageService, MemoryUploadLanguagePackageService>();
            }
            return services;
        }
    }
}
