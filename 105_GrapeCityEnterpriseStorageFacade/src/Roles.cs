/*
 * Defines the built-in role names and encodes a user as a personal role by prefixing the user key,
 * with helpers to test and reverse that encoding.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public static class Roles
    {
        /// <summary>
        /// 默认的所有者角色
        /// </summary>
        public const string Administrator = "Administrator";

        /// <summary>
        /// 默认的所有用户角色
        /// </summary>
        public const string Everyone = "Everyone";

        /// <summary>
        /// 代表匿名用户内置角色
        /// </summary>
        public const string Anonymous = "Anonymous";

        /// <summary>
        /// The prefix marks personal roles: for key u42, MakeUserRole gives "$userrole$u42", and
        /// GetUserId strips the ten prefix characters to get back "u42".
        /// </summary>
        private const string _userRolePrefix = "$userrole$";

        /// <summary>
        /// 当前用户的角色
        /// </summary>
        public static string MakeUserRole(IUser user)
        {
            return _userRolePrefix + user.Key;
        }

        /// <summary>
        /// 检测角色是否是当前用户的角色
        /// </summary>
        public static bool IsUserRole(string role)
        {
            // Null or empty strings are never personal roles; only the start of the string is
            // matched.
            return !String.IsNullOrEmpty(role) && role.StartsWith(_userRolePrefix);
        }

        /// <summary>
        /// 获取用户角色对应的用户Id
        /// </summary>
        public static string GetUserId(string userRole)
        {
            if (!IsUserRole(userRole))
            {
                // A role without the prefix, such as Everyone, gives an empty string, not null.
                return string.Empty;
            }
            return userRole.Substring(_userRolePrefix.Length);
        }
    }
}
