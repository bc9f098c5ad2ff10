/*
 * Manages the security-provider records that sit behind an Entity Framework context: name lookups,
 * enabling and disabling, reordering, and importing. The enable, disable and move methods keep a
 * shared ordering rule in which enabled providers hold ordinals 0 to n-1 and a provider disabled
 * by them gets -1. Each of these methods loads the affected rows, changes their ordinals in
 * memory, and saves them all with one SaveChangesAsync call. ImportAsync has the provider-load
 * service refresh the table first, then applies the imported enabled set and its order on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class SecurityProviderManagementService : ModelManagementServiceBase<string, SecurityProviderModel, SecurityProviderModel>, Interfaces.ISecurityProviderManagementService
    {
        public SecurityProviderManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Finds providers whose name matches any given name, ignoring case; null or empty input
        /// names are dropped before matching. The result is read without change tracking, and
        /// because it is a deferred query it runs only when the caller enumerates it.
        /// </summary>
        public Task<IEnumerable<SecurityProviderModel>> FindAsync(IEnumerable<string> names)
        {
            return Task.Run<IEnumerable<SecurityProviderModel>>(() =>
            {
                if (names.IsNullOrEmpty())
                {
                    return Enumerable.Empty<SecurityProviderModel>();
                }

                var upperNames = names.Where(n => !String.IsNullOrEmpty(n)).Select(n => n.ToUpper());

                return DbContext.SecurityProviders
                    .AsNoTracking()
                    .Where(sp => sp.ProviderName != null && upperNames.Contains(sp.ProviderName.ToUpper()))
                    .AsEnumerable();
            });
        }

        /// <summary>
        /// Returns every enabled provider as an untracked, deferred query. It does not sort by
        /// ordinal.
        /// </summary>
        public Task<IEnumerable<SecurityProviderModel>> FindEnabledAsync()
        {
            return Task.Run<IEnumerable<SecurityProviderModel>>(() =>
            {
                return DbContext.SecurityProviders
                .AsNoTracking()
                .Where(sp => sp.Enabled)
                .AsEnumerable();
            });
        }

        /// <summary>
        /// Unlike FindAsync, this also drops whitespace-only names, returns only enabled providers,
        /// and leaves the entities tracked.
        /// </summary>
        public Task<IEnumerable<SecurityProviderModel>> FindEnabledAsync(IEnumerable<string> names)
        {
            return Task.Run<IEnumerable<SecurityProviderModel>>(() =>
            {
                if (names.IsNullOrEmpty())
                {
                    return Enumerable.Empty<SecurityProviderModel>();
                }

                var upperNames = names.Where(n => !String.IsNullOrWhiteSpace(n)).Select(n => n.ToUpper());

                return DbContext.SecurityProviders
                    .Where(sp => sp.Enabled && upperNames.Contains(sp.ProviderName.ToUpper()))
                    .AsEnumerable();
            });
        }


        /// <summary>
        /// Enabling appends the provider at the end of the order. Disabling closes the gap it
        /// leaves. For example, with ordinals 0 to 3, disabling the provider at 1 moves 2 and 3
        /// down to 1 and 2, and the provider gets -1.
        /// </summary>
        public async Task EnableAsync(string name, bool enable)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Invalid arguments.");
            }
            var provider = await DbContext.SecurityProviders.FindAsync(name);
            if (provider == null)
            {
                throw new InvalidOperationException($"Provider '{name}' does not exist.");
            }

            // Returning early when nothing changes stops a second enable from appending the
            // provider again and pushing the count past the real order.
            if (provider.Enabled == enable)
            {
                return;
            }

            var updatedModel = new List<SecurityProviderModel>();
            if (enable)
            {
                // The count is taken before this provider is marked enabled, so it equals the next
                // free ordinal.
                provider.Ordinal = DbContext.SecurityProviders.Where(p => p.Enabled).Count();
            }
            else
            {
                updatedModel = DbContext.SecurityProviders.Where(p => p.Ordinal > provider.Ordinal).ToList();
                foreach (var u in updatedModel)
                {
                    u.Ordinal--;
                }
                provider.Ordinal = -1;
            }

            provider.Enabled = enable;
            updatedModel.Add(provider);

            DbContext.SecurityProviders.UpdateRange(updatedModel);
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Moves an enabled provider by offset places and shifts the providers in between by one to
        /// keep the order contiguous. A move past either end is clamped. For example, moving
        /// ordinal 1 by +5 with four enabled providers lands on 3, and the providers at 2 and 3
        /// shift down.
        /// </summary>
        public async Task MoveAsync(string name, int offset)
        {
            if (String.IsNullOrWhiteSpace(name) || offset == 0)
            {
                throw new ArgumentException("Invalid arguments");
            }

            var provider = await DbContext.SecurityProviders.FindAsync(name);
            if (provider == null || !provider.Enabled)
            {
                throw new InvalidOperationException($"Provider '{name}' does not exist.");
            }

            var totalProviders = DbContext.SecurityProviders.Where(p => p.Enabled).Count();
            // Clamps the target to the range 0 to totalProviders-1.
            var destOrdianl = provider.Ordinal + offset < 0 ? 0 : (provider.Ordinal + offset >= totalProviders ? totalProviders - 1 : provider.Ordinal + offset);

            var updatedModel = new List<SecurityProviderModel>();
            if (offset < 0)
            {
                // A move up pushes the providers from the target up to just below the old position
                // down one place. For example, moving 3 by -2 gives target 1, so the providers at
                // 1 and 2 become 2 and 3.
                updatedModel = DbContext.SecurityProviders.Where(s => s.Ordinal >= destOrdianl && s.Ordinal < provider.Ordinal).ToList();
                foreach (var u in updatedModel)
                {
                    u.Ordinal++;
                }
            }
            else
            {
                updatedModel = DbContext.SecurityProviders.Where(s => s.Ordinal > provider.Ordinal && s.Ordinal <= destOrdianl).ToList();
                foreach (var u in updatedModel)
                {
                    u.Ordinal--;
                }
            }
            provider.Ordinal = destOrdianl;
            updatedModel.Add(provider);

            DbContext.SecurityProviders.UpdateRange(updatedModel);
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Appends each matching disabled provider after the enabled ones, numbering them in the
        /// order the query returns them. Names that are already enabled or unknown are ignored.
        /// </summary>
        private async Task EnableRangeAsync(IEnumerable<string> names)
        {
            if (names.IsNullOrEmpty())
            {
                return;
            }

            var upperNames = names.Where(n => !String.IsNullOrWhiteSpace(n)).Select(n => n.ToUpper());
            var needEnabled = DbContext.SecurityProviders.Where(p => upperNames.Contains(p.ProviderName.ToUpper()) && !p.Enabled);

            if (!needEnabled.Any())
            {
                return;
            }
            var totalEnabledProviders = DbContext.SecurityProviders.Where(p => p.Enabled).Count();
            foreach (var m in needEnabled)
            {
                m.Enabled = true;
                // The post-increment hands out consecutive ordinals, starting from the current
                // enabled count.
                m.Ordinal = totalEnabledProviders++;
            }
            DbContext.SecurityProviders.UpdateRange(needEnabled);
            await DbContext.SaveChangesAsync();
        }


        /// <summary>
        /// Disables the named providers and then renumbers all remaining enabled providers from 0
        /// in their current order. With null or empty names nothing is disabled, but the
        /// renumbering still runs, which closes any gaps.
        /// </summary>
        private async Task DisableRangeAsync(IEnumerable<string> names)
        {
            var upperNames = names.IsNullOrEmpty() ? Enumerable.Empty<string>() : names.Where(n => !String.IsNullOrWhiteSpace(n)).Select(n => n.ToUpper());

            var needDisabled = await DbContext.SecurityProviders.Where(p => p.Enabled && upperNames.Contains(p.ProviderName.ToUpper())).ToListAsync();
            if (needDisabled.Any())
            {
                foreach (var m in needDisabled)
                {
                    m.Enabled = false;
                    m.Ordinal = -1;
                }
            }

            // Sorting by the old ordinal before renumbering keeps the relative order. For example,
            // ordinals 0, 2 and 5 become 0, 1 and 2.
            List<SecurityProviderModel> updatedModel = await DbContext.SecurityProviders.Where(p => p.Enabled && !upperNames.Contains(p.ProviderName.ToUpper())).OrderBy(p => p.Ordinal).ToListAsync();
            if (updatedModel.Any())
            {
                var ordinal = 0;
                foreach (var u in updatedModel)
                {
                    u.Ordinal = ordinal++;
                }
            }

            var result = needDisabled.Concat(updatedModel);
            if (result.Any())
            {
                DbContext.SecurityProviders.UpdateRange(result);
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Sends the request to the private enable or disable path. Each path handles its own empty
        /// input.
        /// </summary>
        public async Task EnableRangeAsync(IEnumerable<string> names, bool enable)
        {
            if (enable)
            {
                await EnableRangeAsync(names);
            }
            else
            {
                await DisableRangeAsync(names);
            }
        }

        /// <summary>
        /// Applies an imported provider configuration: the enabled models set which providers are
        /// enabled and in what order, and the function returns the stored rows for every model name
        /// given.
        /// </summary>
        public async Task<IEnumerable<SecurityProviderModel>> ImportAsync(IEnumerable<SecurityProviderModel> models, ISecurityProviderLoadService splService)
        {
            // The enabled set is captured before LoadProvidersAsync runs, so the check below can
            // tell which providers were enabled before the import.
            var originalEnabledSPs = DbContext.SecurityProviders.Where(sp => sp.Enabled).ToList();
            await splService.LoadProvidersAsync(true);
            var existedSPs = await DbContext.SecurityProviders.ToListAsync();

            // Only providers that exist in the table after loading and are enabled in the models
            // take part. Model names are compared ignoring case.
            var importedSPs = existedSPs.Where((SecurityProviderModel sp) => models.Any(m => m.Enabled && m.ProviderName != null && m.ProviderName.ToUpper() == sp.ProviderName.ToUpper())).ToList();
            if (importedSPs.Any())
            {
                // Imported providers get ordinals 0 to k-1, following the ordinals in the models.
                // For example, models A (ordinal 1) and B (ordinal 0) give B=0 and A=1.
                var enabledModels = models.Where((SecurityProviderModel m) => m.Enabled).OrderBy((SecurityProviderModel m) => m.Ordinal);
                var ordinal = 0;
                foreach (var model in enabledModels)
                {
                    var importedModel = importedSPs.FirstOrDefault((SecurityProviderModel m) => String.Equals(m.ProviderName, model.ProviderName, StringComparison.OrdinalIgnoreCase));
                    if (importedModel != null)
                    {
                        importedModel.Enabled = true;
                        importedModel.Ordinal = ordinal++;
                        // Stored settings are replaced from the model only for providers that were
                        // not already enabled, so a provider that was already enabled keeps its
                        // settings.
                        if (!originalEnabledSPs.Any(sp => sp.ProviderName.Equals(importedModel.ProviderName, StringComparison.OrdinalIgnoreCase)))
                        {
                            importedModel.SettingsText = JsonConvert.SerializeObject(model.Settings);
                        }
                    }
                }

                var oridinalOfOriginalEnabledSPs = 0;
                // Previously enabled providers that are not in the import follow the imported ones
                // in list order. Continuing the example, an enabled C becomes 2.
                foreach (var sp in originalEnabledSPs)
                {
                    if (!importedSPs.Any(m => m.ProviderName.ToUpper() == sp.ProviderName.ToUpper()))
                    {
                        sp.Ordinal = ordinal + oridinalOfOriginalEnabledSPs++;
                    }
                }
                DbContext.SecurityProviders.UpdateRange(originalEnabledSPs.Concat(importedSPs));
                await DbContext.SaveChangesAsync();
            }

            // The table is reloaded after saving, and every provider named in the models is
            // returned, whether enabled or not.
            existedSPs = await DbContext.SecurityProviders.ToListAsync();
            return existedSPs.Where(sp => models.Any(m => m.ProviderName != null && m.ProviderName.ToUpper() == sp.ProviderName.ToUpper()));
        }
    }
}
