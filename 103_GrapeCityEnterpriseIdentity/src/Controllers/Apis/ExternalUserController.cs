/*
 * Exposes admin-only endpoints that list an external login provider's users, list and create
 * mappings between those users and local accounts, and delete a mapping. Both GET endpoints first
 * call SyncExternalUsers. It pulls the live user list from the provider loaded through
 * _elplService and reconciles the stored copy by ExternalUserId before the stored rows or mappings
 * are read back. The POST and DELETE endpoints skip that sync and instead check existence through
 * the provider management or external user service. Each endpoint returns a list read after its
 * sync or write, so callers get stored state rather than an echo of their input.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/externalusers")]
    [Authorize(Policy = "AdminOnly")]
    public class ExternalUserController : NoCacheControllerBase
    {
        /// <summary>
        /// Used only by MappingUsers to confirm the provider is registered; the GET endpoints use
        /// _elplService instead, which loads a provider object that can be asked for its users.
        /// </summary>
        private readonly IExternalLoginProviderManagementService _externalProviderService;

        private readonly IExternalUserManagementService _externalUserService;

        private readonly IExternalLoginProviderLoadService _elplService;

        private readonly IUserManagementService _userService;

        private readonly IUserMappingManagementService _mappingService;

        public ExternalUserController(IExternalLoginProviderManagementService externalProviderService, IExternalUserManagementService externalUserService, IExternalLoginProviderLoadService elplService, IUserManagementService userService, IUserMappingManagementService mappingService)
        {
            _externalProviderService = externalProviderService;
            _externalUserService = externalUserService;
            _elplService = elplService;
            _userService = userService;
            _mappingService = mappingService;
        }

        /// <summary>
        /// 同步外部用户列表
        /// </summary>
        /// <param name="providerName"></param>
        /// <returns></returns>
        private async Task SyncExternalUsers(string providerName)
        {
            // Reconciles stored external users with the provider's live list, keyed by
            // ExternalUserId. Ids found only at the provider are inserted, ids found only in
            // storage are deleted, and shared ids are updated when name, email or mobile differ.
            // Example: the provider returns A, B, C and storage holds B, C, D with C's email
            // changed; A is added, C updated, D deleted and B left alone. A missing provider
            // throws, which callers turn into error code 100.
            var externalLoginProvider = await _elplService.GetProviderAsync(providerName);
            if (externalLoginProvider == null)
            {
                throw new InvalidOperationException($"External login provider '{providerName}' does not exist.");
            }

            var externalUsers = await externalLoginProvider.GetAllUsersAsync();

            var existUsers = await _externalUserService.GetUsersByProviderNameAsync(providerName);

            // Deferred query: it is evaluated once by Any and again by Select, each time keeping
            // only ids not found among the stored rows.
            var newUsers = externalUsers.Where(u => !existUsers.Any(eu => eu.ExternalUserId == u.ExternalUserId));
            if (newUsers.Any())
            {
                var newModel = newUsers.Select(u => new ExternalUserModel(u)).ToList();
                await _externalUserService.AddRangeAsync(newModel);
            }

            List<ExternalUserModel> updatedUsers = new List<ExternalUserModel>();
            List<ExternalUserModel> removedUsers = new List<ExternalUserModel>();

            foreach (var existUser in existUsers)
            {
                var targetUser = externalUsers.FirstOrDefault(eu => eu.ExternalUserId == existUser.ExternalUserId);
                if (targetUser == null)
                {
                    removedUsers.Add(existUser);
                }
                else if (targetUser.ExternalUserName != existUser.ExternalUserName
                    || targetUser.ExternalUserEmail != existUser.ExternalUserEmail
                    || targetUser.ExternalUserMobile != existUser.ExternalUserMobile)
                {
                    // Only these three fields are compared and copied; any other field on a stored
                    // row keeps its old value.
                    existUser.ExternalUserName = targetUser.ExternalUserName;
                    existUser.ExternalUserEmail = targetUser.ExternalUserEmail;
                    existUser.ExternalUserMobile = targetUser.ExternalUserMobile;
                    updatedUsers.Add(existUser);
                }
            }

            if (updatedUsers.Any())
            {
                await _externalUserService.UpdateRangeAsync(updatedUsers);
            }

            // Deletion runs last, after inserts and updates. If the provider returns an empty
            // list, every stored row for that provider lands in removedUsers and is deleted.
            if (removedUsers.Any())
            {
                await _externalUserService.DeleteRangeAsync(removedUsers);
            }
        }

        /// <summary>
        /// 获取外部用户列表
        /// </summary>
        /// <param name="providerName"></param>
        /// <returns></returns>
        [HttpGet("{providerName}")]
        public async Task<IActionResult> GetExternalUsers(string providerName)
        {
            // An empty name is rejected before any provider lookup. Any failure during sync or
            // read, including an unknown provider, is returned through ErrorResult with code 100
            // and the exception message.
            if (string.IsNullOrEmpty(providerName))
            {
                return BadRequest("Invalid provider name.");
            }
            try
            {
                await SyncExternalUsers(providerName);
                // Re-read after the sync so the response holds the stored rows, including inserts
                // and updates, rather than the provider's raw objects.
                var users = await _externalUserService.GetUsersByProviderNameAsync(providerName);
                return Ok(users);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message);
            }
        }

        /// <summary>
        /// 获取用户映射列表
        /// </summary>
        /// <param name="providerName"></param>
        /// <returns></returns>
        [HttpGet("{providerName}/mappings")]
        public async Task<IActionResult> GetUserMappings(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                return BadRequest("Invalid provider name.");
            }
            try
            {
                await SyncExternalUsers(providerName);
                var userMappings = await _mappingService.FindUserMappingsAsync(providerName);
                return Ok(userMappings.ToList());
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message);
            }
        }

        /// <summary>
        /// 映射外部账户与本地账户
        /// </summary>
        /// <param name="providerName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("{providerName}/mappings")]
        public async Task<IActionResult> MappingUsers(string providerName, [FromBody] MappingUserModel model)
        {
            // The route name must match the body's ProviderName ignoring case, e.g. route 'abc'
            // with body 'ABC' passes. A mismatch or a null body returns 400 before any lookup.
            if (string.IsNullOrEmpty(providerName) || model == null || !providerName.Equals(model.ProviderName, StringComparison.OrdinalIgnoreCase))
            {
                return BadRequest("Invalid arguments.");
            }

            // Unlike the GET endpoints, an unknown provider here yields a 400 rather than code
            // 100, and no user sync is done.
            var provider = await _externalProviderService.FindAsync(providerName);
            if (provider == null)
            {
                return BadRequest($"External login provider '{providerName}' does not exist.");
            }

            try
            {
                await _mappingService.MappingUsersAsync(model);
                var mappings = await _mappingService.FindUserMappingsAsync(model.ProviderName);
                return Ok(mappings.ToList());
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message);
            }
        }

        /// <summary>
        /// 删除外部账户与本地账户的映射
        /// </summary>
        /// <param name="externalUserId"></param>
        /// <returns></returns>
        [HttpDelete("mappings/{externalUserId}")]
        public async Task<IActionResult> DeleteMapping(string externalUserId)
        {
            if (string.IsNullOrEmpty(externalUserId))
            {
                return BadRequest("Invalid arguments.");
            }

            // The route carries only the external user id, so the user is loaded first to learn
            // its ExternalProvider, which selects the mapping list returned after deletion.
            var externalUser = await _externalUserService.FindAsync(externalUserId);
            if (externalUser == null)
            {
                return BadRequest($"External user with id '{externalUserId}' does not exist.");
            }

            try
            {
                await _mappingService.DeleteAsync(externalUserId);
                var mappings = await _mappingService.FindUserMappingsAsync(externalUser.ExternalProvider);
                return Ok(mappings.ToList());
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message);
            }
        }
    }
}
