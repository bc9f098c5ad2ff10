/*
 * Declares the security provider storage contract, keyed by string. It adds lookups by names,
 * enabled filters, single and batch enable toggles, and moving a provider by an int offset. It
 * also has an import that takes an ISecurityProviderLoadService.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ISecurityProviderManagementService:IModelManagementService<string,SecurityProviderModel,SecurityProviderModel>
    {
        Task<IEnumerable<SecurityProviderModel>> FindAsync(IEnumerable<string> names);

        Task<IEnumerable<SecurityProviderModel>> FindEnabledAsync();

        Task<IEnumerable<SecurityProviderModel>> FindEnabledAsync(IEnumerable<string> names);

        Task EnableAsync(string name, bool enable);

        Task EnableRangeAsync(IEnumerable<string> names, bool enable);

        Task MoveAsync(string name, int offset);

        /// <summary>
        /// Import receives the load service as an argument instead of holding it itself.
        /// </summary>
        Task<IEnumerable<SecurityProviderModel>> ImportAsync(IEnumerable<SecurityProviderModel> models, ISecurityProviderLoadService splService);
    }
}
