/*
 * Manages role membership, role permissions and per-tenant plugin settings through the service's
 * DbContext. Role operations first ask HasTenantRoleAsync whether the role belongs to the tenant,
 * and return quietly or return an empty result when it does not. Setting operations map the global
 * tenant to a null TenantId before querying, so global settings are rows whose TenantId is null.
 * Plugin and group keys are matched case-insensitively by upper-casing both sides. Each write
 * finishes with a single SaveChangesAsync call.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        public async Task DeleteTenantRoleUserAsync(string tenantId, string roleId, string userId)
        {
            // The filter below has no tenant condition, so this role check is the only thing tying
            // the removal to tenantId.
            var hasTenant = await HasTenantRoleAsync(tenantId, roleId);
            if (!hasTenant)
            {
                return;
            }
            // Only the first matching row is removed, and nothing is saved when the user is not in
            // the role.
            var userRole = DbContext.UserRoles
                .FirstOrDefault(ur => ur.RoleId == roleId && ur.UserId == userId);
            if (userRole != null)
            {
                DbContext.UserRoles.Remove(userRole);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task DeleteTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds)
        {
            var hasTenant = await HasTenantRoleAsync(tenantId, roleId);
            if (!hasTenant)
            {
                return;
            }
            // userIds.Contains becomes an IN filter in the query, and the query runs lazily. Any
            // runs it once and RemoveRange runs it again. An empty userIds matches no rows, so
            // nothing is saved.
            var userRoles = DbContext.UserRoles
                .Where(ur => ur.RoleId == roleId && userIds.Contains(ur.UserId));
            if (userRoles.Any())
            {
                DbContext.UserRoles.RemoveRange(userRoles);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task<IEnumerable<PermissionModel>> GetTenantRolePermissionsAsync(string tenantId, string roleId)
        {
            var hasTenant = await HasTenantRoleAsync(tenantId, roleId);
            if (!hasTenant)
            {
                return Enumerable.Empty<PermissionModel>();
            }
            // Names are joined upper-cased, so a stored role permission "abc" matches a permission
            // named "ABC". The query is returned unexecuted and runs only when the caller
            // enumerates it, so the DbContext must still be alive at that point.
            return DbContext.RolePermissions
                .AsNoTracking()
                .Where(rp => rp.RoleId == roleId)
                .Join(DbContext.Permissions, rp => rp.PermissionName.ToUpper(), p => p.Name.ToUpper(), (rp, p) => p);
        }

        public async Task UpdateTenantRolePermissionsAsync(string tenantId, string roleId, IEnumerable<string> permissions)
        {
            var hasTenant = await HasTenantRoleAsync(tenantId, roleId);
            if (!hasTenant)
            {
                return;
            }
            // Every permission is loaded into memory so the match below can use OrdinalIgnoreCase,
            // which the database query could not apply.
            var allPermNames = DbContext.Permissions
                .AsNoTracking()
                .ToList();
            // Names the database does not know are dropped, and the stored casing is kept. For
            // example, input "ABC" with stored "abc" saves "abc". Each stored permission is added
            // at most once, even if the input repeats a name.
            var validPermNames = allPermNames
                .Where(p => permissions.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                .Select(p => p.Name);
            // Replaces the whole set: the existing rows are removed, the valid ones are added, and
            // both changes go out in one save. An empty permissions list leaves the role with no
            // permissions.
            DbContext.RolePermissions.RemoveRange(DbContext.RolePermissions
                .Where(rp => rp.RoleId == roleId)
                );
            DbContext.RolePermissions.AddRange(validPermNames
                .Select(p => new RolePermissionModel(roleId, p)));
            await DbContext.SaveChangesAsync();
        }

        public async Task<IEnumerable<TenantSettingBizModel>> GetTenantSettingsAsync(
            string tenantId)
        {
            // A global tenant id is turned into null, so global settings are stored and found
            // under a null TenantId.
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            var models = await DbContext.TenantSettings.AsNoTracking()
                .Where(ts => ts.TenantId == actualTenantId)
                .Select(ts => ts.ToBizModel())
                .ToListAsync();
            return models;
        }

        public async Task<IDictionary<string, string>> GetTenantPluginSettingsAsync(
            string tenantId, string pluginKey)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            var models = DbContext.TenantSettings.AsNoTracking()
                .Where(ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                             ts.PluginKey.ToUpper() == pluginKey.ToUpper())
                .Select(ts => ts.ToBizModel());

            // The dictionary keys use exact, case-sensitive comparison. Two rows with the same
            // group key make ToDictionaryAsync throw.
            var dict = await models.ToDictionaryAsync(m => m.SettingsGroupKey, m => m.SettingsText);
            return dict;
        }

        public async Task<TenantSettingBizModel> GetTenantSettingAsync(
            string tenantId, string pluginKey, string groupKey)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            // The entity is fetched tracked, and null is returned when no row matches the tenant,
            // plugin and group.
            var model = await DbContext.TenantSettings
                .FirstOrDefaultAsync(ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                    ts.PluginKey.ToUpper() == pluginKey.ToUpper() && ts.SettingsGroupKey != null &&
                    ts.SettingsGroupKey.ToUpper() == groupKey.ToUpper());
            return model?.ToBizModel();
        }

        public async Task<IEnumerable<TenantSettingBizModel>> UpdateTenantPluginSettingsAsync(
            string tenantId, string pluginKey, IDictionary<string, string> settings)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            // This is a full replacement. All of the plugin's rows, whatever their key casing, are
            // deleted, then one row per dictionary entry is inserted. New rows keep the caller's
            // casing of pluginKey.
            var settingsToRemove = DbContext.TenantSettings
                .Where(ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                             ts.PluginKey.ToUpper() == pluginKey.ToUpper());
            DbContext.TenantSettings.RemoveRange(settingsToRemove);
            var newSettings = settings
                .Select(s => new TenantSettingModel(
                    actualTenantId, pluginKey, s.Key, s.Value));
            // Removal and insertion are saved together by the one SaveChangesAsync call.
            await DbContext.TenantSettings.AddRangeAsync(newSettings);
            await DbContext.SaveChangesAsync();
            return newSettings.Select(s => s.ToBizModel());
        }

        public async Task<TenantSettingBizModel> AddOrUpdateTenantSettingAsync(
            string tenantId, string pluginKey, string groupKey, string text)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            var setting = await DbContext.TenantSettings
                .FirstOrDefaultAsync(ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                    ts.PluginKey.ToUpper() == pluginKey.ToUpper() && ts.SettingsGroupKey != null &&
                    ts.SettingsGroupKey.ToUpper() == groupKey.ToUpper());
            // Inserts when no case-insensitive match exists. Otherwise it overwrites only the
            // text, and the existing key casing is kept.
            if (setting == null)
            {
                setting = new TenantSettingModel(
                    actualTenantId, pluginKey, groupKey, text);
                await DbContext.TenantSettings.AddAsync(setting);
            }
            else
            {
                setting.SettingsText = text;
                DbContext.TenantSettings.Update(setting);
            }
            await DbContext.SaveChangesAsync();
            return setting.ToBizModel();
        }

        public async Task<IEnumerable<TenantSettingBizModel>> DeleteTenantPluginSettingsAsync(
            string tenantId, string pluginKey)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            // ToList loads the rows before deletion, so the models returned describe what was
            // removed. The result is empty when nothing matched.
            var settings = DbContext.TenantSettings
                .Where(ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                             ts.PluginKey.ToUpper() == pluginKey.ToUpper())
                .ToList();
            if (settings.Any())
            {
                DbContext.TenantSettings.RemoveRange(settings);
                await DbContext.SaveChangesAsync();
            }
            return settings.Select(s => s.ToBizModel());
        }

        public async Task<TenantSettingBizModel> DeleteTenantSettingAsync(
            string tenantId, string pluginKey, string groupKey)
        {
            string actualTenantId = Util.IsGlobalTenant(tenantId) ? null : tenantId;
            var setting = await DbContext.TenantSettings
                .FirstOrDefaultAsync(
                    ts => ts.TenantId == actualTenantId && ts.PluginKey != null &&
                          ts.PluginKey.ToUpper() == pluginKey.ToUpper() &&
                          ts.SettingsGroupKey != null &&
                          ts.SettingsGroupKey.ToUpper() == groupKey.ToUpper());
            // Returns the removed setting, or null when nothing matched and no save was made.
            if (setting != null)
            {
                DbContext.TenantSettings.Remove(setting);
                await DbContext.SaveChangesAsync();
                return setting.ToBizModel();
            }

            return null;
        }
    }
}
