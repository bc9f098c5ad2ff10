/*
 * Builds an IUser from a set of claims. The key comes from "userid", the display name from the
 * standard name claim matched case-insensitively, and email and roles from the "email" and "role"
 * claims. The whole claim set is kept under "Claims" in ExtendedInfo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Scheduler.Facade.User
{
    internal class ScheduleUser : IUser
    {
        private const string _nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";

        public ScheduleUser(IEnumerable<Claim> claims)
        {
            // First throws InvalidOperationException when no "userid" claim exists, so a user
            // cannot be built without one.
            Key = claims.First(c => c.Type == "userid").Value;
            // The name claim type is compared ignoring case, while the other claim types must
            // match exactly.
            FriendlyName = claims.FirstOrDefault(p =>
                string.Equals(p.Type, _nameClaimType, System.StringComparison.OrdinalIgnoreCase)
            )?.Value;
            // A missing name leaves FriendlyName null, but a missing email becomes an empty
            // string.
            Email = claims.FirstOrDefault(c => c.Type == "email")?.Value ?? "";
            // All "role" claims are collected, so duplicates are kept and a user with no roles
            // gets an empty array.
            Roles = claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray();
            ExtendedInfo = new Dictionary<string, object>()
            {
                {"Claims",claims}
            };
        }

        public string Key { get; private set; }
        public string FriendlyName { get; private set; }
        public string Email { get; private set; }
        public string[] Roles { get; private set; }
        public IReadOnlyDictionary<string, object> ExtendedInfo { get; }
    }
}
