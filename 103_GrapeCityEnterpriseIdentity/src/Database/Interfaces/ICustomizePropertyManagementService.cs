/*
 * Declares the custom property storage contract, keyed by string, mapping CustomizePropertyModel
 * rows to CustomizePropertyBizModel. It adds single and batch lookups by name and two update paths
 * that both take the business model.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ICustomizePropertyManagementService:IModelManagementService<string, CustomizePropertyModel, CustomizePropertyBizModel>
    {
        Task<CustomizePropertyBizModel> FindByNameAsync(string name);
        Task<IEnumerable<CustomizePropertyModel>> FindByNamesAsync(IEnumerable<string> names);

        Task UpdateAsync(CustomizePropertyBizModel model);

        Task PatchUpdateAsync(CustomizePropertyBizModel model);
    }
}
