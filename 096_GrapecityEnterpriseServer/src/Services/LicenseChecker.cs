/*
 * Answers licensing questions for server plugins by combining three sources. The plugin repository
 * says which plugins are licensable and which document types they own. The licensed-plugin list
 * says which plugins are available at all. A JSON "pluginLicense" claim on the current HTTP user
 * carries per-plugin status and limits. Plugins that are not licensable are treated as unlimited
 * (-1 or Licensed), and plugins missing from the licensed list are treated as zero or unlicensed.
 * Document limits are compared against document counts queried through a storage session opened as
 * the local admin, and the claim is deserialized again on every call, so an active HttpContext is
 * required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Grapecity.Enterprise.Server.Plugins;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    public class LicenseChecker : ILicenseService
    {
        /// <summary>
        /// Maps each licensable plugin key to the keys of its document types; membership in this
        /// map is what makes a plugin count as licensable everywhere below.
        /// </summary>
        private readonly Dictionary<string, string[]> _LicenseablePluginDocumentTypes;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILicensedPlugins _licensedPlugins;
        private readonly List<IServerPlugin> _allPlugins;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILogger<LicenseChecker> _logger;

        public LicenseChecker(IHttpContextAccessor httpContextAccessor, ILicensedPlugins licensedPlugins, PluginRepository pluginRepository, IStorageSessionFactory sessionFactory, ILogger<LicenseChecker> logger)
        {
            _httpContextAccessor = httpContextAccessor;
            _licensedPlugins = licensedPlugins;
            _sessionFactory = sessionFactory;
            // ToDictionary throws if two licensable modules share a key.
            _LicenseablePluginDocumentTypes = pluginRepository.Modules.Where(l => l.Licenseable).ToDictionary(l => l.Key, l => l.DocumentTypes.Select(t => t.Key).ToArray());
            _allPlugins = pluginRepository.Modules.ToList();
            // Adds a fixed "data" entry owning the "dsc" document type; Dictionary.Add throws if
            // the repository already produced a licensable "data" key.
            _LicenseablePluginDocumentTypes.Add("data", new string[] { "dsc" });
            _logger = logger;
        }

        /// <summary>
        /// Returns true when the plugin is not in the licensed list at all, and false for
        /// non-licensable plugins, which have no document limit.
        /// </summary>
        public bool DocumentsExceedLicensedCount(string pluginKeyName)
        {
            var plugin = _licensedPlugins.FirstOrDefault(s => s.Key == pluginKeyName);
            if (plugin == null)
                return true;
            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKeyName))
                return false;

            var licenseKeyName = GetLicenseKeyNameByPluginKey(plugin.Key);
            if (!_LicenseablePluginDocumentTypes.TryGetValue(pluginKeyName, out var pluginDocuments))
            {
                // since the list plugins are 2 sets of PluginRepository.All and AppConfig.GetAllLicensedPlugins, the value maybe stalled.
                pluginDocuments = plugin.DocumentTypes.Select(s => s.Key).ToArray();
            }
            return DocumentsExceedLicensedCountImpl(licenseKeyName, pluginDocuments);
        }

        /// <summary>
        /// Returns 0 for a plugin that is not licensed and -1 for a non-licensable plugin;
        /// otherwise it returns the claim's DocumentCount under the mapped license key.
        /// </summary>
        public int GetLicensedDocumentsCount(string pluginKeyName)
        {
            var serverPlugin = _licensedPlugins.FirstOrDefault(s => s.Key == pluginKeyName);
            if (serverPlugin == null)
                return 0;
            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKeyName))
                return -1;

            return GetSpecificDocumentsLicensedCountImpl(GetLicenseKeyNameByPluginKey(pluginKeyName));
        }

        /// <summary>
        /// Example: a licensed count of 10 with 4 documents stored gives 6, while 3 licensed with 5
        /// stored is clamped to 0; -1 (unlimited) is passed through unchanged.
        /// </summary>
        public int GetLicensedDocumentsLeft(string pluginKeyName)
        {
            var serverPlugin = _licensedPlugins.FirstOrDefault(s => s.Key == pluginKeyName);
            if (serverPlugin == null)
                return 0;
            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKeyName))
                return -1;
            var liceneseCount = GetSpecificDocumentsLicensedCountImpl(GetLicenseKeyNameByPluginKey(pluginKeyName));
            if (liceneseCount != -1)
                return Math.Max(liceneseCount - LicensedDocumentsInUse(pluginKeyName), 0);
            return -1;
        }

        // if there is no certain license, return the all-blank PluginLicenseInfo
        // this method may affect performance, be vigilant
        public PluginLicenseInfo GetLicenseStatus(string pluginKey)
        {
            // Looks through all registered plugins, not just licensed ones, so a registered but
            // unlicensed plugin still gets its status from the claim.
            var plugin = _allPlugins.FirstOrDefault(s => s.Key == pluginKey);
            if (plugin == null)
            {
                _logger.LogDebug("The plugin with key as {0} is not registered.", pluginKey);

                return new PluginLicenseInfo
                {
                    PluginKey = pluginKey,
                    LicenseStatus = PureLicenseStatus.Unknown,
                    IsTrial = false,
                    ExpireDate = null,
                    AlertDate = null,
                    DocumentCount = 0,
                    ConcurrenceCount = 0
                };
            }

            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKey))
            {
                return new PluginLicenseInfo
                {
                    PluginKey = pluginKey,
                    LicenseStatus = PureLicenseStatus.Licensed,
                    IsTrial = false,
                    ExpireDate = null,
                    AlertDate = null,
                    DocumentCount = -1,
                    ConcurrenceCount = -1
                };
            }

            var pluginLicenseClaim = _httpContextAccessor.HttpContext.User.Claims.FirstOrDefault(s => s.Type == "pluginLicense");
            string pluginLicense = pluginLicenseClaim?.Value;
            if (String.IsNullOrEmpty(pluginLicense) || plugin == null)
                return new PluginLicenseInfo { PluginKey = pluginKey, DocumentCount = 0 };

            var pluginLicenses = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicense);
            // Null when the claim has no entry for this plugin key.
            var pluginLicenseInfo = pluginLicenses.FirstOrDefault(p => p.PluginKey == pluginKey);
            return pluginLicenseInfo;
        }

        /// <summary>
        /// True requires a Licensed or FeatureLicensed status and non-zero document and concurrence
        /// counts; -1 is non-zero, so unlimited counts pass.
        /// </summary>
        public bool HasLicense(string pluginKey)
        {
            var plugin = _licensedPlugins.FirstOrDefault(s => s.Key == pluginKey);
            if (plugin == null)
                return false;
            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKey))
                return true;

            var pluginLicenseClaim = _httpContextAccessor.HttpContext.User.FindFirst("pluginLicense");
            string pluginLicense = pluginLicenseClaim?.Value;
            if (String.IsNullOrEmpty(pluginLicense) || plugin == null)
                return false;

            var pluginLicenses = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicense);
            var pluginLicenseInfo = pluginLicenses.FirstOrDefault(p => p.PluginKey == pluginKey);
            if (pluginLicenseInfo != null)
            {
                if (pluginLicenseInfo.LicenseStatus == PureLicenseStatus.Licensed ||
                    pluginLicenseInfo.LicenseStatus == PureLicenseStatus.FeatureLicensed)
                {
                    if (pluginLicenseInfo.DocumentCount != 0 && pluginLicenseInfo.ConcurrenceCount != 0)
                        return true;
                }
            }
            return false;
        }

        public LicensedPluginEnum GetLicensedPlugins()
        {
            var context = _httpContextAccessor.HttpContext;
            // Delegates to an external static helper that reads the current HTTP context.
            var totalLicenseStatus = Belrovan.Server.License.LicenseHelper.GetLicensedPlugins(context);
            return totalLicenseStatus;
        }

        public LicenseCombinationStatus GetTotalLicenseStatus()
        {
            var context = _httpContextAccessor.HttpContext;
            var totalLicenseStatus = Belrovan.Server.License.LicenseHelper.GetTotalLicenseStatus(context);
            return totalLicenseStatus;
        }

        /// <summary>
        /// A licensed count of -1 never exceeds the limit and 0 always does. Otherwise stored
        /// documents of the given types are counted: with 5 licensed and 5 stored, 5 &lt;= 5
        /// returns true, so reaching the limit already counts as exceeding it.
        /// </summary>
        private bool DocumentsExceedLicensedCountImpl(string licenseKeyName, string[] documentTypes)
        {
            if (documentTypes == null || documentTypes.Length == 0)
                return false;

            var licensedCount = GetSpecificDocumentsLicensedCountImpl(licenseKeyName);

            if (licensedCount == -1)
                return false;

            if (licensedCount == 0)
                return true;

            // The local-admin session counts documents across all users, not just the caller's.
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var documentCount = session.Query<Document>().Count(d =>
                    documentTypes.Contains(d.Value.DocumentType));
                return licensedCount <= documentCount;
            }
        }

        /// <summary>
        /// Returns 0 when the claim is missing or has no matching entry.
        /// </summary>
        private int GetSpecificDocumentsLicensedCountImpl(string licenseKeyName)
        {
            var pluginLicenseClaim = _httpContextAccessor.HttpContext.User.FindFirst("pluginLicense");
            string pluginLicense = pluginLicenseClaim?.Value;
            if (String.IsNullOrEmpty(pluginLicense))
                return 0;
            var pluginLicenses = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicense);
            // Claim entries are keyed by plugin key, so each key is mapped to its license key name
            // before comparing.
            var pluginLicenseInfo = pluginLicenses.FirstOrDefault(p => GetLicenseKeyNameByPluginKey(p.PluginKey) == licenseKeyName);
            return pluginLicenseInfo?.DocumentCount ?? 0;
        }

        /// <summary>
        /// Maps licensable plugin keys to license key names: "data" becomes "Datasource",
        /// "dataMonitoring" becomes "DataMonitoring", and any other licensable key gets a suffix,
        /// so "reports" becomes "reports_documents". Non-licensable keys are returned unchanged.
        /// </summary>
        private string GetLicenseKeyNameByPluginKey(string pluginKey)
        {
            if (!_LicenseablePluginDocumentTypes.ContainsKey(pluginKey))
                return pluginKey;
            return pluginKey == "data" ? "Datasource" :
                    pluginKey == "dataMonitoring" ? "DataMonitoring" :
                                                    pluginKey + "_documents";
        }

        /// <summary>
        /// Counts stored documents whose type belongs to the plugin, returning 0 when the plugin is
        /// not licensed or owns no document types.
        /// </summary>
        private int LicensedDocumentsInUse(string pluginKeyName)
        {
            var plugin = _licensedPlugins.FirstOrDefault(s => s.Key == pluginKeyName);
            if (plugin == null)
                return 0;
            if (!_LicenseablePluginDocumentTypes.TryGetValue(pluginKeyName, out var pluginDocuments))
            {
                pluginDocuments = plugin.DocumentTypes.Select(s => s.Key).ToArray();
            }

            if (pluginDocuments.Length == 0)
                return 0;

            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                return session.Query<Document>().Where(s => pluginDocuments.Contains(s.Value.DocumentType)).Count();
            }
        }
    }
}
