/*
 * Declares the login log storage contract, keyed by string, with LoginLogModel as both stored and
 * business model. It records failed and successful logins and tells whether an account is locked.
 * It also lists locked users and unlocks them by id, by name, or by name and provider.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ILoginLogManagementService: IModelManagementService<string, LoginLogModel, LoginLogModel>
    {
        /// <summary>
        /// TimeLimit and ErrorCountLimit are read-only here, and each login call has one overload
        /// with a provider id and one without.
        /// </summary>
        int TimeLimit { get; }
        int ErrorCountLimit { get; }

        Task<bool> IsAccountLockedAsync(string username, string providerId);
        Task<bool> IsAccountLockedAsync(string username);

        Task<bool> LogFailAsync(string username, string providerId);
        Task<bool> LogFailAsync(string username);

        Task<bool> LogSuccessAsync(string username, string providerId);
        Task<bool> LogSuccessAsync(string username);

        Task<IEnumerable<LockedUserModel>> GetLockedUsersAsync();

        Task UnlockUserByIdAsync(string id);
        Task UnlockUserByNameAsync(string username);
        Task UnlockUserAsync(string username, string providerId);
        Task UnlockUsersByIdAsync(IEnumerable<string> ids);
        Task UnlockUsersByNameAsync(IEnumerable<string> usernames);
    }
}
