using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    /// <summary>
    /// API scope storage.
    /// </summary>
    public interface IApiScopeManagementService : IModelManagementService<string, ApiScopeModel, ApiScopeBizModel>
    {
    }
}
