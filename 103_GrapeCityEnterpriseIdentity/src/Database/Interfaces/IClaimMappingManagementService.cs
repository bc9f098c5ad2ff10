/*
 * Declares the claim mapping storage contract, keyed by string, with one type as both stored and
 * business model. It adds a list of available claims and lookups by name and by property name.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IClaimMappingManagementService: IModelManagementService<string,ClaimMappingModel,ClaimMappingModel>
    {
        Task<IEnumerable<string>> AvailableClaimsAsync();
        Task<ClaimMappingModel> FindByNameAsync(string name);
        Task<IEnumerable<ClaimMappingModel>> FindByPropNameAsync(string prop);
    }
}
