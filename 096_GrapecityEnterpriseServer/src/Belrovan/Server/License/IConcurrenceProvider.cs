/*
 * Contract for tracking concurrent user sessions by identity and browser. Validation yields Valid,
 * Expired or Banned, current sessions can be listed or banned, and access times can be updated.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.License
{
    public interface IConcurrenceProvider
    {
        UserIdentityValidateResult ValidateUserIdentity(UserIdentity userIdentity, string browserIdentity);

        UserIdentityValidateResult UpdateUserIdentityWhenValid(UserIdentity userIdentity, string browserIdentity,
            IEnumerable<string> claimRoles);

        /// <summary>
        /// Follows the Try pattern, so a bool result reports whether the new login was accepted.
        /// </summary>
        bool TryForNewLoggingIn(UserIdentity userIdentity, string userName, IEnumerable<string> claimRoles,
            string userAgent, string browserIdentity);

        ConcurrenceModel[] GetConcurrenceModel();

        bool BanUserIdentity(UserIdentity userIdentity);

        bool IsValidWorkerToken(HttpContext httpContext, string workerToken);

        void UpdateUserAccessTime(UserIdentity userIdentity, string browserIdentity);
    }
}
