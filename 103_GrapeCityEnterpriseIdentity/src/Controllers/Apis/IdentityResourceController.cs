/*
 * Exposes admin-only REST endpoints that list, read, create, replace, delete, enable and disable
 * identity resources, and list their user claims. Each write goes to the management service first
 * and then refreshes the IdentityServer4 resource cache, which keeps the store and the cache entry
 * for a name in step. Reads go to the service only. Create and update share one validator: it
 * rejects a missing name or empty claims and fills in a blank display name. Cache entries are
 * keyed per resource name and hold a Resources wrapper with that single resource; a removal
 * overwrites the entry with null and an instant expiry.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.IdentityServer;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/identityresources")]
    [Authorize("AdminOnly")]
    public class IdentityResourceController : NoCacheControllerBase
    {
        private readonly IIdentityResourceManagementService _identityResourceService;
        /// <summary>
        /// Cache of IdentityServer4 Resources objects; this controller writes one entry per
        /// identity resource name, under the key built by IdentityCacheHelper.
        /// </summary>
        private readonly IdentityServer4.Services.ICache<IdentityServer4.Models.Resources> _cache;
        public IdentityResourceController(IIdentityResourceManagementService identityResourceService, IdentityServer4.Services.ICache<IdentityServer4.Models.Resources> cache)
        {
            _identityResourceService = identityResourceService;
            _cache = cache;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllIdentityResources()
        {
            var models = await _identityResourceService.GetAllBizModelsAsync();
            // The service result is turned into a list for the response envelope; an empty store
            // gives an empty Models list, not a 404.
            return Ok(new ModelListResponse<IdentityResourceBizModel>() { Models = models.ToList() });
        }

        [HttpGet("{name}")]
        public async Task<IActionResult> GetIdentityResourceByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var resourceModel = await _identityResourceService.FindBizModelAsync(name);
            // A missing resource gets 404 here, while the write and claims endpoints answer a
            // missing name with 400.
            if (resourceModel == null)
            {
                return NotFound($"Identity resource '{name}' not found.");
            }

            return Ok(new SingleModelResponse<IdentityResourceBizModel>() { Model = resourceModel });
        }

        /// <summary>
        /// Validates a body for create and update and passes the failure text back through errMsg.
        /// It changes the model it is given, so callers store and return the filled display name.
        /// </summary>
        private bool CheckIdentityResourceModel(IdentityResourceBizModel model, out string errMsg)
        {
            if (string.IsNullOrEmpty(model.Name))
            {
                errMsg = "Identity resource name can not be empty.";
                return false;
            }

            if (string.IsNullOrEmpty(model.DisplayName))
            {
                // For example, a body with Name "profile" and no DisplayName leaves here with
                // DisplayName "profile".
                model.DisplayName = model.Name;
            }

            // Null and empty claim lists are both rejected; the individual claim strings are not
            // checked.
            if (model.UserClaims == null || !model.UserClaims.Any())
            {
                errMsg = "Identity resource user claims should not be empty.";
                return false;
            }

            errMsg = string.Empty;
            return true;
        }

        [HttpPost]
        public async Task<IActionResult> AddNewIdentityResource([FromBody] IdentityResourceBizModel model)
        {
            if (model == null)
            {
                return BadRequest("Invalid parameter.");
            }
            if (!CheckIdentityResourceModel(model, out string errMsg))
            {
                return BadRequest(errMsg);
            }

            // A duplicate name gets 400 before anything is written.
            var resource = await _identityResourceService.FindAsync(model.Name);
            if (resource != null)
            {
                return BadRequest($"Identity resource '{model.Name}' already exist.");
            }

            try
            {
                var irModel = model.ToIdentityResourceModel();
                await _identityResourceService.AddAsync(irModel);

                // The cache entry is built from the stored model converted to IdentityServer4
                // form, so cache readers see the new resource without waiting for an earlier entry
                // under this name to expire.
                var addIR = irModel.ToIdentity4IdentityResource();
                var cachekey = IdentityCacheHelper.IdentityResourceCacheNameKey(model.Name);
                await _cache.SetAsync(cachekey, new IdentityServer4.Models.Resources() { IdentityResources = new IdentityServer4.Models.IdentityResource[] { addIR } }, IdentityCacheHelper.DefaultExpiration);

                // The Location header uses the body's name, and the response echoes the validated
                // model, including any defaulted display name.
                return Created($"/api/v1/identityresources/{model.Name}", new SingleModelResponse<IdentityResourceBizModel>() { Model = model });
            }
            catch (Exception ex)
            {
                // Any exception from the store or the cache becomes a 500 carrying only the
                // exception message; if AddAsync succeeded and caching then failed, the resource
                // stays stored.
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
        }

        [HttpPut("{name}")]
        public async Task<IActionResult> UpdateIdentityResource(string name, [FromBody] IdentityResourceBizModel model)
        {
            if (string.IsNullOrEmpty(name) || model == null)
            {
                return BadRequest("Invalid parameter.");
            }
            if (!CheckIdentityResourceModel(model, out string errMsg))
            {
                return BadRequest(errMsg);
            }

            var resource = await _identityResourceService.FindAsync(name);
            if (resource == null)
            {
                return BadRequest($"Identity resource '{name}' not found.");
            }

            try
            {
                // The replacement is built entirely from the body; nothing from the stored
                // resource is carried over.
                var irModel = model.ToIdentityResourceModel();

                // The match ignores case, so a body name that differs from the route only in
                // letter case, such as route "Email" and body "email", counts as the same resource
                // and skips the conflict lookup.
                if (name.Equals(model.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // The stored resource is tracked and its claims are not loaded: it is stored anew.
                    await _identityResourceService.DeleteAsync(name);
                    await _identityResourceService.AddAsync(irModel);
                }
                else
                {
                    // Renaming to a name already in use is refused before the old resource is
                    // deleted, so a conflict leaves the store untouched.
                    var existingModel = await _identityResourceService.FindAsync(model.Name);
                    if (existingModel != null)
                    {
                        return BadRequest($"Identity resource '{model.Name}' already exists.");
                    }

                    //Delete old resource model.
                    await _identityResourceService.DeleteAsync(name);
                    //Add a new resource model.
                    await _identityResourceService.AddAsync(irModel);
                }

                var updateIR = irModel.ToIdentity4IdentityResource();
                // This comparison is case-sensitive, unlike the one above: for route "Email" and
                // body "email" the keys differ, so the old key's entry is cleared even though the
                // store took the first branch.
                if (!name.Equals(model.Name, StringComparison.Ordinal))
                {
                    var oldCachekey = IdentityCacheHelper.IdentityResourceCacheNameKey(name);
                    if (await _cache.GetAsync(oldCachekey) is not null)
                    {
                        // Only an entry that is present is overwritten; writing null with
                        // InstantlyExpiration drops it, so lookups under the old name stop
                        // returning the resource.
                        await _cache.SetAsync(oldCachekey, null, IdentityCacheHelper.InstantlyExpiration);
                    }
                }
                // The new entry is written after the old one is cleared, so when only the letter
                // case changes, both keys are touched in that order.
                var cachekey = IdentityCacheHelper.IdentityResourceCacheNameKey(model.Name);
                await _cache.SetAsync(cachekey, new IdentityServer4.Models.Resources() { IdentityResources = new IdentityServer4.Models.IdentityResource[] { updateIR } }, IdentityCacheHelper.DefaultExpiration);
                return Ok(new SingleModelResponse<IdentityResourceBizModel>() { Model = model });
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
        }

        [HttpDelete("{name}")]
        public async Task<IActionResult> DeleteIdentityResource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _identityResourceService.FindAsync(name);
            if (resource == null)
            {
                return BadRequest($"Identity resource '{name}' does not exist.");
            }

            try
            {
                // The store is changed before the cache, and the cache entry is expired only when
                // one is present.
                await _identityResourceService.DeleteAsync(name);
                var cachekey = IdentityCacheHelper.IdentityResourceCacheNameKey(name);
                var cacheData = await _cache.GetAsync(cachekey);
                if (cacheData is not null)
                {
                    await _cache.SetAsync(cachekey, null, IdentityCacheHelper.InstantlyExpiration);
                }
                // The response carries the record read before deletion, as the stored model rather
                // than the business model the other endpoints return.
                return Ok(new SingleModelResponse<IdentityResourceModel>() { Model = resource });
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
        }

        [HttpPost("{name}/enable")]
        public async Task<IActionResult> EnableIdentityResource(string name, [FromBody] bool enable)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var resource = await _identityResourceService.FindAsync(name);
            if (resource == null)
            {
                return BadRequest($"Identity resource '{name}' does not exist.");
            }

            try
            {
                // The flag is set on the record returned by FindAsync and saved with UpdateAsync,
                // unlike update, which deletes and re-adds; all other fields stay as stored.
                resource.Enabled = enable;
                await _identityResourceService.UpdateAsync(resource);

                var updateIR = resource.ToIdentity4IdentityResource();
                var cachekey = IdentityCacheHelper.IdentityResourceCacheNameKey(name);
                // The cache entry is rewritten with the changed flag whether or not one existed,
                // so a disabled resource is cached as disabled rather than removed.
                await _cache.SetAsync(cachekey, new IdentityServer4.Models.Resources() { IdentityResources = new IdentityServer4.Models.IdentityResource[] { updateIR } }, IdentityCacheHelper.DefaultExpiration);

                return Ok();
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
        }

        [HttpGet("{name}/claims")]
        public async Task<IActionResult> GetIdentityResourceClaims(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return BadRequest("Invalid parameter.");
            }

            var model = await _identityResourceService.FindBizModelAsync(name);
            if (model == null)
            {
                return BadRequest($"Identity resource '{name}' does not exist.");
            }

            // Returns the claims as held in the business model; a resource created or updated
            // through this controller has at least one, because validation rejects empty claim
            // lists.
            return Ok(new ModelListResponse<string>() { Models = model.UserClaims });
        }
    }
}
