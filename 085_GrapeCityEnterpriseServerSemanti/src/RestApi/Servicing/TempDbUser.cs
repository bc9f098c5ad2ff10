/*
 * A plain IUser built from the given values, which the autosave timer uses to open a storage
 * session for a draft's owner.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    class TempDbUser : IUser
    {
        internal TempDbUser(string key, string friendlyName, string email, string[] roles)
        {
            Key = key;
            FriendlyName = friendlyName;
            Email = email;
            Roles = roles;
        }

        public string Key { get; private set; }

        public string FriendlyName { get; private set; }

        public string Email { get; private set; }

        public string[] Roles { get; private set; }

        /// <summary>
        /// Has no setter and is not set in the constructor, so it always stays null.
        /// </summary>
        public IReadOnlyDictionary<string, object> ExtendedInfo { get; }
    }
}
