/*
 * Serves the admin and messaging HTTP API for external login providers. Stored provider records
 * are read, updated and synced through the management service. The load service decides which
 * provider names are available and supplies live provider objects. Sync starts fetching users,
 * roles and organizations from the live provider, renames users whose names collide, and rejects
 * duplicate role names and duplicate sibling organization names before handing everything to the
 * management service. The message endpoints list recipients for providers that allow sending, and
 * forward a message after turning the submitted recipients back into the provider's own ids.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Every action needs an authenticated caller. The listing, settings update and sync actions
    /// also demand the AdminOnly policy, while the recipient lookups and message sending do not.
    /// </summary>
    [Route("api/v1/externalloginproviders")]
    [Authorize]
    public class ExternalLoginProviderController : NoCacheControllerBase
    {
        /// <summary>
        /// Works on stored provider records: listing, lookup by name, update, data sync and
        /// recipient queries.
        /// </summary>
        private readonly IExternalLoginProviderManagementService _elpmService;
        /// <summary>
        /// Knows which provider names are currently available and returns live provider instances
        /// for syncing and sending.
        /// </summary>
        private readonly IExternalLoginProviderLoadService _elplService;
        private readonly ILogger<ExternalLoginProviderController> _logger;

        public ExternalLoginProviderController(IExternalLoginProviderManagementService elpmService, IExternalLoginProviderLoadService elplService,
            ILogger<ExternalLoginProviderController> logger)
        {
            _elpmService = elpmService;
            _elplService = elplService;
            _logger = logger;
        }

        [HttpGet]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetAllExternalLoginProviders()
        {
            var elps = await _elpmService.GetAllAsync(null);

            // Stored records are kept only when their ProviderName matches an available provider,
            // ignoring case, so a record whose provider is no longer loaded is hidden from the
            // list.
            var infos = elps.Where(p => _elplService.AvailableProviders.Contains(p.ProviderName, StringComparer.OrdinalIgnoreCase))
                .OrderBy(p => p.ProviderName)
                .ToList();

            return Ok(infos);
        }

        [HttpPut("{name}")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateExternalLoginProviderSettings(string name, [FromBody] ExternalLoginProviderModel model)
        {
            // Bad input and unknown names throw here rather than returning an ErrorResult, unlike
            // the other actions, so the failure leaves through the request pipeline.
            if (string.IsNullOrEmpty(name) || model == null)
            {
                throw new InvalidOperationException("Invalid parameters detected.");
            }

            var elp = await _elpmService.FindAsync(name);
            if (elp == null)
            {
                throw new InvalidOperationException($"External login provider '{name}' does not exist.");
            }

            // Only Description and Settings are copied onto the stored record. The response echoes
            // the request model, not the saved record.
            elp.Description = model.Description;
            elp.Settings = model.Settings;
            await _elpmService.UpdateAsync(elp);

            return Ok(model);
        }

        /// <summary>
        /// Wraps every user whose ExternalUserName appears more than once, ignoring case, so it
        /// shows as name[id]. For example, "Ann" with ids 7 and 9 plus "ann" with id 3 all become
        /// wrapped, while a unique name passes through unchanged. Both queries are deferred, so the
        /// grouping runs when the result is enumerated.
        /// </summary>
        private IEnumerable<IExternalUser> ReviseUsers(IEnumerable<IExternalUser> users)
        {
            Func<IExternalUser, string> usernameFormatter = user => $"{user.ExternalUserName}[{user.ExternalUserId}]";
            var userNames = users
                .GroupBy(u => u.ExternalUserName, u => u, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key);
            return users.Select(u => userNames.Contains(u.ExternalUserName, StringComparer.OrdinalIgnoreCase) ?
                new ExternalLoginProviderUser(u, usernameFormatter) : u);
        }

        /// <summary>
        /// Groups roles by their revised name, ignoring case. The first group with more than one
        /// member yields error 6006 carrying that revised name. A null or empty list passes with
        /// (null, null).
        /// </summary>
        private (string errorCode, object errorParam) ValidateRoles(IEnumerable<IExternalRole> roles)
        {
            if (!roles.IsNullOrEmpty())
            {
                var duplicated = roles.GroupBy(r => ExternalLoginProviderHelper.ReviseExternalRoleName(r.Name), r => r, StringComparer.OrdinalIgnoreCase)
                    .Select(g => new { name = g.Key, count = g.Count() })
                    .FirstOrDefault(g => g.count > 1);
                if (duplicated != null)
                {
                    return (errorCode: "6006", errorParam: new { duplicatedName = duplicated.name });
                }
            }

            return (null, null);
        }

        /// <summary>
        /// Walks the organization tree from the top down, checking that siblings have distinct
        /// revised names, ignoring case. The first clash returns 6007. Otherwise the method
        /// recurses into each sibling's children and returns the first error found at any depth.
        /// </summary>
        private (string errorCode, object errorParam) ValidateOrgs(IEnumerable<IExternalOrganization> orgs, string parentId)
        {
            if (!orgs.IsNullOrEmpty())
            {
                IEnumerable<IExternalOrganization> brothers;
                if (string.IsNullOrEmpty(parentId))
                {
                    // At the top level, the siblings are organizations whose ParentId matches no
                    // Id in the list. That covers true roots and also any organization whose
                    // parent is absent.
                    var orgIds = orgs.Select(o => o.Id);
                    brothers = orgs.Where(o => !orgIds.Contains(o.ParentId));
                }
                else
                {
                    brothers = orgs.Where(o => o.ParentId == parentId);
                }

                if (brothers.Any())
                {
                    // For example, root children "Sales" and "sales" under one parent collide, and
                    // the reported name is the revised form of whichever key the group kept.
                    var duplicated = brothers.GroupBy(o => ExternalLoginProviderHelper.ReviseExternalOrganizationName(o.Name), o => o, StringComparer.OrdinalIgnoreCase)
                        .Select(g => new { name = g.Key, count = g.Count() })
                        .FirstOrDefault(g => g.count > 1);
                    if (duplicated != null)
                    {
                        return (errorCode: "6007", errorParam: new { duplicatedName = duplicated.name });
                    }

                    foreach (var org in brothers)
                    {
                        var result = ValidateOrgs(orgs, org.Id);
                        if (!string.IsNullOrEmpty(result.errorCode))
                        {
                            return result;
                        }
                    }
                }
            }

            return (null, null);
        }

        [HttpPost("{name}/sync")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> SyncExternalLoginProviderData(string name)
        {
            var provider = await _elplService.GetProviderAsync(name);
            if (provider == null)
            {
                return ErrorResult("6001", $"External login provider '{name}' does not exist.", new { name });
            }

            try
            {
                // All three provider calls are started before any is awaited. An exception from
                // any of them surfaces at its await and falls into the 6008 handler below.
                var getUsersTask = provider.GetAllUsersAsync();
                var getRolesTask = provider.GetAllRolesAsync();
                var getOrgsTask = provider.GetAllOrganizationsAsync();

                var users = await getUsersTask;
                var revisedUsers = ReviseUsers(users);

                var roles = await getRolesTask;
                var res = ValidateRoles(roles);
                if (!string.IsNullOrEmpty(res.errorCode))
                {
                    return ErrorResult(res.errorCode, "Validate roles failed.", res.errorParam);
                }

                var orgs = await getOrgsTask;
                // Passing null makes validation start from the top-level organizations.
                res = ValidateOrgs(orgs, null);
                if (!string.IsNullOrEmpty(res.errorCode))
                {
                    return ErrorResult(res.errorCode, "Validate organizations failed", res.errorParam);
                }

                // Reached only when both role and organization validation pass. The users handed
                // over are the revised sequence, not the raw one.
                await _elpmService.SyncProviderDataAsync(name, revisedUsers, roles, orgs);

                return Ok(new { success = true, name });
            }
            catch (Exception e)
            {
                // Any fetch, revise or sync failure becomes error 6008 with the exception message,
                // and it is logged with the provider name.
                _logger.LogError(e, $"Syncing external login provider data failed, provider name: {name}.");
                return ErrorResult("6008", "Syncing external login provider data failed.",
                    new { message = e.Message });
            }
        }

        /// <summary>
        /// Two routes map to this one action, so the tenants path and the organizations path return
        /// the same data.
        /// </summary>
        [HttpGet("{name}/tenants")]
        [HttpGet("{name}/organizations")]
        public async Task<IActionResult> GetExternalTenants(string name)
        {
            try
            {
                var orgs = await _elpmService.GetExternalMessageProviderOrganizationsAsync(name);
                return Ok(orgs.ToList());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Get the organizations of the external message provider '{name}' failed.");
                return ExceptionErrorResult(ex);
            }
        }

        [HttpGet("{name}/roles")]
        public async Task<IActionResult> GetExternalRoles(string name)
        {
            try
            {
                var roles = await _elpmService.GetExternalMessageProviderRolesAsync(name);

                //去掉系统内置的组织管理员和所有人角色
                roles = roles.Where(r => r.Name.ToLower() != RoleStorageConsts.RoleOrgAdminName && r.Name.ToLower() != RoleStorageConsts.RoleOrgEveryoneName)
                    .OrderBy(r => r.Name)
                    .ToList();
                // The built-in organization-admin and everyone roles are left out, and the rest
                // are sorted by name.
                return Ok(roles);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Get the roles of the external message provider '{name}' failed.");
                return ExceptionErrorResult(ex);
            }
        }

        [HttpGet("{name}/users")]
        public async Task<IActionResult> GetExternalUsers(string name)
        {
            try
            {
                var users = await _elpmService.GetExternalMessageProviderUsersAsync(name);
                // Users are returned sorted by name.
                return Ok(users.OrderBy(u => u.Name).ToList());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Get the users of the external message provider '{name}' failed.");
                return ExceptionErrorResult(ex);
            }
        }

        [HttpGet("message-enabled")]
        public async Task<IActionResult> GetSendingMessageEnabledProviders()
        {
            List<ExternalMessageProvider> providers = new List<ExternalMessageProvider>();
            // A provider that throws while loading is logged at information level and skipped.
            // Providers that are null or have sending disabled are skipped silently.
            foreach (var providerName in _elplService.AvailableProviders)
            {
                IExternalLoginProvider provider = null;
                try
                {
                    provider = await _elplService.GetProviderAsync(providerName);
                }
                catch (Exception ex)
                {
                    _logger?.LogInformation(ex, $"Get specified external login provider '{providerName}' failed.");
                    continue;
                }
                if (provider != null && provider.EnableSendingMessage)
                {
                    try
                    {
                        // The three lookups run one after another. If any of them throws, the
                        // whole request ends with ExceptionErrorResult and drops providers already
                        // collected. Organizations keep the service's order, while roles and users
                        // are sorted by name.
                        var organizations = await _elpmService.GetExternalMessageProviderOrganizationsAsync(providerName);
                        var roles = await _elpmService.GetExternalMessageProviderRolesAsync(providerName);
                        var users = await _elpmService.GetExternalMessageProviderUsersAsync(providerName);

                        var recipients = new ExternalMessageRecipients()
                        {
                            Organizations = organizations.ToList(),
                            Roles = roles.OrderBy(r => r.Name).ToList(),
                            Users = users.OrderBy(u => u.Name).ToList()
                        };
                        providers.Add(new ExternalMessageProvider()
                        {
                            Name = providerName,
                            Recipients = recipients
                        });
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogError(ex, $"Get external provider message recipients failed.");
                        return ExceptionErrorResult(ex);
                    }
                }
            }

            return Ok(providers);
        }

        [HttpPost("{name}/message")]
        public async Task<IActionResult> SendMessage(string name, [FromBody] ExternalMessage message)
        {
            // The checks run in this order: unknown provider gives 6001, sending disabled gives
            // 6002, and missing recipients give 6004. An exception from GetProviderAsync here is
            // not caught by this action.
            var provider = await _elplService.GetProviderAsync(name);
            if (provider == null)
            {
                return ErrorResult("6001", $"External login provider '{name}' does not exist.", new { name });
            }

            if (!provider.EnableSendingMessage)
            {
                return ErrorResult("6002", $"Sending message is disabled for external login provider '{name}'.",
                    new { name });
            }

            if (message?.Recipients == null)
            {
                return ErrorResult("6004", $"No valid message recipients provided.", null);
            }

            try
            {
                // The message is rebuilt with the same subject, content and url, but with
                // recipients mapped to the provider's ids.
                var r = GetActualMessageRecipients(name, message.Recipients);
                var msg = new ExternalMessage(message.Subject, message.Content, r, message.Url);
                var result = await provider.SendMessageAsync(msg);
                // A failure reported by the provider returns 6003 with the provider's own code and
                // text. A thrown exception also returns 6003, but with errCode -1.
                if (!result.Success)
                {
                    var errorMsg = $"Failed to send message to external login provider '{name}', error code: {result.ErrCode}, error message: {result.ErrMsg}";
                    _logger?.LogError(errorMsg);
                    return ErrorResult("6003", errorMsg, new { name, errCode = result.ErrCode, errMsg = result.ErrMsg });
                }

                _logger?.LogInformation($"Send message to external login provider '{name}' succeeded.");
                return Ok(result);
            }
            catch (Exception ex)
            {
                var errorMsg = $"Failed to send message to external login provider '{name}'.";
                _logger?.LogError(ex, errorMsg);
                return ErrorResult("6003", errorMsg, new { name, errCode = -1, errMsg = ex.Message });
            }
        }

        /// <summary>
        /// Drops null entries from each recipient list and maps the rest to provider-side ids
        /// through the helper, using appName as the provider name. The AllUsers flag is copied as
        /// is. A null list makes the LINQ Where call throw ArgumentNullException, which SendMessage
        /// reports as 6003.
        /// </summary>
        private MessageRecipients GetActualMessageRecipients(string appName, MessageRecipients recipients)
        {
            var orgs = recipients.Organizations.Where(o => o != null)
                .Select(o => ExternalLoginProviderHelper.ExtractExternalOrganizationId(o, appName))
                .ToList();

            var roles = recipients.Roles.Where(r => r != null)
                .Select(r => ExternalLoginProviderHelper.ExtractExternalRoleId(r, appName))
                .ToList();

            var users = recipients.Users.Where(u => u != null)
                .Select(u => ExternalLoginProviderHelper.ExtractExternalUserId(u, appName))
                .ToList();

            return new MessageRecipients(users, orgs, roles, recipients.AllUsers);
        }
    }
}
