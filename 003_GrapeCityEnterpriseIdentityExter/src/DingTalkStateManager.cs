/*
 * Creates random state tokens and checks them later against a temporary data store, with each
 * token kept for two hours.
 */
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkStateManager
    {
        private readonly ITmpDataStore _tmpDataStore;

        public DingTalkStateManager(ITmpDataStore tmpDataStore)
        {
            _tmpDataStore = tmpDataStore;
        }

        public async Task<string> NewStateAsync()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            var state = Guid.NewGuid().ToString("N");
            // The token is stored under itself as the key, so validation needs only the token.
            await _tmpDataStore.AddOrUpdateAsync(state, state, TimeSpan.FromHours(2));
            return state;
        }

        public async Task<bool> ValidateStateAsync(string state)
        {
            string s;
            // Returns true only when the store hands back a value equal to the given state. The
            // entry is not removed here.
            return (s = await _tmpDataStore.GetAsync<string>(state)) == state;
        }
    }
}
