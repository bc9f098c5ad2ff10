/*
 * Assembles an IUser through chained setters that each store one value and return the same
 * builder, after which Build copies the collected fields into a private implementation. Build can
 * be called any number of times; each call makes a new object but hands it the same roles array
 * and dictionary references.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public sealed class UserBuilder
    {
        private class UserImpl : IUser
        {
            public string Key { get; internal set; }
            public string FriendlyName { get; internal set; }
            public string Email { get; internal set; }
            public string[] Roles { get; internal set; }
            public IReadOnlyDictionary<string, object> ExtendedInfo { get; internal set; }
        }

        private string _key;
        private string _email;
        private string _friendlyName;
        private string[] _roles;
        /// <summary>
        /// Stays null until the first AddExtendedInfo call, so a built user may expose null
        /// ExtendedInfo.
        /// </summary>
        private Dictionary<string, object> _extendedInfo;

        public UserBuilder SetKey(string key)
        {
            this._key = key;
            return this;
        }

        public UserBuilder SetFriendlyName(string friendlyName)
        {
            this._friendlyName = friendlyName;
            return this;
        }

        public UserBuilder SetEmail(string email)
        {
            this._email = email;
            return this;
        }

        public UserBuilder SetRoles(string[] roles)
        {
            this._roles = roles;
            return this;
        }

        public UserBuilder AddExtendedInfo(string key, object value)
        {
            if (this._extendedInfo == null)
            {
                this._extendedInfo = new Dictionary<string, object>();
            }
            // Indexer assignment lets a repeated key replace the earlier value, while a null key
            // throws ArgumentNullException.
            this._extendedInfo[key] = value;
            return this;
        }

        public IUser Build()
        {
            // Unset fields come through as null, and a later AddExtendedInfo call also changes
            // users already built.
            return new UserImpl
            {
                Key = this._key,
                Email = this._email,
                FriendlyName = this._friendlyName,
                Roles = this._roles,
                ExtendedInfo = this._extendedInfo
            };
        }
    }
}
