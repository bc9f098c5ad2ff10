/*
 * Supplies a built-in local administrator as a static IUser backed by a private implementation.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// 内置用户
    /// </summary>
    public static class Users
    {
        private class UserImpl : IUser
        {
            /// <summary>
            /// Roles stores the params array as passed; the local admin's single role equals
            /// Roles.Administrator, so IsSuperUser returns true for it.
            /// </summary>
            public UserImpl(string key, params string[] roles)
            {
                Key = key;
                Roles = roles;
            }

            public string Key { get; }

            public string[] Roles { get; }

            public IReadOnlyDictionary<string, object> ExtendedInfo { get; }

            /// <summary>
            /// FriendlyName repeats Key, and Email appends a fixed domain suffix to Key.
            /// </summary>
            public string FriendlyName => Key;

            public string Email => Key + "@users.example";
        }


        /// <summary>
        /// 本地管理员用户
        /// </summary>
        public static readonly IUser LocalAdmin = new UserImpl(
            "$local_admin",
            "Administrator");
    }
}
