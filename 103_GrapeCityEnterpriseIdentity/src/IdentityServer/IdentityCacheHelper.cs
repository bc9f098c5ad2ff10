/*
 * Holds shared cache expiry settings and key builders for identity data. Each kind of cached item
 * gets its own string prefix, so the same name used as an API resource, an identity resource or an
 * API scope maps to different keys.
 */
using System;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public static class IdentityCacheHelper
    {
        /// <summary>
        /// Generated once per process, so AllResourcesKey differs after every restart.
        /// </summary>
        private static string RandomKey { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// This field is public static and not readonly, so an assignment changes the expiry for
        /// every caller.
        /// </summary>
        public static TimeSpan DefaultExpiration = TimeSpan.FromHours(12);

        public static TimeSpan InstantlyExpiration = TimeSpan.FromMilliseconds(1);

        public const string ApiResourceCacheNamePrefix = "_api_resource_cache_name_item_";

        public const string ApiResourceCacheScopePrefix = "_api_resource_cache_scope_item_";

        public const string IdentityResourceCacheNamePrefix = "_identity_resource_cache_name_item_";

        public const string IdentityResourceCacheScopePrefix = "_identity_resource_cache_scope_item_";

        public const string ApiScopeCacheScopePrefix = "_api_scope_cache_scope_item_";

        /// <summary>
        /// Example: ApiResourceCacheNameKey("orders") gives "_api_resource_cache_name_item_orders".
        /// </summary>
        public static string ApiResourceCacheNameKey(string name) =>
            ApiResourceCacheNamePrefix + name;

        public static string ApiResourceCacheScopeKey(string scope) =>
            ApiResourceCacheScopePrefix + scope;

        public static string IdentityResourceCacheNameKey(string name) =>
            IdentityResourceCacheNamePrefix + name;

        public static string IdentityResourceCacheScopeKey(string scope) =>
            IdentityResourceCacheScopePrefix + scope;

        public static string ApiScopeCacheScopeKey(string scope) =>
            ApiScopeCacheScopePrefix + scope;

        public static string AllResourcesKey => "_all_resources_" + RandomKey + "_";
    }
}
