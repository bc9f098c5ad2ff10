using System.Data.Common;
using GrapeCity.Enterprise.Storage;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.SqlServer
{
    public class SqlServerDistributedCache : DatabaseDistributedCache
    {
        public SqlServerDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration)
            : base(connectionString, options, configuration, new SqlServerQueries())
        {
        }

        public override StorageEngineDatabaseType StorageEngineType => StorageEngineDatabaseType.SqlServer;

        protected override DbConnection CreateConnection() => new SqlConnection(ConnectionString);
    }

    /// <summary>
    /// The cache table's SQL for SQL Server (times as datetimeoffset).
    /// </summary>
    public class SqlServerQueries : ISqlQueries
    {
        private const string Expiry =
            "CASE WHEN @sliding_expiration_in_seconds IS NULL THEN @absolute_expiration " +
            "WHEN @absolute_expiration IS NOT NULL AND @absolute_expiration < DATEADD(SECOND, @sliding_expiration_in_seconds, @utc_now) THEN @absolute_expiration " +
            "ELSE DATEADD(SECOND, @sliding_expiration_in_seconds, @utc_now) END";

        public string GetTableInfo => "SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cyravex_data_cache';";

        public string CreateTable =>
            "CREATE TABLE [{0}] ([cache_key] nvarchar(255) NOT NULL PRIMARY KEY, [cache_value] varbinary(max) NOT NULL, [expires_at_time] datetimeoffset NULL, " +
            "[sliding_expiration_in_seconds] bigint NULL, [absolute_expiration] datetimeoffset NULL);";

        public string GetCacheItemValue => "SELECT [cache_value] FROM [cyravex_data_cache] WHERE [cache_key] = @cache_key AND @utc_now < [expires_at_time];";

        public string SetCacheItem =>
            "MERGE [cyravex_data_cache] AS t USING (SELECT @cache_key AS [cache_key]) AS s ON t.[cache_key] = s.[cache_key] " +
            "WHEN MATCHED THEN UPDATE SET [cache_value] = @cache_value, [expires_at_time] = " + Expiry + ", " +
            "[sliding_expiration_in_seconds] = @sliding_expiration_in_seconds, [absolute_expiration] = @absolute_expiration " +
            "WHEN NOT MATCHED THEN INSERT ([cache_key], [cache_value], [expires_at_time], [sliding_expiration_in_seconds], [absolute_expiration]) " +
            "VALUES (@cache_key, @cache_value, " + Expiry + ", @sliding_expiration_in_seconds, @absolute_expiration);";

        public string RefreshCacheItem =>
            "UPDATE [cyravex_data_cache] SET [expires_at_time] = CASE " +
            "WHEN [absolute_expiration] IS NOT NULL AND DATEDIFF(SECOND, @utc_now, [absolute_expiration]) <= [sliding_expiration_in_seconds] THEN [absolute_expiration] " +
            "ELSE DATEADD(SECOND, [sliding_expiration_in_seconds], @utc_now) END " +
            "WHERE [cache_key] = @cache_key AND @utc_now < [expires_at_time] AND [sliding_expiration_in_seconds] IS NOT NULL " +
            "AND ([absolute_expiration] IS NULL OR [absolute_expiration] <> [expires_at_time]);";

        public string RefreshCacheByOptions =>
            "UPDATE [cyravex_data_cache] SET [expires_at_time] = " + Expiry + ", [sliding_expiration_in_seconds] = @sliding_expiration_in_seconds, " +
            "[absolute_expiration] = @absolute_expiration WHERE [cache_key] = @cache_key;";

        public string RemoveCacheItem => "DELETE FROM [cyravex_data_cache] WHERE [cache_key] = @cache_key;";

        public string RemoveExpiredCacheItems => "DELETE FROM [{0}] WHERE [expires_at_time] <= @utc_now;";

        public string SelectAllExpiredCacheKeys => "SELECT TOP ({1}) [cache_key] FROM [{0}] WHERE [expires_at_time] <= @utc_now;";

        public string ExistCacheKey => "SELECT 1 FROM [cyravex_data_cache] WHERE [cache_key] = @cache_key AND @utc_now < [expires_at_time];";
    }
}
