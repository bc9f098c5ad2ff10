/*
 * Builds DingTalk login providers and describes the settings they accept. SupportedSettings
 * publishes a fixed list of configuration items with their optionality, value types and defaults.
 * CreateAsync checks its inputs, hands the temporary data store to DingTalkAccessTokenMgr, and
 * only then constructs the DingTalkProvider, so that call happens before every provider is built.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkProviderFactory : IExternalLoginProviderFactory
    {
        public string ProviderName => DingTalkAuthenticationDefaults.AuthenticationScheme;

        public string Description => DingTalkAuthenticationDefaults.Description;

        /// <summary>
        /// Every call returns the same list instance, so its items are shared by all callers of
        /// this factory.
        /// </summary>
        public IEnumerable<ConfigurationItem> SupportedSettings => _supportedSettings;

        /// <summary>
        /// The list is an array seen as IList, so it has a fixed size and Add or Remove throw
        /// NotSupportedException. The first four items set no Restriction. The rest are optional
        /// with typed defaults: MaxConcurrentRequests is 4, AutomaticSynchronizationInterval is 48,
        /// both Booleans are false, and the QR code items hold descriptive placeholder text.
        /// </summary>
        readonly IList<ConfigurationItem> _supportedSettings = new ConfigurationItem[]
        {
                new(DingTalkAuthenticationDefaults.SettingItemCorpId) {Value = DingTalkAuthenticationDefaults.SettingItemCorpId},
                new(DingTalkAuthenticationDefaults.SettingItemAppKey) {Value = DingTalkAuthenticationDefaults.SettingItemAppKey},
                new(DingTalkAuthenticationDefaults.SettingItemAppSecret) {Value = DingTalkAuthenticationDefaults.SettingItemAppSecret},

                new(DingTalkAuthenticationDefaults.SettingItemAgentId) {Value = DingTalkAuthenticationDefaults.SettingItemAgentId},
                new(DingTalkAuthenticationDefaults.SettingItemMaxConcurrentRequests) {Restriction = ConfigurationItemRestriction.IsOptional,
                    ValueType = ConfigurationItemValueType.Long, Value = 4},

                new(DingTalkAuthenticationDefaults.SettingItemEnableQRCodeLogin) {Restriction = ConfigurationItemRestriction.IsOptional,
                    ValueType = ConfigurationItemValueType.Boolean, Value = false},
                new(DingTalkAuthenticationDefaults.SettingItemQRCodeAppId) {Restriction = ConfigurationItemRestriction.IsOptional, Value = "Scan Code AppId"},
                new(DingTalkAuthenticationDefaults.SettingItemQRCodeAppSecret) {Restriction = ConfigurationItemRestriction.IsOptional, Value ="Scan Code AppSecret"},

                new(DingTalkAuthenticationDefaults.SettingItemEnableSendingMessage) {Restriction = ConfigurationItemRestriction.IsOptional,
                    ValueType = ConfigurationItemValueType.Boolean, Value = false},

                new(DingTalkAuthenticationDefaults.SettingItemEnableAutomaticSync)
                {
                    Restriction = ConfigurationItemRestriction.IsOptional,
                    ValueType = ConfigurationItemValueType.Boolean,
                    Value = false
                },
                new(DingTalkAuthenticationDefaults.SettingItemAutomaticSyncInterval)
                {
                    Restriction = ConfigurationItemRestriction.IsOptional,
                    ValueType = ConfigurationItemValueType.Long,
                    Value = 48
                },
                new(DingTalkAuthenticationDefaults.SettingItemApiBaseAddress)
                {
                    Restriction = ConfigurationItemRestriction.IsOptional,
                    Value = DingTalkAuthenticationDefaults.ApiBaseAddress
                }
        };

        /// <summary>
        /// Completes synchronously. Only settings and tmpDataStore are checked for null, so a null
        /// logger is passed through to the provider unchanged.
        /// </summary>
        public Task<IExternalLoginProvider> CreateAsync(IEnumerable<ConfigurationItem> settings,
            Microsoft.Extensions.Logging.ILogger logger, ITmpDataStore tmpDataStore)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (tmpDataStore == null) throw new ArgumentNullException(nameof(tmpDataStore));

            // This runs on every CreateAsync call, with whichever store that call supplies.
            DingTalkAccessTokenMgr.Initialize(tmpDataStore);

            var dt = new DingTalkProvider(settings, logger, tmpDataStore);
            return Task.FromResult<IExternalLoginProvider>(dt);
        }
    }
}
