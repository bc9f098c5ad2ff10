/*
 * Represents a storage user, built either from explicit values or from a ClaimsPrincipal's userid,
 * email and role claims.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class DbUser : IUser
    {
        public string Key { get; }
        public string FriendlyName { get; }
        public string Email { get; }
        public string[] Roles { get; }
        public IReadOnlyDictionary<string, object> ExtendedInfo { get; }

        /// <summary>
        /// This constructor leaves ExtendedInfo null. Only the claims constructor fills it in.
        /// </summary>
        public DbUser(string key, string friendlyName, string email, string[] roles)
        {
            Key = key;
            FriendlyName = friendlyName;
            Email = email;
            Roles = roles;
        }

        public DbUser(ClaimsPrincipal principalUser)
        {
            // First throws InvalidOperationException when there is no userid claim.
            Key = principalUser.Claims.First(c => c.Type == "userid").Value;
            FriendlyName = principalUser.Identity.Name;
            // A missing email claim gives an empty string, and having no role claims gives an
            // empty array.
            Email = principalUser.Claims.FirstOrDefault(c => c.Type == "email")?.Value ?? "";
            Roles = principalUser.Claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray();
            ExtendedInfo = new Dictionary<string, object>
            {
                { "Claims", principalUser.Claims }
            };
        }

        public string[] GetLegacyPersonalRoles()
        {
            // Returns the same array instance as Roles.
            return Roles;
        }
    }
}
