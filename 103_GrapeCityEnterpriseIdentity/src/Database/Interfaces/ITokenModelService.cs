/*
 * Stores and finds tokens by username, provider and tenant id. The remove methods take a
 * caller-supplied ISDbContext and, by their name, leave saving that context to the caller.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ITokenModelService
    {
        Task<Token> AddTokenAsync(string token, string username, string provider, string tenantId);
        Task RemoveTokenWithoutSaveAsync(string username, string provider, ISDbContext dbContext);
        Task RemoveTokenWithoutSaveAsync(List<(string username, string provider)> users, ISDbContext dbContext);
        Task<Token> FindTokenAsync(string username, string provider, string tenantId);
    }
}
