/*
 * Answers IdentityServer's lookups of API resources, API scopes and identity resources by checking
 * a cache of Resources objects first and querying the EF Core database only on a miss. Each lookup
 * builds a per-name cache key through IdentityCacheHelper, and on a miss it matches names
 * case-insensitively by upper-casing both sides. It then converts the database models to
 * IdentityServer4 types and writes them back with DefaultExpiration. The two ...ByScopeAsync
 * methods and FindApiResourceAsync only delegate to the other lookups.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using ApiScope = IdentityServer4.Models.Scope;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class ResourceStoreImpl : IResourceStore
    {
        /// <summary>
        /// Queried only when the cache has no entry for the requested key.
        /// </summary>
        readonly ISDbContext _dbContext;
        /// <summary>
        /// Every entry is stored as a Resources object, so scope lookups must wrap their results in
        /// that shape too.
        /// </summary>
        readonly ICache<Resources> _cache;

        public ResourceStoreImpl(ISDbContext dbContext, ICache<Resources> cache)
        {
            _dbContext = dbContext;
            _cache = cache;
        }

        /// <summary>
        /// Cached hits are collected first and misses are queried afterwards, so for ["a","b","c"]
        /// with only "b" cached the result holds b's resources, then a's, then c's. A name with no
        /// matching row is never cached and reaches the database on every call.
        /// </summary>
        public async Task<IEnumerable<ApiResource>> FindApiResourcesByNameAsync(IEnumerable<string> apiResourceNames)
        {
            List<ApiResource> rst = new List<ApiResource>();
            List<string> noCachedNames = new List<string>();
            foreach (var apiResourceName in apiResourceNames)
            {
                // The key uses the name exactly as requested, so "Api" and "api" get separate
                // cache entries even though the database match ignores case.
                var resources = await _cache.GetAsync(IdentityCacheHelper.ApiResourceCacheNameKey(apiResourceName));
                if (resources == null)
                {
                    noCachedNames.Add(apiResourceName);
                }
                else
                {
                    rst.AddRange(resources.ApiResources);
                }
            }
            //filter out Cached
            

            foreach(var apiResourceName in noCachedNames)
            {
                // Upper-casing the name here and the column in the query makes the match
                // case-insensitive.
                var upperName = apiResourceName.ToUpper();


                // The Include chain loads scopes, secrets and claims so ToIdentity4ApiResource has
                // them. Only the first row is taken if several names differ only by case.
                ApiResourceModel? apiResourceModel = await (from ar in _dbContext.ApiResources.Include(ar => ar.ApiResourceScopes).ThenInclude(ars => ars.ApiScope).Include(ar => ar.ApiSecrets).Include(ar => ar.UserClaims)
                                                            where ar.Name.ToUpper() == upperName
                                                            select ar).FirstOrDefaultAsync();
                if (apiResourceModel != null)
                {
                    // Wrapped as a single-element Resources because the cache holds only that
                    // type.
                    var newResources = new Resources() { ApiResources = new ApiResource[] { apiResourceModel.ToIdentity4ApiResource() } };
                    await _cache.SetAsync(IdentityCacheHelper.ApiResourceCacheNameKey(apiResourceName), newResources, IdentityCacheHelper.DefaultExpiration);
                    rst.AddRange(newResources.ApiResources);
                }
            }

            return rst;
        }
        /// <summary>
        /// Each scope is looked up and cached on its own, so a resource linked to two requested
        /// scopes is fetched twice before deduplication.
        /// </summary>
        public async Task<IEnumerable<ApiResource>> FindApiResourcesByScopeNameAsync(IEnumerable<string> scopeNames)
        {
            List<ApiResource> rst = new List<ApiResource>();
            foreach(var scope in scopeNames)
            {
                var key = IdentityCacheHelper.ApiResourceCacheScopeKey(scope);
                var resources = await _cache.GetAsync(key );
                if (resources == null)
                {
                    // Finds every resource that has a scope link matching this scope name
                    // regardless of case. An empty list is cached too, so an unknown scope isn't
                    // re-queried until the entry expires.
                    var apiResources =await _dbContext.ApiResources.Include(ar => ar.ApiResourceScopes).ThenInclude(ars => ars.ApiScope).Include(ar => ar.ApiSecrets).Include(ar => ar.UserClaims).Where(ar => ar.ApiResourceScopes.Any(ars => ars.ApiScopeName.ToUpper() == scope.ToUpper())).Select(ar => ar.ToIdentity4ApiResource()).ToListAsync();
                    rst.AddRange(apiResources);
                    await _cache.SetAsync(key,new Resources() { ApiResources = apiResources },IdentityCacheHelper.DefaultExpiration);
                    //cache
                }
                else
                {
                    rst.AddRange(resources.ApiResources);
                }
            }
            // One resource can own several requested scopes and be added once per scope; only the
            // first entry for each resource name is kept.
            return rst.GroupBy(ar => ar.Name).Select(g => g.First()).ToList();
        }
        /// <summary>
        /// Scopes are cached as the Scopes of an unnamed ApiResource, and a hit flattens them back
        /// out with SelectMany.
        /// </summary>
        public async Task<IEnumerable<ApiScope>> FindApiScopesByNameAsync(IEnumerable<string> scopeNames)
        {
            List<ApiScope> rst = new List<ApiScope>();
            List<string> noCachedNames = new List<string>();
            foreach(var scopeName in scopeNames)
            {
                var resources = await _cache.GetAsync(IdentityCacheHelper.ApiScopeCacheScopeKey(scopeName));
                if (resources != null)
                {
                    rst.AddRange(resources.ApiResources.SelectMany(r => r.Scopes));
                }
                else
                {
                    noCachedNames.Add(scopeName);
                }
            }
            if (noCachedNames.Any())
            {
                foreach (var scopeName in noCachedNames)
                {
                    var upperName = scopeName.ToUpper();
                    // Matching ignores case and may return several scopes whose names differ only
                    // by case. An empty result is still cached.
                    var apiScopeModels = await _dbContext.ApiScopes.Include(s => s.UserClaims).Where(s => s.Name.ToUpper() == upperName).Select(s => s.ToIdentity4Scope()).ToListAsync();
                    rst.AddRange(apiScopeModels);
                    // The key is the requested name as given, matching the lookup above.
                    await _cache.SetAsync(IdentityCacheHelper.ApiScopeCacheScopeKey(scopeName), new Resources() { ApiResources = new[] { new ApiResource { Scopes = apiScopeModels } } }, IdentityCacheHelper.DefaultExpiration);
                }
            }
            return rst;
        }
        public async Task<IEnumerable<IdentityResource>> FindIdentityResourcesByScopeNameAsync(IEnumerable<string> scopeNames)
        {
            List<IdentityResource> rst = new List<IdentityResource>();
            foreach (var scope in scopeNames)
            {
                var key = IdentityCacheHelper.IdentityResourceCacheScopeKey(scope);
                var resources = await _cache.GetAsync(key);
                if (resources == null)
                {
                    // All identity resources whose name equals the scope ignoring case are loaded
                    // with their user claims.
                    var irs = await _dbContext.IdentityResources.Include(ir => ir.UserClaims).Where(ir => ir.Name.ToUpper() == scope.ToUpper()).Select(ir => ir.ToIdentity4IdentityResource()).ToListAsync();
                    rst.AddRange(irs);
                    // An empty list is cached as well, so missing identity resources are also not
                    // re-queried until expiry.
                    await _cache.SetAsync(key, new Resources() { IdentityResources = irs}, IdentityCacheHelper.DefaultExpiration);
                    //cache
                }
                else
                {
                    rst.AddRange(resources.IdentityResources);
                }
            }
            // Duplicates are removed with Distinct rather than grouping by name as the API
            // resource lookup does.
            return rst.Distinct().ToList();
        }

        public Task<IEnumerable<IdentityResource>> FindIdentityResourcesByScopeAsync(IEnumerable<string> scopeNames) => FindIdentityResourcesByScopeNameAsync(scopeNames);

        public Task<IEnumerable<ApiResource>> FindApiResourcesByScopeAsync(IEnumerable<string> scopeNames) => FindApiResourcesByScopeNameAsync(scopeNames);

        /// <summary>
        /// Yields null when no resource with that name exists, because FirstOrDefault runs on an
        /// empty sequence.
        /// </summary>
        public async Task<ApiResource> FindApiResourceAsync(string name) => (await FindApiResourcesByNameAsync(new[] { name })).FirstOrDefault();

        /// <summary>
        /// Everything is cached under one key, so a cached snapshot is returned until it expires
        /// even if rows change.
        /// </summary>
        public async Task<Resources> GetAllResourcesAsync()
        {
            var key= IdentityCacheHelper.AllResourcesKey;
            var resources = await _cache.GetAsync(key);
            if (resources == null)
            {

                // Both queries run synchronously through ToList inside this async method.
                resources = new Resources()
                {
                    IdentityResources = _dbContext.IdentityResources.Select(ir => ir.ToIdentity4IdentityResource()).ToList(),
                    ApiResources = _dbContext.ApiResources.Include(ar => ar.UserClaims).Include(ar => ar.ApiSecrets).Include(ar => ar.ApiResourceScopes).ThenInclude(ars => ars.ApiScope).Select(ar => ar.ToIdentity4ApiResource()).ToList()
                };
                //cache
                await _cache.SetAsync(key, resources,IdentityCacheHelper.DefaultExpiration);
            }
            return resources;
        }
    }
}
