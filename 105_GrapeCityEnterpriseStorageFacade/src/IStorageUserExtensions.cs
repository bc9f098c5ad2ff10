/*
 * Helpers over IUser for checking the administrator role and for building the user's own personal
 * role string through Roles.
 */
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public static class IStorageUserExtensions
    {
        /// <summary>
        /// 是否是管理员
        /// </summary>
        public static bool IsSuperUser(this IUser user)
        {
            // Compares each role to Roles.Administrator ignoring case, so "administrator" counts;
            // an empty Roles array gives false.
            return user.Roles
                .Any(r => r.Equals(Roles.Administrator, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// 获取用户自身的角色
        /// </summary>
        public static string GetUserRole(this IUser user)
        {
            return Roles.MakeUserRole(user);
        }
    }
}
