/*
 * Declares the role mapping storage contract, keyed by string, linking internal roles to external
 * role names. It has lookups in both directions and by the pair of inner role id and external
 * name.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IRoleMappingManagementService:IModelManagementService<string,RoleMappingModel, RoleMappingModel>
    {
        Task<IEnumerable<RoleModel>> GetMappedInnerRolesAsync(string externalRole);

        Task<IEnumerable<string>> GetMappedExternalRolesAsync(string innerRoleName);

        Task<RoleMappingModel> FindAsync(string innerRoleId, string externalRoleName);
    }
}
