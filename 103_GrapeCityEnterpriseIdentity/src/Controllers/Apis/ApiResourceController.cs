/*
 * Exposes admin-only REST endpoints under api/v1/apiresources to list, read, create, replace,
 * delete, enable or disable API resources, and to read or replace their scopes. Each write goes
 * through the resource service and then the resource-scope service. It then rereads the stored
 * scope names and writes a one-resource IdentityServer4 Resources entry into the shared cache
 * under a key built from the resource name, so the cache follows the store after every successful
 * change. Creation validates the name, display name and scope existence first. Name lookups answer
 * 404 for a missing resource, and any exception during a write becomes a 500 carrying the
 * exception message.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using IdentityServer4.Models;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.IdentityServer;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/apiresources")]
    [Authorize("AdminOnly")]
    public class ApiResourceController : NoCacheControllerBase
    {
        #region Fields

        private readonly IApiResourceManagementService _apiResourceService;
        private readonly IApiScopeManagementService _scopeService;
        private readonly IApiResourceScopeManagementService _apiResourceScopeService;
        /// <summary>
        /// Cache of IdentityServer4 Resources objects; this controller writes one entry per API
        /// resource, keyed by IdentityCacheHelper.ApiResourceCacheNameKey(name), and each entry
        /// holds only that resource.
        /// </summary>
        private readonly ICache<Resources> _cache;

        #endregion

        public ApiResourceController(IApiResourceManagementService apiResourceService,
                                     IApiScopeManagementService scopeService,
                                     IApiResourceScopeManagementService apiResourceScopeService,
                                     ICache<Resources> cache)
        {
            _apiResourceService = apiResourceService;
            _scopeService = scopeService;
            _apiResourceScopeService = apiResourceScopeService;
            _cache = cache;
        }

        #region API

        [HttpGet]
        public async Task<IActionResult> GetAllApiResources()
        {
            var models = await _apiResourceService.GetAllBizModelsAsync();

            return Ok(new ModelListResponse<ApiResourceBizModel> { Models = models.ToList() });
        }

        [HttpGet("{name}")]
        public async Task<IActionResult> GetApiResourceByName(string name)
        {
            // Null or empty names are rejected before any service call.
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var model = await _apiResourceService.FindBizModelAsync(name);
            if (model == null) 
            {
                return NotFound("Api resource '" + name + "' not found.");
            }

            return Ok(new SingleModelResponse<ApiResourceBizModel> { Model = model });
        }

        [HttpPost]
        public async Task<IActionResult> AddNewApiResource([FromBody] ApiResourceBizModel model)
        {
            // The null model check runs here so that CheckApiResourceModelAsync can read the
            // model's properties.
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return BadRequest("Invalid parameter.");
            }

            // check input parameters
            var checkingResult = await CheckApiResourceModelAsync(model);
            // A non-empty string is the first validation error, and null means the model passed.
            // The check also copies Name into an empty DisplayName, which ToApiResourceModel below
            // then stores and the Created response returns.
            if (!string.IsNullOrEmpty(checkingResult))
            {
                return BadRequest(checkingResult);
            }

            // Duplicate names are refused before anything is written.
            var resource = await _apiResourceService.FindAsync(model.Name);
            if (resource != null)
            {
                return BadRequest("Api resource '" + model.Name + "' already exists.");
            }

            try
            {
                var apiResource = model.ToApiResourceModel();
                await _apiResourceService.AddAsync(apiResource);

                // Scopes are written only after the resource itself has been added, and are keyed
                // by the resource name.
                await _apiResourceScopeService.UpdateApiResourceScopesAsync(model.Name, model.Scopes);

                // update cache
                var scopes = (await _apiResourceScopeService.GetApiResourceScopesAsync(model.Name)).Select(s => s.Name);
                // The cache entry is built from the scope names read back from the store, not from
                // model.Scopes, so it holds whatever UpdateApiResourceScopesAsync actually saved.
                var identity4ApiResourece = apiResource.ToIdentity4ApiResource(scopes);
                var cacheKey = IdentityCacheHelper.ApiResourceCacheNameKey(model.Name);
                await _cache.SetAsync(cacheKey, new Resources { ApiResources = new[] { identity4ApiResourece } }, IdentityCacheHelper.DefaultExpiration);

                // Returns 201 with the new resource's URL as Location and the request model,
                // possibly with DisplayName filled in, as the body.
                return Created($"/api/v1/apiresources/{model.Name}", new SingleModelResponse<ApiResourceBizModel> { Model = model });
            }
            catch (Exception ex)
            {
                // A failure in the add, the scope update or the cache write ends here as a 500
                // whose body is the exception message.
                return StatusCode(500, ex.Message);
            }
        }

        [HttpPut("{name}")]
        public async Task<IActionResult> UpdateApiResource(string name, [FromBody] ApiResourceBizModel model)
        {
            // The route name and the body name must match ignoring case. For example, route
            // 'orders' with body Name 'Orders' passes, while 'orders' with 'billing' gives 400.
            // Unlike creation, CheckApiResourceModelAsync does not run here.
            if (string.IsNullOrEmpty(name) || model == null || !string.Equals(name, model.Name, StringComparison.OrdinalIgnoreCase))
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _apiResourceService.FindAsync(name);
            if (resource == null)
            {
                return NotFound("Api resource '" + name + "' does not exist.");
            }

            try
            {
                // The stored claims and secrets are not loaded: the resource is stored anew with the model's.
                await _apiResourceService.DeleteAsync(name);
                // The delete runs first, then the model's values, filled into the entity found
                // above, are added under the same name.
                await _apiResourceService.AddAsync(model.FillApiResourceModel(resource));

                // update api resource scopes
                await _apiResourceScopeService.UpdateApiResourceScopesAsync(name, model.Scopes);

                // update cache
                var scopes = (await _apiResourceScopeService.GetApiResourceScopesAsync(name)).Select(s => s.Name);
                // The cache entry is built from resource, the entity passed to
                // FillApiResourceModel, together with the scope names read back after the update.
                var identity4ApiResourece = resource.ToIdentity4ApiResource(scopes);
                var cacheKey = IdentityCacheHelper.ApiResourceCacheNameKey(name);
                await _cache.SetAsync(cacheKey, new Resources { ApiResources = new[] { identity4ApiResourece } }, IdentityCacheHelper.DefaultExpiration);

                // Echoes the request model rather than reloading the stored resource.
                return Ok(new SingleModelResponse<ApiResourceBizModel> { Model = model });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpDelete("{name}")]
        public async Task<IActionResult> DeleteApiResource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _apiResourceService.FindAsync(name);
            if (resource == null)
            {
                return NotFound("Api resource '" + name + "' does not exist.");
            }

            try
            {
                await _apiResourceService.DeleteAsync(name);

                // update cache
                var cacheKey = IdentityCacheHelper.ApiResourceCacheNameKey(name);
                // The cache is touched only when an entry exists for this name; that entry is then
                // overwritten with null using InstantlyExpiration instead of keeping the deleted
                // resource.
                var cachedValue = await _cache.GetAsync(cacheKey);
                if (cachedValue != null)
                {
                    await _cache.SetAsync(cacheKey, null, IdentityCacheHelper.InstantlyExpiration);
                }
                // Returns 200 with the deleted name as the single model.
                return Ok(new SingleModelResponse<string> { Model = name });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpGet("{name}/scopes")]
        public async Task<IActionResult> GetApiResourceScopes(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            // Reads scopes straight from the resource-scope service without looking up the
            // resource first, and maps each scope to its business model.
            var scopes = await _apiResourceScopeService.GetApiResourceScopesAsync(name);

            return Ok(new ModelListResponse<ApiScopeBizModel> { Models = scopes.Select(s => s.ToBizModel()) });
        }

        [HttpPut("{name}/scopes")]
        public async Task<IActionResult> UpdateApiResourceScopes(string name, [FromBody] string[] scopes)
        {
            // An empty array is rejected as well as null, so this endpoint never leaves a resource
            // with no scopes. For example, [] gives 400 and ["read"] proceeds.
            if (string.IsNullOrEmpty(name) || scopes == null || !scopes.Any())
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _apiResourceService.FindAsync(name);
            if (resource == null)
            {
                return NotFound("Api resource '" + name + "' does not exist.");
            }

            try
            {
                // Replaces the resource's scope list. The response then echoes the requested
                // names, while the cache gets the names read back from the store.
                await _apiResourceScopeService.UpdateApiResourceScopesAsync(name, scopes);

                // update cache
                var scopesInDb = (await _apiResourceScopeService.GetApiResourceScopesAsync(name)).Select(s => s.Name);
                var identity4ApiResourece = resource.ToIdentity4ApiResource(scopesInDb);
                var cacheKey = IdentityCacheHelper.ApiResourceCacheNameKey(name);
                await _cache.SetAsync(cacheKey, new Resources { ApiResources = new[] { identity4ApiResourece } }, IdentityCacheHelper.DefaultExpiration);

                return Ok(new ModelListResponse<string> { Models = scopes });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// The body is a bare JSON boolean: true enables the resource and false disables it.
        /// </summary>
        [HttpPost("{name}/enable")]
        public async Task<IActionResult> EnableApiResource(string name, [FromBody] bool enable)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _apiResourceService.FindAsync(name);
            if (resource == null)
            {
                return NotFound("Api resource not found.");
            }

            try
            {
                // Only Enabled changes. The entity found above is saved with UpdateAsync, and the
                // cache is then rebuilt with the resource's current scopes.
                resource.Enabled = enable;
                await _apiResourceService.UpdateAsync(resource);

                // update cache
                var scopes = (await _apiResourceScopeService.GetApiResourceScopesAsync(name)).Select(s => s.Name);
                var identity4ApiResourece = resource.ToIdentity4ApiResource(scopes);
                var cacheKey = IdentityCacheHelper.ApiResourceCacheNameKey(name);
                await _cache.SetAsync(cacheKey, new Resources { ApiResources = new[] { identity4ApiResourece } }, IdentityCacheHelper.DefaultExpiration);

                // Returns 200 with no body.
                return Ok();
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Returns the first error message for a new resource model, or null when it passes. The
        /// checks run in order: a non-empty name, then Util.IsValidResourceName, then the scopes.
        /// It also mutates the model by copying Name into an empty DisplayName; this happens before
        /// the scope check, so it takes effect even when that check fails.
        /// </summary>
        private async Task<string> CheckApiResourceModelAsync(ApiResourceBizModel model)
        {
            if (string.IsNullOrEmpty(model.Name))
            {
                return "Api resource name can not be empty.";
            }

            // resource name can only contain digits, letters, '-' and '_'
            if (!Util.IsValidResourceName(model.Name))
            {
                return "The length of resource name should be less than 64, and the resource name could contain only digits, letters, '-' and '_'.";
            }

            // display name can be empty
            // use the resource name instead
            if (string.IsNullOrEmpty(model.DisplayName))
            {
                model.DisplayName = model.Name;
            }

            // api resource should have at least one scope
            var scopeError = await CheckApiResourceScopesAsync(model.Scopes);

            return scopeError;
        }

        /// <summary>
        /// Returns an error for a null or empty list. Otherwise it looks up each name through the
        /// scope service one at a time and stops at the first unknown one. For example, ["read",
        /// "nope", "x"] returns "Scope 'nope' does not exist." without checking "x". Null means
        /// every scope exists.
        /// </summary>
        private async Task<string> CheckApiResourceScopesAsync(IEnumerable<string> scopes)
        {
            if (scopes.IsNullOrEmpty())
            {
                return "Scopes can not be empty.";
            }

            foreach (var scope in scopes)
            {
                var s = await _scopeService.FindAsync(scope);
                if (s == null)
                {
                    return "Scope '" + scope + "' does not exist.";
                }
            }

            return null;
        }

        #endregion
    }
}
