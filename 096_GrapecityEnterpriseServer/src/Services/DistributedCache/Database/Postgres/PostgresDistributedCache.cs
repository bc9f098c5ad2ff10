using System.Data.Common;
using GrapeCity.Enterprise.Storage;
using Microsoft.Extensions.Configuration;
using Npgsql;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.Postgres
{
    public class PostgresDistributedCache : DatabaseDistributedCache
    {
        private static readonly PostgresQueries Queries = new PostgresQueries();

        public PostgresDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration)
            : base(connectionString, options, configuration, Queries)
        {
        }

        public override StorageEngineDatabaseType StorageEngineType => StorageEngineDatabaseType.Postgres;

        protected override DbConnection CreateConnection() => new NpgsqlConnection(ConnectionString);

        protected override void CreateSchemaObjects(DbConnection connection)
        {
            using var command = Command(connection, Queries.CreateSetCacheFunction);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The cache table's SQL for PostgreSQL: the Kingbase statements in PostgreSQL's dialect
    /// (schema public, PL/pgSQL upsert function).
    /// </summary>
    public class PostgresQueries : ISqlQueries
    {
        public string GetTableInfo => "SELECT 1 FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = 'cyravex_data_cache';";

        public string CreateTable =>
            "CREATE TABLE \"{0}\" ( " +
            "\"cache_key\" varchar(255) NOT NULL, " +
            "\"cache_value\" bytea NOT NULL, " +
            "\"expires_at_time\" timestamp with time zone, " +
            "\"sliding_expiration_in_seconds\" bigint, " +
            "\"absolute_expiration\" timestamp with time zone, " +
            "CONSTRAINT \"{0}_pkey\" PRIMARY KEY (\"cache_key\"));";

        public string CreateSetCacheFunction =>
            "CREATE OR REPLACE FUNCTION \"f_set_cache\"(v_cache_key varchar, v_cache_value bytea, v_utc_now timestamp with time zone, " +
            "v_sliding_expiration_in_seconds bigint, v_absolute_expiration timestamp with time zone) RETURNS void LANGUAGE plpgsql AS $function$ " +
            "DECLARE v_eat timestamp with time zone; " +
            "BEGIN " +
            "IF v_sliding_expiration_in_seconds IS NULL THEN v_eat := v_absolute_expiration; " +
            "ELSE v_eat := v_utc_now + v_sliding_expiration_in_seconds * interval '1 second'; " +
            "IF v_absolute_expiration IS NOT NULL AND v_absolute_expiration < v_eat THEN v_eat := v_absolute_expiration; END IF; " +
            "END IF; " +
            "INSERT INTO \"cyravex_data_cache\"(\"cache_key\", \"cache_value\", \"expires_at_time\", \"sliding_expiration_in_seconds\", \"absolute_expiration\") " +
            "VALUES (v_cache_key, v_cache_value, v_eat, v_sliding_expiration_in_seconds, v_absolute_expiration) " +
            "ON CONFLICT (\"cache_key\") DO UPDATE SET \"cache_value\" = EXCLUDED.\"cache_value\", \"expires_at_time\" = EXCLUDED.\"expires_at_time\", " +
            "\"sliding_expiration_in_seconds\" = EXCLUDED.\"sliding_expiration_in_seconds\", \"absolute_expiration\" = EXCLUDED.\"absolute_expiration\"; " +
            "END $function$;";

        public string GetCacheItemValue =>
            "SELECT \"cache_value\" FROM \"cyravex_data_cache\" WHERE \"cache_key\" = @cache_key AND @utc_now < \"expires_at_time\";";

        public string SetCacheItem =>
            "SELECT \"f_set_cache\"(@cache_key, @cache_value, @utc_now, @sliding_expiration_in_seconds, @absolute_expiration);";

        public string RefreshCacheItem =>
            "UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = (CASE " +
            "WHEN \"absolute_expiration\" IS NOT NULL AND \"absolute_expiration\" - @utc_now <= \"sliding_expiration_in_seconds\" * interval '1 second' THEN \"absolute_expiration\" " +
            "ELSE @utc_now + \"sliding_expiration_in_seconds\" * interval '1 second' END) " +
            "WHERE \"cache_key\" = @cache_key AND @utc_now < \"expires_at_time\" AND \"sliding_expiration_in_seconds\" IS NOT NULL " +
            "AND (\"absolute_expiration\" IS NULL OR \"absolute_expiration\" <> \"expires_at_time\");";

        public string RefreshCacheByOptions =>
            "UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = (CASE " +
            "WHEN @sliding_expiration_in_seconds IS NULL THEN @absolute_expiration " +
            "ELSE (@utc_now + @sliding_expiration_in_seconds * interval '1 second') END), " +
            "\"sliding_expiration_in_seconds\" = @sliding_expiration_in_seconds, \"absolute_expiration\" = @absolute_expiration " +
            "WHERE \"cache_key\" = @cache_key;";

        public string RemoveCacheItem => "DELETE FROM \"cyravex_data_cache\" WHERE \"cache_key\" = @cache_key;";

        public string RemoveExpiredCacheItems => "DELETE FROM \"{0}\" WHERE \"expires_at_time\" <= @utc_now;";

        public string SelectAllExpiredCacheKeys => "SELECT \"cache_key\" FROM \"{0}\" WHERE \"expires_at_time\" <= @utc_now LIMIT {1};";

        public string ExistCacheKey => "SELECT 1 FROM \"cyravex_data_cache\" WHERE \"cache_key\" = @cache_key AND @utc_now < \"expires_at_time\";";
    }
}
