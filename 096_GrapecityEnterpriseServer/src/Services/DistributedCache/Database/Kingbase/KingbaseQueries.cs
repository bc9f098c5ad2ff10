namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.Kingbase
{
    /// <summary>
    /// Encapsulates the Kingbase SQL commands required for distributed cache support.
    /// </summary>
    public class KingbaseQueries : ISqlQueries
    {
        /// <summary>
        /// Gets the command text that checks whether the cache table
        /// exists in information_schema.tables.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string GetTableInfo { get { return _getTableInfoQuery; } }

        /// <summary>
        /// Gets the command text that creates the cache table.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string CreateTable { get { return _createTableQuery; } }

        /// <summary>
        /// Gets the command text that gets an item's value from the database by ID.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string GetCacheItemValue { get { return _getCacheItemValueQuery; } }

        /// <summary>
        /// Gets the command text that sets an item in the database by ID.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string SetCacheItem { get { return _setCacheItemQuery; } }

        /// <summary>
        /// Gets the command text that refreshes an item in the database by ID.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string RefreshCacheItem { get { return _refreshCacheItemQuery; } }

        /// <summary>
        /// Gets the command text that removes an item in the database by ID.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string RemoveCacheItem { get { return _removeCacheItemQuery; } }

        /// <summary>
        /// Gets the command text that removes expired items from the database.
        /// </summary>
        /// <value>
        /// The command text.
        /// </value>
        public string RemoveExpiredCacheItems { get { return _removeExpiredCacheItemsQuery; } }
        /// <summary>
        /// Creates or replaces the f_set_cache function that SetCacheItem calls, so it has to run
        /// before any set.
        /// </summary>
        public string CreateSetCacheFunction { get { return _createSetCacheFunctionQuery; } }
        public string SelectAllExpiredCacheKeys { get { return _selectAllExpiredCacheKeys; } }
        public string RefreshCacheByOptions { get { return _refreshCacheByOptions; } }
        public string ExistCacheKey { get { return _existCacheKey; } }

        /// <summary>
        /// The schema and table names here must match the quoted identifiers in the CREATE
        /// statements below.
        /// </summary>
        private readonly string _getTableInfoQuery =
            "SELECT 1 FROM information_schema.tables WHERE table_schema='PUBLIC' AND table_name='cyravex_data_cache';";

        private readonly string _createTableQuery =
            $"CREATE TABLE \"PUBLIC\".\"cyravex_data_cache\" ( " +
            $"\"cache_key\" varchar(255) NOT NULL, " +
            $"\"cache_value\" bytea NOT NULL, " +
            $"\"expires_at_time\" timestamp with time zone, " +
            $"\"sliding_expiration_in_seconds\" bigint, " +
            $"\"absolute_expiration\" timestamp with time zone, " +
            $"CONSTRAINT \"cyravex_data_cache_pkey\" PRIMARY KEY (\"cache_key\") " +
            @")" +
            $"WITH ( " +
            $"  OIDS = FALSE" +
            $");";

        /// <summary>
        /// A row whose expires_at_time is NULL never satisfies the comparison, so it is never
        /// returned.
        /// </summary>
        private readonly string _getCacheItemValueQuery =
            $"SELECT \"cache_value\" " +
            $"FROM \"cyravex_data_cache\" WHERE \"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\";";

        private readonly string _setCacheItemQuery =
            $"SELECT \"f_set_cache\"(:cache_key, :cache_value, :utc_now, :sliding_expiration_in_seconds, " +
            $":absolute_expiration);";

        /// <summary>
        /// Keeps the absolute expiration once less than one sliding window is left before it,
        /// otherwise moves expiry a full sliding window past utc_now. Only live sliding items are
        /// touched, and not those already pinned to their absolute expiration.
        /// </summary>
        private readonly string _refreshCacheItemQuery =
            $"UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = (CASE " +
            $"WHEN (SELECT ((DATE_PART('day', \"absolute_expiration\" - :utc_now) * 24 + DATE_PART('hour', \"absolute_expiration\" - :utc_now)) * 60 + " +
            $"DATE_PART('minute', \"absolute_expiration\" - :utc_now)) * 60 + DATE_PART('second', \"absolute_expiration\" - :utc_now)) <= " +
            $"\"sliding_expiration_in_seconds\" THEN \"absolute_expiration\" " +
            $"ELSE :utc_now + \"sliding_expiration_in_seconds\" * interval '1 second' END) " +
            $"WHERE \"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\" AND \"sliding_expiration_in_seconds\" IS NOT NULL " +
            $"AND (\"absolute_expiration\" IS NULL OR \"absolute_expiration\" <> \"expires_at_time\");";

        private readonly string _removeCacheItemQuery =
            $"DELETE FROM \"cyravex_data_cache\" WHERE \"cache_key\" = :cache_key;";

        /// <summary>
        /// Uses &lt;= where the reads use &lt;, so an item stops being readable at the same instant
        /// it becomes removable.
        /// </summary>
        private readonly string _removeExpiredCacheItemsQuery =
            $"DELETE FROM \"cyravex_data_cache\" WHERE \"expires_at_time\" <= :utc_now;";

        private readonly string _selectAllExpiredCacheKeys =
            $"SELECT \"cache_key\" FROM \"cyravex_data_cache\" WHERE \"expires_at_time\" <= :utc_now;";

        /// <summary>
        /// Upsert: updates by key first and inserts only when ROW_COUNT is 0. With no sliding
        /// expiration the expiry is the absolute expiration, otherwise utc_now plus the sliding
        /// seconds.
        /// </summary>
        private readonly string _createSetCacheFunctionQuery =
            "CREATE OR REPLACE FUNCTION \"PUBLIC\".\"f_set_cache\"( " +
            "v_cache_key varchar, " +
            "v_cache_value bytea, " +
            "v_utc_now timestamp with time zone, " +
            "v_sliding_expiration_in_seconds bigint, " +
            "v_absolute_expiration timestamp with time zone " +
            ") RETURNS void LANGUAGE PLSQL AS $function$ " +
            "DECLARE v_eat TIMESTAMP WITH TIME ZONE; " +
            "DECLARE v_rc INT; " +
            "BEGIN CASE WHEN (v_sliding_expiration_in_seconds IS NULL) THEN v_eat = v_absolute_expiration; " +
            "ELSE v_eat = (v_utc_now + v_sliding_expiration_in_seconds * interval '1 second'); " +
            "END CASE; " +
            "UPDATE \"cyravex_data_cache\" SET \"cache_value\"=v_cache_value, \"expires_at_time\"=v_eat, \"sliding_expiration_in_seconds\"=v_sliding_expiration_in_seconds, " +
            "\"absolute_expiration\"=v_absolute_expiration " +
            "WHERE \"cache_key\"=v_cache_key; " +
            "GET DIAGNOSTICS v_rc = ROW_COUNT; " +
            "IF (v_rc = 0) THEN INSERT INTO \"cyravex_data_cache\"(\"cache_key\", \"cache_value\", \"expires_at_time\", \"sliding_expiration_in_seconds\", \"absolute_expiration\") " +
            "VALUES(v_cache_key, v_cache_value, v_eat, v_sliding_expiration_in_seconds, v_absolute_expiration); " +
            "END IF; " +
            "END $function$;";

        /// <summary>
        /// Sets all three expiry columns from the options the same way f_set_cache does, leaving
        /// cache_value unchanged. It does nothing for a missing key.
        /// </summary>
        private readonly string _refreshCacheByOptions =
            $"UPDATE \"cyravex_data_cache\" SET \"expires_at_time\" = (CASE " +
            $"WHEN :sliding_expiration_in_seconds IS NULL THEN :absolute_expiration " +
            $"ELSE (:utc_now + :sliding_expiration_in_seconds * interval '1 second') END), " +
            $"\"sliding_expiration_in_seconds\" = :sliding_expiration_in_seconds, " +
            $"\"absolute_expiration\" = :absolute_expiration " +
            $"WHERE \"cache_key\" = :cache_key;";

        /// <summary>
        /// Counts a key as present only while it has not expired, matching the rule
        /// GetCacheItemValue uses.
        /// </summary>
        private readonly string _existCacheKey =
            $"SELECT 1 FROM \"cyravex_data_cache\" WHERE " +
            $"\"cache_key\" = :cache_key AND :utc_now < \"expires_at_time\";";
    }
}
