using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.Helpers
{
    /// <summary>
    /// The signed-in user's id and roles as the identity service's token carries them ("sub" and
    /// "role" claims).
    /// </summary>
    public static class UserInfoHelper
    {
        public static IEnumerable<string> GetAllRoles(HttpContext httpContext)
        {
            return httpContext?.User?.Claims
                .Where(c => c.Type == "role" || c.Type == ClaimTypes.Role)
                .Select(c => c.Value)
                .Distinct()
                .ToList() ?? new List<string>();
        }

        public static string GetUserId(HttpContext httpContext)
        {
            var user = httpContext?.User;
            return user?.FindFirst("sub")?.Value ?? user?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
    }
}
