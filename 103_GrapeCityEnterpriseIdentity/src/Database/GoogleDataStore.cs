using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;
using Google.Apis.Json;
using Google.Apis.Util.Store;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// Keeps the Google OAuth tokens of the Gmail sender in the identity database (google_data),
    /// one JSON row per key and type.
    /// </summary>
    public class GoogleDataStore : IDataStore
    {
        private readonly ISDbContext _dbContext;

        public GoogleDataStore(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        private static string GenerateStoredKey(string key, System.Type type) => $"{type.FullName}-{key}";

        public async Task StoreAsync<T>(string key, T value)
        {
            var storedKey = GenerateStoredKey(key, typeof(T));
            var data = NewtonsoftJsonSerializer.Instance.Serialize(value);
            var item = await _dbContext.GoogleData.FindAsync(storedKey);
            if (item == null)
            {
                await _dbContext.GoogleData.AddAsync(new GoogleDataModel { Key = storedKey, Data = data });
            }
            else
            {
                item.Data = data;
            }

            await _dbContext.SaveChangesAsync();
        }

        public async Task DeleteAsync<T>(string key)
        {
            var item = await _dbContext.GoogleData.FindAsync(GenerateStoredKey(key, typeof(T)));
            if (item != null)
            {
                _dbContext.GoogleData.Remove(item);
                await _dbContext.SaveChangesAsync();
            }
        }

        public async Task<T> GetAsync<T>(string key)
        {
            var storedKey = GenerateStoredKey(key, typeof(T));
            var item = await _dbContext.GoogleData.AsNoTracking().FirstOrDefaultAsync(d => d.Key == storedKey);
            return item?.Data == null ? default : NewtonsoftJsonSerializer.Instance.Deserialize<T>(item.Data);
        }

        public async Task ClearAsync()
        {
            _dbContext.GoogleData.RemoveRange(_dbContext.GoogleData);
            await _dbContext.SaveChangesAsync();
        }
    }
}
