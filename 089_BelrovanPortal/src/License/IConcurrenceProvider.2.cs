/*
 * Declares the operations for tracking signed-in user identities per browser identity and for
 * rating them Valid, Expired or Banned. It also covers banning identities, adjusting license
 * counts, admitting new logins and checking worker tokens for an HTTP request.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belrovan.Portal.License
{
    public interface IConcurrenceProvider
    {
        UserIdentityValidateResult ValidateUserIdentity(UserIdentity userIdentity, string browserIdentity);

        UserIdentityValidateResult UpdateUserIdentityWhenValid(UserIdentity userIdentity, string browserIdentity);

        void UpdateLicenseCountIfNecessary(Dictionary<string, int> input, string auth_time);

        bool TryForNewLoggingIn(UserIdentity userIdentity, string userName, IEnumerable<string> claimRoles, string userAgent, string browserIdentity);

        ConcurrenceModel[] GetConcurrenceModel();

        bool BanUserIdentity(UserIdentity userIdentity);

        Task<bool> IsValidWorkerToken(HttpContext httpContext, string workerToken);

    }

    public enum UserIdentityValidateResult
    {
        Valid,
        Expired,
        Banned,
    }
}
