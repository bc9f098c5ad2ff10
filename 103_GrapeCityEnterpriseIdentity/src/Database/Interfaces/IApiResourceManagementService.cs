using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    /// <summary>
    /// Adds enabling and disabling to the model management service, which uses the api resource
    /// name as its string key.
    /// </summary>
    public interface IApiResourceManagementService : IModelManagementService<string, ApiResourceModel, ApiResourceBizModel>
    {
        /// <summary>
        /// Enable or disable an api resource.
        /// </summary>
        Task Enable(string name, bool enable);
    }
}
