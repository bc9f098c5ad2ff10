/*
 * Reads organization data from the "Claims" entry of an IUser's ExtendedInfo, and checks a
 * ClaimsPrincipal for the admin role. A null ExtendedInfo, or a Claims value that is not an
 * IEnumerable<Claim>, is treated as having no claims.
 */
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server
{
    public static class UserExtensions
    {
        public static List<string> GetOrgAdminRolesInTheOrgPath(this IUser user)
        {
            var claims = user.ExtendedInfo?["Claims"] as IEnumerable<Claim>;
            var claim = claims?.FirstOrDefault(c => c.Type == "tenant$idpath");
            if (claim == null)
            {
                return new List<string>();
            }
            else
            {
                // Each non-empty path segment becomes an org-admin role name. For example, a claim
                // value of "/a/b/" yields "a$orgadmin" and "b$orgadmin".
                return claim.Value.Split('/', System.StringSplitOptions.RemoveEmptyEntries).Select(id => $"{id}$orgadmin").ToList();
            }
        }

        public static string GetOrganizationIdPath(this IUser user)
        {
            var claims = user.ExtendedInfo?["Claims"] as IEnumerable<Claim>;
            var claim = claims?.FirstOrDefault(c => c.Type == "tenant$idpath");
            if (claim == null)
            {
                return string.Empty;
            }
            else
            {
                // Splitting and rejoining drops leading, trailing and doubled slashes, so "/a//b/"
                // becomes "a/b".
                return string.Join("/", claim.Value.Split('/', System.StringSplitOptions.RemoveEmptyEntries).ToList());
            }
        }

        public static string GetOrganizationId(this IUser user)
        {
            var claims = user.ExtendedInfo?["Claims"] as IEnumerable<Claim>;
            var claim = claims?.FirstOrDefault(c => c.Type == "tenant$id");
            // Unlike the two path methods, a missing claim gives null rather than an empty value.
            return claim?.Value;
        }

        internal static bool IsSystemAdmin(this ClaimsPrincipal user)
        {
            if (user != null &&
                user.Identity.IsAuthenticated &&
                user.Claims != null)
            {
                // Both the claim type and the role name are compared with IgnoreCaseEquals. Null
                // or unauthenticated principals are never treated as admins.
                return user.Claims.Any(c => c.Type.IgnoreCaseEquals("role") && c.Value.IgnoreCaseEquals(RoleStorageConsts.RoleAdmin.Name));
            }
            return false;
        }
    }
}
