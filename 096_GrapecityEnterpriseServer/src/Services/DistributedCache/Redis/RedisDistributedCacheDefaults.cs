namespace Grapecity.Enterprise.Server.Services.DistributedCache.Redis
{
    public static class RedisDistributedCacheDefaults
    {
        public const string DefaultInstanceName = "";

        public const int DefaultDatabaseIndex = -1;

        /// <summary> In Redis SET operation, -1 means set should be skipped (Not Present) </summary>
        public const long NotPresent = -1;

        /// <summary>
        /// Field names of a stored cache entry. Renaming one means entries already stored under the
        /// old name are no longer matched.
        /// </summary>
        public static class CacheModelFields
        {
            public const string Data = "data";

            public const string SlidingExpiration = "sldexp";

            public const string AbsoluteExpiration = "absexp";
        }
    }
}
