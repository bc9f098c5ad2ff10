using System;
using System.Data.Common;
using GrapeCity.Enterprise.Storage;
using Microsoft.Extensions.Configuration;
using Oracle.ManagedDataAccess.Client;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.Oracle
{
    public class OracleDistributedCache : DatabaseDistributedCache
    {
        public OracleDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration)
            : base(connectionString, options, configuration, new OracleQueries())
        {
        }

        public override StorageEngineDatabaseType StorageEngineType => StorageEngineDatabaseType.Oracle;

        protected override DbConnection CreateConnection() => new OracleConnection(ConnectionString);

        protected override object TimeValue(DateTimeOffset value) => value;
    }

    /// <summary>
    /// The cache table's SQL for Oracle (bound by name, times as TIMESTAMP WITH TIME ZONE).
    /// </summary>
    public class OracleQueries : ISqlQueries
    {
        private const string Expiry =
            "CASE WHEN :sliding_expiration_in_seconds IS NULL THEN :absolute_expiration " +
            "WHEN :absolute_expiration IS NOT NULL AND :absolute_expiration < :utc_now + NUMTODSINTERVAL(:sliding_expiration_in_seconds, 'SECOND') THEN :absolute_expiration " +
            "ELSE :utc_now + NUMTODSINTERVAL(:sliding_expiration_in_seconds, 'SECOND') END";

        public string GetTableInfo => "SELECT 1 FROM USER_TABLES WHERE TABLE_NAME = 'cyravex_data_cache'";

        public string CreateTable =>
            "CREATE TABLE \"{0}\" (\"cache_key\" NVARCHAR2(255) NOT NULL PRIMARY KEY, \"cache_value\" BLOB NOT NULL, \"expires_at_time\" TIMESTAMP WITH TIME ZONE, " +
            "\"sliding_expiration_in_seconds\" NUMBER(19), \"absolute_expiration\" TIMESTAMP WITH TIME ZONE)";

        public string GetCacheItemValue => "SELECT \"cache_value\" FROM \"cyravex_data_cache\" WHERE \"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\"";

        public string SetCacheItem =>
            "MERGE INTO \"cyravex_data_cache\" t USING (SELECT :cache_key AS \"cache_key\" FROM DUAL) s ON (t.\"cache_key\" = s.\"cache_key\") " +
            "WHEN MATCHED THEN UPDATE SET \"cache_value\" = :cache_value, \"expires_at_time\" = " + Expiry + ", " +
            "\"sliding_expiration_in_seconds\" = :sliding_expiration_in_seconds, \"absolute_expiration\" = :absolute_expiration " +
            "WHEN NOT MATCHED THEN INSERT (\"cache_key\", \"cache_value\", \"expires_at_time\", \"sliding_expiration_in_seconds\", \"absolute_expiration\") " +
            "VALUES (:cache_key, :cache_value, " + Expiry + ", :sliding_expiration_in_seconds, :absolute_expiration)";

        public string RefreshCacheItem =>
            "UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = CASE " +
            "WHEN \"absolute_expiration\" IS NOT NULL AND \"absolute_expiration\" <= :utc_now + NUMTODSINTERVAL(\"sliding_expiration_in_seconds\", 'SECOND') THEN \"absolute_expiration\" " +
            "ELSE :utc_now + NUMTODSINTERVAL(\"sliding_expiration_in_seconds\", 'SECOND') END " +
            "WHERE \"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\" AND \"sliding_expiration_in_seconds\" IS NOT NULL " +
            "AND (\"absolute_expiration\" IS NULL OR \"absolute_expiration\" <> \"expires_at_time\")";

        public string RefreshCacheByOptions =>
            "UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = " + Expiry + ", \"sliding_expiration_in_seconds\" = :sliding_expiration_in_seconds, " +
            "\"absolute_expiration\" = :absolute_expiration WHERE \"cache_key\" = :cache_key";

        public string RemoveCacheItem => "DELETE FROM \"cyravex_data_cache\" WHERE \"cache_key\" = :cache_key";

        public string RemoveExpiredCacheItems => "DELETE FROM \"{0}\" WHERE \"expires_at_time\" <= :utc_now";

        public string SelectAllExpiredCacheKeys => "SELECT \"cache_key\" FROM \"{0}\" WHERE \"expires_at_time\" <= :utc_now AND ROWNUM <= {1}";

        public string ExistCacheKey => "SELECT 1 FROM \"cyravex_data_cache\" WHERE \"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\"";
    }
}
