using IdentityModel;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace Belrovan.Portal.License
{
    /// <summary>
    /// UserInfoHelper
    /// </summary>
    public static class UserInfoHelper
    {
        /// <summary>
        /// Get all roles from user's JwtSecurityToken.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>User roles.</returns>
        public static List<string> GetAllRoles(this HttpContext httpContext)
        {
            return GetAllClaims(httpContext).Where(s => s.Type == JwtClaimTypes.Role).Select(s => s.Value).ToList();
        }

        /// <summary>
        /// Get user id of the license user.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>User id.</returns>
        public static string GetUserId(HttpContext httpContext)
        {
            return GetAllClaims(httpContext).FirstOrDefault(s => s.Type == "userid")?.Value;
        }

        /// <summary>
        /// Get user name of the license user.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>User name.</returns>
        public static string GetUserName(HttpContext httpContext)
        {
            return GetAllClaims(httpContext).FirstOrDefault(s => s.Type == JwtClaimTypes.Name)?.Value;
        }

        /// <summary>
        /// Get the license info of the license user.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>User license info.</returns>
        public static string GetLicenseInfo(HttpContext httpContext)
        {
            return GetAllClaims(httpContext).FirstOrDefault(s => s.Type == "licenseInfo")?.Value;
        }

        /// <summary>
        /// Return all license keys.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>License keys.</returns>
        public static List<string> GetAllLicenseKeys(HttpContext httpContext)
        {
            return GetAllClaims(httpContext).Where(s => s.Type == "license").Select(s => s.Value).ToList();
        }

        /// <summary>
        /// Return auth time.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>Auth time</returns>
        public static string GetAuthTime(HttpContext httpContext)
        {
            return GetAllClaims(httpContext).FirstOrDefault(s => s.Type == "auth_time")?.Value;
        }

        private static IEnumerable<System.Security.Claims.Claim> GetAllClaims(HttpContext httpContext)
        {
            var bearerRequestHeaders = httpContext.Request.Headers.FirstOrDefault(h => h.Key == "Authorization");
            if (bearerRequestHeaders.Value.Any())
            {
                var bearerToken = bearerRequestHeaders.Value.First().Replace("Bearer ", "");
                var handler = new JwtSecurityTokenHandler();
                var jsonToken = handler.ReadToken(bearerToken) as JwtSecurityToken;
                return jsonToken.Claims;
            }
            else
            {
                return httpContext.User.Claims;
            }
        }
    }
}
