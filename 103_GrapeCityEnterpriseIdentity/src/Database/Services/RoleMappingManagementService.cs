/*
 * Looks up mappings between internal roles and external role names, comparing names
 * case-insensitively by upper-casing both sides. Each method wraps a synchronous query on the
 * shared database context in Task.Run. A null or empty argument gives null from FindAsync and an
 * empty sequence from the other methods. Lookup by inner role name first resolves the role in
 * Roles, then reads its mappings.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class RoleMappingManagementService : ModelManagementServiceBase<string, RoleMappingModel, RoleMappingModel>,
        IRoleMappingManagementService
    {
        public RoleMappingManagementService(ISDbContext dbContext) : base(dbContext) { }

        public Task<RoleMappingModel> FindAsync(string innerRoleId, string externalRoleName)
        {
            return Task.Run(() => {
                if (!string.IsNullOrEmpty(innerRoleId) && !string.IsNullOrEmpty(externalRoleName))
                {
                    // Returns the first match or null. For example, "admin" matches a stored
                    // "Admin" because both become "ADMIN".
                    return
                        DbContext.RoleMappings.
                        FirstOrDefault(rm => rm.InnerRoleId == innerRoleId && rm.ExternalRole != null && rm.ExternalRole.ToUpper() == externalRoleName.ToUpper());
                }

                return null;
            });
        }

        public Task<IEnumerable<string>> GetMappedExternalRolesAsync(string innerRoleName)
        {
            return Task.Run(() => {
                if (string.IsNullOrEmpty(innerRoleName))
                {
                    return Enumerable.Empty<string>();
                }

                // Mappings reference roles by id, so the name must first resolve to a role.
                var role =
                    DbContext.Roles.
                    FirstOrDefault(r => r.Name != null && r.Name.ToUpper() == innerRoleName.ToUpper());

                if (role == null)
                {
                    return Enumerable.Empty<string>();
                }

                // The query is deferred, so it runs when the caller enumerates the result.
                // Mappings with a null ExternalRole are not filtered out here.
                return
                    DbContext.RoleMappings.
                    Where(rm => rm.InnerRoleId == role.Id).
                    Select(rm => rm.ExternalRole);
            });
        }
        public Task<IEnumerable<RoleModel>> GetMappedInnerRolesAsync(string externalRole)
        {
            return Task.Run(() => {
                if (!string.IsNullOrEmpty(externalRole))
                {
                    // The join drops mappings whose InnerRoleId has no role. A role mapped more
                    // than once under the same external name appears once per mapping.
                    return
                        DbContext.RoleMappings.
                        Where(rm => rm.ExternalRole != null && rm.ExternalRole.ToUpper() == externalRole.ToUpper()).
                        Join(DbContext.Roles, rm => rm.InnerRoleId, r => r.Id, (rm, r) => r).AsEnumerable();
                }

                return Enumerable.Empty<RoleModel>();
            });
        }
        public Task<IEnumerable<RoleModel>> GetMappedRolesAsync(string role)
        {
            return Task.Run(() => {
                if (!string.IsNullOrEmpty(role))
                {
                    // Reads the InnerRole navigation property of each mapping instead of joining
                    // Roles.
                    return
                        DbContext.RoleMappings.
                        Where(m => m.ExternalRole != null && m.ExternalRole.ToUpper() == role.ToUpper()).
                        Select(m => m.InnerRole).AsEnumerable();
                }

                return Enumerable.Empty<RoleModel>();
            });
        }
    }
}
