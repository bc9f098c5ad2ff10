/*
 * Declares the identity resource storage contract, keyed by string, adding a call that enables or
 * disables a resource by name.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IIdentityResourceManagementService : IModelManagementService<string, IdentityResourceModel, IdentityResourceBizModel>
    {
        Task EnableAsync(string name, bool enable);
    }
 }
