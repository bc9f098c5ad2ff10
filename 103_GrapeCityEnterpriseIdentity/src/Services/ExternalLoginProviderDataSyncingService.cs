/*
 * Runs in the background and, every 15 minutes, walks the external login providers the loader
 * reports. A provider is picked when auto sync is on, its database record exists, and its last
 * sync time is missing or older than its interval. For each one picked, it fetches users, roles
 * and organizations together. Sibling name clashes are checked case-insensitively; clashing roles
 * or organizations abort that provider's sync, while clashing user names are suffixed with the
 * user id. It then writes the data through the management service and stamps the sync time. The
 * management service comes from a new scope each time; the loader is injected once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Controllers.Apis;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class ExternalLoginProviderDataSyncingService: BackgroundService
    {
        // Check if something is crapped up every 15 minutes
        private readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(15);

        private readonly IServiceProvider _serviceProvider;
        private readonly IExternalLoginProviderLoadService _elplService;
        private readonly ILoggerFactory _loggerFactory;

        public ExternalLoginProviderDataSyncingService(
            IServiceProvider serviceProvider,
            IExternalLoginProviderLoadService elplService,
            ILoggerFactory loggerFactory)
        {
            _serviceProvider = serviceProvider;
            _elplService = elplService;
            _loggerFactory = loggerFactory;
        }

        #region external data validation

        /// <summary>
        /// Finds names shared by more than one user, ignoring case, and wraps each of those users
        /// with a formatter giving "name[id]". For example, "Bob" id 1 and "bob" id 2 give "Bob[1]"
        /// and "bob[2]", while a unique "Ann" passes through unchanged. Both queries are deferred,
        /// so users is enumerated again whenever the result is read.
        /// </summary>
        private IEnumerable<IExternalUser> ReviseUsers(IEnumerable<IExternalUser> users)
        {
            string UsernameFormatter(IExternalUser user)
            {
                return $"{user.ExternalUserName}[{user.ExternalUserId}]";
            }

            var userNames = users
                .GroupBy(u => u.ExternalUserName, u => u, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key);

            return users.Select(u =>
                userNames.Contains(u.ExternalUserName, StringComparer.OrdinalIgnoreCase)
                    ? new ExternalLoginProviderUser(u, UsernameFormatter)
                    : u);
        }

        /// <summary>
        /// Groups roles by their revised name, ignoring case, and returns a message naming the
        /// first group with more than one member. It returns null when the list is null or empty
        /// per IsNullOrEmpty, or when there is no clash.
        /// </summary>
        private string ValidateRoles(IEnumerable<IExternalRole> roles)
        {
            if (!roles.IsNullOrEmpty())
            {
                var tmpGroups = roles
                    .GroupBy(
                        r => ExternalLoginProviderHelper.ReviseExternalRoleName(r.Name),
                        r => r,
                        StringComparer.OrdinalIgnoreCase)
                    .Select(g => new { name = g.Key, count = g.Count() });

                // duplicated name
                var dupRole = tmpGroups.FirstOrDefault(g => g.count > 1);
                if (dupRole != null)
                {
                    return $"Duplicated roles with the same name '{dupRole.name}' detected.";
                }
            }

            return null;
        }

        /// <summary>
        /// Checks that organizations under the same parent have distinct revised names, ignoring
        /// case. It then recurses into each of those organizations as the next parent, depth first,
        /// and returns the first message found or null. Names may repeat across different parents:
        /// "Sales" under A and "sales" under B pass, while both under A fail.
        /// </summary>
        private string ValidateOrgs(IEnumerable<IExternalOrganization> orgs, string parentId)
        {
            if (!orgs.IsNullOrEmpty())
            {
                // get orgs by parent
                IEnumerable<IExternalOrganization> orgByParent;
                if (string.IsNullOrEmpty(parentId))
                {
                    // With no parent given, the roots are organizations whose ParentId matches no
                    // Id in the list, including a null ParentId.
                    var orgIds = orgs.Select(o => o.Id);
                    orgByParent = orgs.Where(o => !orgIds.Contains(o.ParentId));
                }
                else
                {
                    orgByParent = orgs.Where(o => o.ParentId == parentId);
                }

                // validate group by group
                if (orgByParent.Any())
                {
                    var tmpGroups = orgByParent
                        .GroupBy(
                            o => ExternalLoginProviderHelper.ReviseExternalOrganizationName(o.Name),
                            o => o,
                            StringComparer.OrdinalIgnoreCase)
                        .Select(g => new { name = g.Key, count = g.Count() });

                    // duplicated name
                    var dupOrg = tmpGroups.FirstOrDefault(g => g.count > 1);
                    if (dupOrg != null)
                    {
                        return $"Duplicated organizations with the same name '{dupOrg.name}' detected.";
                    }

                    // Each sibling's own children are validated next; the first failure stops the
                    // walk.
                    foreach (var g in orgByParent)
                    {
                        var message = ValidateOrgs(orgs, g.Id);
                        if (!string.IsNullOrEmpty(message)) return message;
                    }
                }
            }

            return null;
        }

        #endregion

        private Task ExecuteDataSyncingAsync(IExternalLoginProvider provider)
        {
            // The work runs on the thread pool. Every exception is caught and logged inside it, so
            // the returned task completes normally and the caller's loop goes on to the next
            // provider.
            return Task.Run(async () =>
            {
                var logger = _loggerFactory?.CreateLogger(nameof(ExternalLoginProviderDataSyncingService));
                logger?.LogInformation($"Start syncing data of external login provider '{provider.ProviderName}'...");

                try
                {
                    // get the external orgs and roles
                    var getUsersTask = provider.GetAllUsersAsync();
                    var getRolesTask = provider.GetAllRolesAsync();
                    var getOrgsTask = provider.GetAllOrganizationsAsync();

                    // validate users and roles and orgs
                    var users = await getUsersTask;
                    var revisedUsers = ReviseUsers(users);
                    var roles = await getRolesTask;
                    var message = ValidateRoles(roles);
                    // A validation failure returns before anything is written, leaving the stored
                    // data and sync time as they were.
                    if (!string.IsNullOrEmpty(message))
                    {
                        logger?.LogError($"Validate roles for external login provider '{provider.ProviderName}' failed, error message: {message}");
                        return;
                    }
                    var orgs = await getOrgsTask;
                    message = ValidateOrgs(orgs, null);
                    if (!string.IsNullOrEmpty(message))
                    {
                        logger?.LogError($"Validate organizations for external login provider '{provider.ProviderName}' failed, error message: {message}");
                        return;
                    }

                    // sync data
                    using var scope = _serviceProvider.CreateScope();
                    var elpmService = scope.ServiceProvider.GetRequiredService<IExternalLoginProviderManagementService>();
                    var elpModel = await elpmService.FindAsync(provider.ProviderName);
                    // The record is looked up again here because it may have been removed since
                    // the scheduling check.
                    if (elpModel is not null)
                    {
                        await elpmService.SyncProviderDataAsync(provider.ProviderName, revisedUsers, roles, orgs);

                        // The time is stamped in UTC only after SyncProviderDataAsync completes,
                        // so a failed sync leaves the old time and is retried next cycle.
                        elpModel.DataSyncingTime = DateTime.UtcNow;
                        await elpmService.UpdateAsync(elpModel);
                    }
                    else
                    {
                        logger?.LogWarning($"External login provider '{provider.ProviderName}' does not exist in database, ignore the data syncing request.");
                    }

                    logger?.LogInformation($"Syncing data of external login provider '{provider.ProviderName}' finished.");
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, $"Syncing data of external login provider '{provider.ProviderName}' failed.");
                }
            });
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Cancellation is checked only at the top of each cycle.
            while (!stoppingToken.IsCancellationRequested)
            {
                // create logger
                var logger = _loggerFactory?.CreateLogger(nameof(ExternalLoginProviderDataSyncingService));

                try
                {
                    // get found the external login provider event
                    foreach (var providerName in _elplService.AvailableProviders)
                    {
                        var provider = await _elplService.GetProviderAsync(providerName);
                        if (provider is null)
                        {
                            logger?.LogError($"Get external login provider '{providerName}' failed when syncing the external data.");
                            continue;
                        }

                        var needSyncing = false;
                        if (provider.EnableAutoSync)
                        {
                            // The interval is in whole hours, with at least 1 hour. With
                            // AutoSyncInterval 6 and a last sync at 00:00 UTC, the first check
                            // after 06:00 triggers a sync; an interval of 0 or less acts as 1
                            // hour.
                            var syncingInterval = TimeSpan.FromHours(Math.Max(1, provider.AutoSyncInterval));
                            using var scope = _serviceProvider.CreateScope();
                            var elpmService = scope.ServiceProvider.GetRequiredService<IExternalLoginProviderManagementService>();
                            var elpModel = await elpmService.FindAsync(providerName);
                            if (elpModel is not null)
                            {
                                if (elpModel.DataSyncingTime is null ||
                                    elpModel.DataSyncingTime.Value.Add(syncingInterval) < DateTime.UtcNow)
                                {
                                    needSyncing = true;
                                }
                            }
                        }

                        if (needSyncing)
                        {
                            // Syncs are awaited one at a time, so providers are processed in
                            // sequence.
                            await ExecuteDataSyncingAsync(provider);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, $"Create external login provider data syncing service failed.");
                }
                finally
                {
                    // The delay runs whether or not the cycle threw.
                    await Task.Delay(CheckInterval);
                }
            }
        }
    }
}
