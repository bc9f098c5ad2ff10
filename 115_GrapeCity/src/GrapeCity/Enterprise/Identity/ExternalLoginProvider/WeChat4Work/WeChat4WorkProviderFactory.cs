/*
 * Describes the settings a WeChat4Work login provider accepts, with defaults, value types and
 * deletion rules, and builds providers from supplied settings. CreateAsync checks its arguments,
 * hands the temporary data store to the static WeChat4WorkAccessTokenMgr, and only then constructs
 * a WeChat4WorkProvider with the same store. No real asynchronous work happens: the provider is
 * returned in an already completed task.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkProviderFactory : IExternalLoginProviderFactory
    {
        /// <summary>
        /// The first three items carry their own key as a placeholder value and set no restriction
        /// or value type, so they keep the ConfigurationItem defaults. MaxConcurrentRequests
        /// defaults to 4, the three switches default to false, the sync interval defaults to 48,
        /// and ApiBaseAddress is the only item marked Optional. The backing store is an array, so
        /// calling Add or Remove through IList throws NotSupportedException.
        /// </summary>
        private readonly IList<ConfigurationItem> _supportedSettings = new ConfigurationItem[]
        {
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemCorpId) {Value = "CorpId"},
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemSecret) {Value = "Secret"},
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemAgentId) {Value = "AgentId"},
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemMaxConcurrentRequests)
            {
                Restriction = ConfigurationItemRestriction.MayNotDelete,
                ValueType = ConfigurationItemValueType.Int,
                Value = 4
            },
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemEnableQRCodeLogin)
            {
                Restriction = ConfigurationItemRestriction.MayNotDelete,
                ValueType = ConfigurationItemValueType.Bool,
                Value = false
            },
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemEnableSendingMessage)
            {
                Restriction = ConfigurationItemRestriction.MayNotDelete,
                ValueType = ConfigurationItemValueType.Bool,
                Value = false
            },
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemEnableAutoSync)
            {
                Restriction = ConfigurationItemRestriction.MayNotDelete,
                ValueType = ConfigurationItemValueType.Bool,
                Value = false
            },
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemAutoSyncInterval)
            {
                Restriction = ConfigurationItemRestriction.MayNotDelete,
                ValueType = ConfigurationItemValueType.Int,
                Value = 48
            },
            new ConfigurationItem(WeChat4WorkAuthenticationDefaults.SettingItemApiBaseAddress)
            {
                Restriction = ConfigurationItemRestriction.Optional,
                Value = WeChat4WorkAuthenticationDefaults.ApiBaseAddress
            },
        };

        public string ProviderName => WeChat4WorkAuthenticationDefaults.Issuer;

        public string Description => WeChat4WorkAuthenticationDefaults.Description;

        /// <summary>
        /// Returns the field itself, not a copy.
        /// </summary>
        public IEnumerable<ConfigurationItem> SupportedSettings => _supportedSettings;

        /// <summary>
        /// Null settings or a null tmpDataStore throw ArgumentNullException before anything is
        /// initialised. The logger is not checked and is passed on as given.
        /// </summary>
        public Task<IExternalLoginProvider> CreateAsync(IEnumerable<ConfigurationItem> settings, ILogger logger, ITmpDataStore tmpDataStore)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (tmpDataStore == null)
            {
                throw new ArgumentNullException(nameof(tmpDataStore));
            }

            // This runs on every CreateAsync call and always before the provider is constructed.
            WeChat4WorkAccessTokenMgr.Initialize(tmpDataStore);

            var provider = new WeChat4WorkProvider(settings, logger, tmpDataStore);
            // The cast is needed because Task<T> is invariant: without it, FromResult would yield
            // a Task<WeChat4WorkProvider>, which does not convert to Task<IExternalLoginProvider>.
            return Task.FromResult((IExternalLoginProvider)provider);
        }
    }
}
