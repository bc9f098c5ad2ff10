/*
 * Reads the tenant id from a user's claims.
 */
using System.Security.Claims;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Core.Utils
{
    public static class ClaimsHelper
    {
        public static string GetTenantId(this ClaimsPrincipal user) {
            if(user == null) { return null; }
            // Takes the first claim of type "tenant$id", and gives null when there is no such
            // claim.
            return user.Claims.FirstOrDefault((Claim c) => c.Type == "tenant$id")?.Value;
        }
    }
}
