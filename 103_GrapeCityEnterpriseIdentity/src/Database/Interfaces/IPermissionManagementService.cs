/*
 * Declares the permission storage contract, keyed by string. It adds lookup by name, a list of
 * enabled permissions, a filter that returns the invalid names among those given, and loading of
 * CustomRole values.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IPermissionManagementService:IModelManagementService<string, PermissionModel, PermissionModel>
    {
        Task<PermissionModel> FindByNameAsync(string name);

        Task<IEnumerable<PermissionModel>> FindEnabledPermissionsAsync();

        Task<IEnumerable<string>> GetInvalidPermissionsAsync(IEnumerable<string> permissions);

        Task LoadCustomRolesAsync(IEnumerable<CustomRole> customRoles);
    }
}
