using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// The factory's own part: the channel providers it holds and the setting store each call
    /// works with. A provider reads its settings from the ambient store (CurrentSettingStore),
    /// which GetChannel and CreateTempStore set for the current asynchronous flow.
    /// </summary>
    internal partial class DefaultNotificationChannelProviderFactory
    {
        private static readonly AsyncLocal<SettingStoreHolder> _currentSettingStore = new AsyncLocal<SettingStoreHolder>();

        /// <summary>
        /// The setting store of the channel in use on this flow; null when none was chosen.
        /// </summary>
        private static INotificationChannelSettingStore CurrentSettingStore
        {
            get => _currentSettingStore.Value?.SettingStore;
            set
            {
                if (_currentSettingStore.Value == null)
                {
                    _currentSettingStore.Value = new SettingStoreHolder();
                }
                _currentSettingStore.Value.SettingStore = value;
            }
        }

        /// <summary>
        /// A provider may only be used after GetChannel (or CreateTempStore) gave it a store, and a
        /// configuration store must be the provider's own.
        /// </summary>
        private static void CheckSettingStore(string provider, string store, INotificationChannelSettingStore currentStore)
        {
            if (currentStore == null)
            {
                throw new InvalidOperationException($"No setting store is selected for the notification channel '{provider}'.");
            }
            if (currentStore is DefaultNotificationChannelSettingStore configurationStore && configurationStore.StoreName != store)
            {
                throw new InvalidOperationException($"The setting store '{configurationStore.StoreName}' does not belong to the notification channel '{provider}'.");
            }
        }

        public static void RegisterServices(IServiceCollection services)
        {
            services.AddSingleton<INotificationChannelProviderFactory, DefaultNotificationChannelProviderFactory>();
        }

        private readonly IServiceProvider _serviceProvider;
        private readonly IReadOnlyList<INotificationChannelProvider> _providers;

        public DefaultNotificationChannelProviderFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _providers = new INotificationChannelProvider[]
            {
                new EmailNotificationChannelProvider(serviceProvider),
                new SlackNotificationChannelProvider(serviceProvider.GetRequiredService<ILogger<SlackNotificationChannelProvider>>()),
                new WeChat4WorkNotificationChannelProvider(serviceProvider.GetRequiredService<ILogger<WeChat4WorkNotificationChannelProvider>>()),
                new MSTeamsNotificationChannelProvider(serviceProvider.GetRequiredService<ILogger<MSTeamsNotificationChannelProvider>>())
            };
        }

        private INotificationChannelProvider FindProvider(string name)
        {
            return _providers.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Names of the channels the predicate accepts, each judged with its own setting store for
        /// these user claims (so "enabled" reads the user's tenant settings). No predicate: all.
        /// </summary>
        public IReadOnlyList<string> GetChannelNames(Predicate<INotificationChannelProvider> predicate = null, IEnumerable<Claim> userClaims = null)
        {
            var names = new List<string>();
            foreach (var provider in _providers)
            {
                CurrentSettingStore = GetStore(provider.Name, userClaims);
                if (predicate == null || predicate(provider))
                {
                    names.Add(provider.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// The channel of that name, set to work with the given store or, without one, with its
        /// configuration store for these user claims. Null for an unknown name.
        /// </summary>
        public INotificationChannelProvider GetChannel(string name, IEnumerable<Claim> userClaims = null, INotificationChannelSettingStore store = null)
        {
            var provider = FindProvider(name);
            if (provider == null)
            {
                return null;
            }
            CurrentSettingStore = store ?? GetStore(provider.Name, userClaims);
            return provider;
        }

        /// <summary>
        /// The configuration store of the channel's settings group ("server:{StoreName}"), scoped
        /// to the tenant of the user claims where the settings are tenant settings.
        /// </summary>
        public INotificationChannelSettingStore GetStore(string channelName, IEnumerable<Claim> userClaims = null)
        {
            var provider = FindProvider(channelName) ?? throw new ArgumentException($"Unknown notification channel '{channelName}'.", nameof(channelName));
            return new DefaultNotificationChannelSettingStore(provider.StoreName, _serviceProvider.GetRequiredService<IConfigurationService>(), userClaims);
        }

        /// <summary>
        /// A store over the given values (settings being tried out before they are saved); it is
        /// the current store until it is disposed.
        /// </summary>
        public ITempNotificationChannelSettingStore CreateTempStore(string validKey, Dictionary<string, string> values)
        {
            var store = new TempNotificationChannelSettingStore(validKey, values ?? new Dictionary<string, string>());
            CurrentSettingStore = store;
            return store;
        }
    }
}
