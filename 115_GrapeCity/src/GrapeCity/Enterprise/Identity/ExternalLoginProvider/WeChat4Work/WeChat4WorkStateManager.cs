/*
 * Issues login state tokens by storing each new token in the temporary data store, mapped to its
 * redirect URI for two hours. Validation looks the token up and succeeds only when a non-blank URI
 * comes back.
 */
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkStateManager
    {
        private readonly ITmpDataStore _tmpDataStore;

        protected WeChat4WorkStateManager()
        {
        }

        public WeChat4WorkStateManager(ITmpDataStore tmpDataStore)
        {
            _tmpDataStore = tmpDataStore;
        }

        public async Task<string> NewStateAsync(string redirectUri = "~/")
        {
            // The "N" format gives 32 hex digits with no hyphens.
            var state = Guid.NewGuid().ToString("N");

            // A blank or whitespace redirect URI is stored as "~/". The entry is kept for two
            // hours.
            await _tmpDataStore.AddOrUpdateAsync(
                state,
                string.IsNullOrWhiteSpace(redirectUri) ? "~/" : redirectUri,
                TimeSpan.FromHours(2));

            return state;
        }

        public async Task<(bool success, string redirectUri)> ValidateStateAsync(string state)
        {
            var redirectUri = await _tmpDataStore.GetAsync<string>(state);
            // An unknown or expired state yields no URI, so success is false. The entry is not
            // removed after it is read.
            return (!string.IsNullOrWhiteSpace(redirectUri), redirectUri);
        }
    }
}
