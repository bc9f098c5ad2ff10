/*
 * Implements IUser from one of three sources: the claims of a ClaimsPrincipal, another IUser plus
 * an Envelope<UserInfo>, or plain values. Claims are carried in ExtendedInfo under "Claims", where
 * UserExtensions reads them to find organization data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;


namespace Grapecity.Enterprise.Server
{
    public class DbUser : IUser
    {
        internal DbUser(string key, string friendlyName, string email, string[] roles)
        {
            Key = key;
            FriendlyName = friendlyName;
            Email = email;
            Roles = roles;
        }

        public DbUser(ClaimsPrincipal principalUser)
        {
            // A missing userid or email claim gives an empty string, not null. Every role claim
            // becomes one entry, so Roles is an empty array when there are none.
            Key = principalUser.Claims.FirstOrDefault(c => c.Type == "userid")?.Value ?? "";
            FriendlyName = principalUser.Identity.Name;
            Email = principalUser.Claims.FirstOrDefault(c => c.Type == "email")?.Value ?? "";
            Roles = principalUser.Claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray();
            ExtendedInfo = new Dictionary<string, object>() { { "Claims", principalUser.Claims } };
        }

        public DbUser(IUser user, Envelope<UserInfo> userInfo)
        {
            Key = user.Key;
            FriendlyName = user.FriendlyName;
            Email = user.Email;
            Roles = user.Roles;
            // When the source user has no Claims entry, an empty Claim array is stored, so readers
            // still find an enumerable under that key.
            user.ExtendedInfo.TryGetValue("Claims", out var claims);
            ExtendedInfo = new Dictionary<string, object>()
            {
                {"Claims", claims ?? new Claim[0]},
                {"UserInfo", userInfo}
            };
        }

        private DbUser() { }

        /// <summary>
        /// Only Key and FriendlyName are set here; Email, Roles and ExtendedInfo stay null.
        /// ExtendedInfo also stays null with the internal constructor.
        /// </summary>
        internal static IUser MakeFakeUser(string userId, string name) => new DbUser
        {
            FriendlyName = name,
            Key = userId,
        };

        public string Key { get; private set; }

        public string FriendlyName { get; private set; }

        public string Email { get; private set; }

        public string[] Roles { get; private set; }

        public IReadOnlyDictionary<string, object> ExtendedInfo { get; }

        public string[] GetLegacyPersonalRoles()
        {
            return Roles;
        }
    }
}
