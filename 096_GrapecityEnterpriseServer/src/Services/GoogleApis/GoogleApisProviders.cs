using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Util.Store;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    /// <summary>
    /// Authorization code flows for sending e-mail through the Gmail API (scope gmail.send,
    /// offline access); forceGetRefreshToken asks for consent again so that Google hands out a
    /// refresh token.
    /// </summary>
    internal class AuthorizationCodeFlowProvider : IAuthorizationCodeFlowProvider
    {
        private const string GmailSendScope = "https://www.googleapis.com/auth/gmail.send";

        public IAuthorizationCodeFlow CreateFlow(string clientId, string clientSecret, IDataStore dataStore = null, bool forceGetRefreshToken = false)
        {
            return new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets { ClientId = clientId, ClientSecret = clientSecret },
                Scopes = new[] { GmailSendScope },
                DataStore = dataStore ?? new NullDataStore(),
                Prompt = forceGetRefreshToken ? "consent" : null
            });
        }
    }

    /// <summary>
    /// Flows whose tokens are kept under the user id; without one, under the account key the
    /// e-mail settings store their tokens with ("google_apis_user_account").
    /// </summary>
    internal class FlowMetaDataProvider : IFlowMetaDataProvider
    {
        internal const string DefaultUserId = "google_apis_user_account";

        private readonly IAuthorizationCodeFlowProvider _flowProvider;

        public FlowMetaDataProvider(IAuthorizationCodeFlowProvider flowProvider)
        {
            _flowProvider = flowProvider;
        }

        public FlowMetaData CreateFlowMetaData(string clientId, string clientSecret, string userId, IDataStore dataStore, bool forceGetRefreshToken = false)
        {
            return new FlowMetaData(_flowProvider.CreateFlow(clientId, clientSecret, dataStore, forceGetRefreshToken), userId ?? DefaultUserId);
        }
    }

    /// <summary>
    /// Token stores: Configuration keeps the tokens in the e-mail settings ("googleTokens" of the
    /// server:smtp group, the organization's own group when it has one), Temp in memory for one
    /// test, Null nowhere.
    /// </summary>
    internal class DataStoreProvider : IDataStoreProvider
    {
        private const string SettingsGroup = "server:smtp";

        private readonly IConfiguration _configuration;
        private readonly IConfigurationService _configurationService;

        public DataStoreProvider(IConfiguration configuration, IConfigurationService configurationService)
        {
            _configuration = configuration;
            _configurationService = configurationService;
        }

        public IDataStore CreateDataStore(DataStoreType type, string tenantId, bool detectValidKey = true)
        {
            switch (type)
            {
                case DataStoreType.Configuration:
                    var key = string.IsNullOrEmpty(tenantId) || tenantId == "global" ? SettingsGroup : $"{tenantId}:{SettingsGroup}";
                    if (detectValidKey && _configuration[key + ":googleTokens"] == null)
                    {
                        key = _configurationService.GetTheValidKey(SettingsGroup);
                    }
                    return new ConfigurationDataStore(_configuration, key + ":googleTokens");
                case DataStoreType.Temp:
                    return new MemoryDataStore();
                default:
                    return new NullDataStore();
            }
        }

        /// <summary>
        /// The tokens as one JSON object (key: token) in a configuration value.
        /// </summary>
        private class ConfigurationDataStore : IDataStore
        {
            private readonly IConfiguration _configuration;
            private readonly string _settingKey;
            private readonly object _lock = new object();

            public ConfigurationDataStore(IConfiguration configuration, string settingKey)
            {
                _configuration = configuration;
                _settingKey = settingKey;
            }

            private Dictionary<string, JToken> Read()
            {
                var json = _configuration[_settingKey];
                return string.IsNullOrEmpty(json)
                    ? new Dictionary<string, JToken>()
                    : JsonConvert.DeserializeObject<Dictionary<string, JToken>>(json) ?? new Dictionary<string, JToken>();
            }

            private void Write(Dictionary<string, JToken> tokens)
            {
                _configuration[_settingKey] = JsonConvert.SerializeObject(tokens);
            }

            public Task StoreAsync<T>(string key, T value)
            {
                lock (_lock)
                {
                    var tokens = Read();
                    tokens[key] = JToken.FromObject(value);
                    Write(tokens);
                }
                return Task.CompletedTask;
            }

            public Task DeleteAsync<T>(string key)
            {
                lock (_lock)
                {
                    var tokens = Read();
                    if (tokens.Remove(key))
                    {
                        Write(tokens);
                    }
                }
                return Task.CompletedTask;
            }

            public Task<T> GetAsync<T>(string key)
            {
                var tokens = Read();
                return Task.FromResult(tokens.TryGetValue(key, out var token) ? token.ToObject<T>() : default);
            }

            public Task ClearAsync()
            {
                lock (_lock)
                {
                    Write(new Dictionary<string, JToken>());
                }
                return Task.CompletedTask;
            }
        }

        private class MemoryDataStore : IDataStore
        {
            private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

            public Task StoreAsync<T>(string key, T value)
            {
                _values[key] = JsonConvert.SerializeObject(value);
                return Task.CompletedTask;
            }

            public Task DeleteAsync<T>(string key)
            {
                _values.TryRemove(key, out _);
                return Task.CompletedTask;
            }

            public Task<T> GetAsync<T>(string key)
            {
                return Task.FromResult(_values.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : default);
            }

            public Task ClearAsync()
            {
                _values.Clear();
                return Task.CompletedTask;
            }
        }
    }

    public static class GoogleApisServiceExtensions
    {
        public static IServiceCollection AddGoogleApisService(this IServiceCollection services)
        {
            services.AddSingleton<IAuthorizationCodeFlowProvider, AuthorizationCodeFlowProvider>();
            services.AddSingleton<IFlowMetaDataProvider, FlowMetaDataProvider>();
            services.AddSingleton<IDataStoreProvider, DataStoreProvider>();
            return services;
        }
    }
}
