/*
 * Derives org admin role names from the tenant id path claim of a user.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Linq;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Utils
{
    public static class UserExtensions
    {
        public static List<string> GetOrgAdminRolesInTheOrgPath(this IUser user)
        {
            var claims = user.ExtendedInfo?["Claims"] as IEnumerable<Claim>;
            Claim tenantIdPathClaim = claims?.FirstOrDefault(c => c.Type == "tenant$idpath");
            if (tenantIdPathClaim == null)
                return new List<string>();
            // Each non-empty path segment becomes one role: "/t1/t2" gives "t1$orgadmin" and
            // "t2$orgadmin", and a user without the claim gets an empty list.
            return tenantIdPathClaim.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(id => $"{id}$orgadmin").ToList();
        }
    }
}
