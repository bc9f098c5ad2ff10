using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// A user known only by id and name, as the envelope and the entity's stored names give it.
    /// </summary>
    internal class DbUser : IUser
    {
        private DbUser() { }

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
