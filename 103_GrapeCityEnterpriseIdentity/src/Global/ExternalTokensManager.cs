using System;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;

namespace GrapeCity.Enterprise.Identity.Global
{
    /// <summary>
    /// A token an external sign-in left for the password grant: whose it is and the provider's token.
    /// </summary>
    public class ExternalTokenInfo
    {
        public string Provider { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// Keeps external sign-in tokens in the temporary store for an hour, under a random key that
    /// stands in for the password of the following password grant.
    /// </summary>
    public class ExternalTokensManager
    {
        private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);
        private readonly ITmpDataStore _store;

        public ExternalTokensManager(ITmpDataStore store)
        {
            _store = store;
        }

        public async Task<string> AddAsync(string provider, string userId, string userName, string token)
        {
            var key = Guid.NewGuid().ToString("N");
            await _store.AddOrUpdateAsync(key, new ExternalTokenInfo { Provider = provider, UserId = userId, UserName = userName, Token = token }, Lifetime);
            return key;
        }

        public Task DeleteAsync(string key)
        {
            return _store.DeleteAsync(key);
        }

        public Task<ExternalTokenInfo> GetAsync(string key)
        {
            return string.IsNullOrEmpty(key) ? Task.FromResult<ExternalTokenInfo>(null) : _store.GetAsync<ExternalTokenInfo>(key);
        }
    }
}
