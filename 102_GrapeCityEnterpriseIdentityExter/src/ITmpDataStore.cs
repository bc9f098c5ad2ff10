/*
 * Async key-value store for temporary data. Entries can be added or updated with an expiry
 * interval, read, deleted, or read and deleted in one call.
 */
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface ITmpDataStore
    {
        Task<bool> AddOrUpdateAsync<TDataModel>(string key, TDataModel data, TimeSpan expirationInterval);

        Task<TDataModel> GetAsync<TDataModel>(string key);

        Task DeleteAsync(string key);

        Task<TDataModel> GetAndThenDeleteAsync<TDataModel>(string key);
    }
}
