using System.Collections.Concurrent;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;

namespace IdentityPlugins.Tests;

/// <summary>In-memory ITmpDataStore the identity service would hand the login providers.</summary>
internal sealed class MemoryTmpDataStore : ITmpDataStore
{
    private readonly ConcurrentDictionary<string, (object Data, DateTime Expires)> _items = new();

    public Task<bool> AddOrUpdateAsync<T>(string key, T data, TimeSpan expirationInterval)
    {
        _items[key] = (data, DateTime.UtcNow + expirationInterval);
        return Task.FromResult(true);
    }

    public Task<T> GetAsync<T>(string key) =>
        Task.FromResult(_items.TryGetValue(key, out var item) && item.Expires > DateTime.UtcNow ? (T)item.Data : default);

    public Task DeleteAsync(string key)
    {
        _items.TryRemove(key, out _);
        return Task.CompletedTask;
    }

    public async Task<T> GetAndThenDeleteAsync<T>(string key)
    {
        var value = await GetAsync<T>(key);
        await DeleteAsync(key);
        return value;
    }
}
