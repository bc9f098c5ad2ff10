using System.Data.Common;
using GrapeCity.Enterprise.Storage;
using Microsoft.Extensions.Configuration;
using MySqlConnector;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.MySql
{
    public class MySqlDistributedCache : DatabaseDistributedCache
    {
        public MySqlDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration)
            : base(connectionString, options, configuration, new MySqlQueries())
        {
        }

        public override StorageEngineDatabaseType StorageEngineType => StorageEngineDatabaseType.MySql;

        protected override DbConnection CreateConnection() => new MySqlConnection(ConnectionString);
    }

    /// <summary>
    /// The cache table's SQL for MySQL/MariaDB (times stored as UTC DATETIME(6)).
    /// </summary>
    public class MySqlQueries : ISqlQueries
    {
        private const string Expiry =
            "CASE WHEN @sliding_expiration_in_seconds IS NULL THEN @absolute_expiration " +
            "WHEN @absolute_expiration IS NOT NULL AND @absolute_expiration < DATE_ADD(@utc_now, INTERVAL @sliding_expiration_in_seconds SECOND) THEN @absolute_expiration " +
            "ELSE DATE_ADD(@utc_now, INTERVAL @sliding_expiration_in_seconds SECOND) END";

        public string GetTableInfo => "SELECT 1 FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = 'cyravex_data_cache';";

        public string CreateTable =>
            "CREATE TABLE `{0}` (`cache_key` varchar(255) NOT NULL, `cache_value` longblob NOT NULL, `expires_at_time` datetime(6) NULL, " +
            "`sliding_expiration_in_seconds` bigint NULL, `absolute_expiration` datetime(6) NULL, PRIMARY KEY (`cache_key`));";

        public string GetCacheItemValue => "SELECT `cache_value` FROM `cyravex_data_cache` WHERE `cache_key` = @cache_key AND @utc_now < `expires_at_time`;";

        public string SetCacheItem =>
            "INSERT INTO `cyravex_data_cache` (`cache_key`, `cache_value`, `expires_at_time`, `sliding_expiration_in_seconds`, `absolute_expiration`) " +
            "VALUES (@cache_key, @cache_value, " + Expiry + ", @sliding_expiration_in_seconds, @absolute_expiration) " +
            "ON DUPLICATE KEY UPDATE `cache_value` = VALUES(`cache_value`), `expires_at_time` = VALUES(`expires_at_time`), " +
            "`sliding_expiration_in_seconds` = VALUES(`sliding_expiration_in_seconds`), `absolute_expiration` = VALUES(`absolute_expiration`);";

        public string RefreshCacheItem =>
            "UPDATE `cyravex_data_cache` SET `expires_at_time` = CASE " +
            "WHEN `absolute_expiration` IS NOT NULL AND TIMESTAMPDIFF(SECOND, @utc_now, `absolute_expiration`) <= `sliding_expiration_in_seconds` THEN `absolute_expiration` " +
            "ELSE DATE_ADD(@utc_now, INTERVAL `sliding_expiration_in_seconds` SECOND) END " +
            "WHERE `cache_key` = @cache_key AND @utc_now < `expires_at_time` AND `sliding_expiration_in_seconds` IS NOT NULL " +
            "AND (`absolute_expiration` IS NULL OR `absolute_expiration` <> `expires_at_time`);";

        public string RefreshCacheByOptions =>
            "UPDATE `cyravex_data_cache` SET `expires_at_time` = " + Expiry + ", `sliding_expiration_in_seconds` = @sliding_expiration_in_seconds, " +
            "`absolute_expiration` = @absolute_expiration WHERE `cache_key` = @cache_key;";

        public string RemoveCacheItem => "DELETE FROM `cyravex_data_cache` WHERE `cache_key` = @cache_key;";

        public string RemoveExpiredCacheItems => "DELETE FROM `{0}` WHERE `expires_at_time` <= @utc_now;";

        public string SelectAllExpiredCacheKeys => "SELECT `cache_key` FROM `{0}` WHERE `expires_at_time` <= @utc_now LIMIT {1};";

        public string ExistCacheKey => "SELECT 1 FROM `cyravex_data_cache` WHERE `cache_key` = @cache_key AND @utc_now < `expires_at_time`;";
    }
}
