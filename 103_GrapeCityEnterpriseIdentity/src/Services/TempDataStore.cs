/*
 * Stores arbitrary values as UTF-8 JSON bytes in the IdentityTempData table, keyed by string and
 * stamped with a UTC expiration time. Every public call opens its own DbContext and truncates the
 * key to 255 characters, so keys that share their first 255 characters address the same record.
 * Reads treat expired rows as missing. A background loop started by the constructor physically
 * deletes them every 15 minutes.
 */
namespace GrapeCity.Enterprise.Identity.Services
{
    using GrapeCity.Enterprise.Identity.Database;
    using GrapeCity.Enterprise.Identity.Database.Models;
    using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
    using GrapeCity.Enterprise.Identity.Global;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public class TempDataStore : ITmpDataStore
    {
        private readonly ISDbHelper _dbHelper;
        private readonly ILoggerFactory _loggerFactory;
        private readonly int _maxKeyLength = 255;
        private readonly TimeSpan _scanInterval = TimeSpan.FromMinutes(15);
        private readonly Task _cleanupTask;

        public TempDataStore(IConfiguration config,
            ILoggerFactory loggerFactory)
        {
            this._dbHelper = new ISDbHelper(config);
            this._loggerFactory = loggerFactory;
            // Starting in the constructor means cleanup runs for the instance's whole lifetime.
            // The loop has no exit or cancellation.
            this._cleanupTask = this.StartCleanupTask();
        }

        Task StartCleanupTask()
        {
            return Task.Run(async () =>
            {
                var logger = this._loggerFactory?.CreateLogger<TempDataStore>();
                while (true)
                {
                    try
                    {
                        // A fresh context per pass keeps tracked entities from piling up across
                        // iterations.
                        using var dbContext = this._dbHelper.GetISDbContext();
                        var rlt = await this.DeleteExpiredTempDataAsync(dbContext, DateTime.UtcNow);
                        if (rlt > 0)
                        {
                            logger?.LogInformation($"Successfully cleanup {rlt} expired temp data item(s).");
                        }
                    }
                    catch (Exception ex)
                    {
                        logger?.LogError(ex, $"Cleanup temp data failed.");
                    }
                    finally
                    {
                        // Placed in finally so a failed pass still waits the full interval before
                        // retrying instead of spinning.
                        await Task.Delay(this._scanInterval);
                    }
                }
            });
        }

        async Task<int> DeleteExpiredTempDataAsync(ISDbContext dbContext, DateTime expireTime)
        {
            // Uses <=, while GetAsync treats a row as live until its time is strictly passed. A
            // row expiring exactly now is therefore still readable but eligible for deletion.
            var records = await dbContext.IdentityTempData.Where(d => d.ExpirationTime <= expireTime).ToListAsync();
            if (records.Any())
            {
                dbContext.IdentityTempData.RemoveRange(records);
                await dbContext.SaveChangesAsync();
                return records.Count;
            }
            return 0;
        }
        byte[] GetModelData<TDataModel>(TDataModel model)
        {
            // serialize the model to Json
            string serializedModel = JsonConvert.SerializeObject(model);
            // change Json type to bytes type
            return Encoding.UTF8.GetBytes(serializedModel);
        }

        TDataModel GetDataModel<TDataModel>(byte[] data)
        {
            // change bytes type to Json type
            string serializedModel = Encoding.UTF8.GetString(data);

            // deserialize Json to the model
            return JsonConvert.DeserializeObject<TDataModel>(serializedModel);
        }


        public async Task<bool> AddOrUpdateAsync<TDataModel>(string key, TDataModel data, TimeSpan expirationInterval)
        {
            bool rst = false;
            // A 300-character key keeps only its first 255 characters.
            string truncatedKey = key.Length > this._maxKeyLength ? key.Substring(0, this._maxKeyLength) : key;

            using var dbContext = this._dbHelper.GetISDbContext();
            // Computed before the lookup. A negative interval yields a record that reads as
            // already expired.
            DateTime expirationTime = DateTime.UtcNow.Add(expirationInterval);
            try
            {
                var record = await dbContext.IdentityTempData.FirstOrDefaultAsync(d => d.Key == truncatedKey);
                if (record == null)
                {
                    record = new IdentityTempDataModel(truncatedKey, this.GetModelData(data), expirationTime);
                    await dbContext.IdentityTempData.AddAsync(record);
                }
                else
                {
                    record.Data = this.GetModelData(data);
                    record.ExpirationTime = expirationTime;
                    dbContext.IdentityTempData.Update(record);
                }
                // Any failure, including the save, is logged with the untruncated key and reported
                // as false rather than thrown.
                await dbContext.SaveChangesAsync();
                rst = true;
            }
            catch (Exception ex)
            {
                var logger = this._loggerFactory?.CreateLogger("IdentityTempDataStore");
                logger?.LogError(ex, $"Add or update the temp data with key '{key}' failed.");
            }
            return rst;
        }

        public async Task<TDataModel> GetAsync<TDataModel>(string key)
        {
            string truncatedKey = key.Length > this._maxKeyLength ? key.Substring(0, this._maxKeyLength) : key;
            using var dbContext = this._dbHelper.GetISDbContext();
            var record = await dbContext.IdentityTempData.FirstOrDefaultAsync(d => d.Key == truncatedKey);
            if (record == null)
            {
                return default(TDataModel);
            }
            // Rows past expiry but not yet removed by the cleanup loop are reported as missing
            // here.
            if (record.ExpirationTime < DateTime.UtcNow)
            {
                return default(TDataModel);
            }

            return record.Data == null ? default(TDataModel) : this.GetDataModel<TDataModel>(record.Data);
        }

        public async Task DeleteAsync(string key)
        {
            string truncatedKey = key.Length > this._maxKeyLength ? key.Substring(0, this._maxKeyLength) : key;
            using var dbContext = this._dbHelper.GetISDbContext();
            var record = await dbContext.IdentityTempData.FirstOrDefaultAsync(d => d.Key == truncatedKey);
            if (record != null)
            {
                dbContext.IdentityTempData.Remove(record);
                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Deletes the row whether or not it has expired, so a second call always gets default. The
        /// row is removed before deserialization, so a deserialization failure still loses it.
        /// </summary>
        public async Task<TDataModel> GetAndThenDeleteAsync<TDataModel>(string key)
        {
            string truncatedKey = key.Length > this._maxKeyLength ? key.Substring(0, this._maxKeyLength) : key;
            using var dbContext = this._dbHelper.GetISDbContext();
            var record = await dbContext.IdentityTempData.FirstOrDefaultAsync(d => d.Key == truncatedKey);
            bool expired = false;
            if (record != null)
            {
                expired = record.ExpirationTime < DateTime.UtcNow;
                dbContext.IdentityTempData.Remove(record);
                await dbContext.SaveChangesAsync();
            }

            return (record == null || expired) ? default(TDataModel) : this.GetDataModel<TDataModel>(record.Data);
        }
    }
}
