/*
 * Flags enum, so members combine with bitwise OR and None is zero. The members at 0x0001 to 0x0008
 * and at 0x0400 each take a separate bit.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Models
{
    [Flags]
    public enum CustomRoleActions
    {
        None = 0x0000,
        /// <summary>
        /// 当指定身份植入内置角色"系统管理员"时，用户自动成为系统管理员
        /// </summary>
        AssignToSysAdmins = 0x0001,
        /// <summary>
        /// 当指定身份植入内置角色"租户管理员"时，用户自动成为相应租户相应子树的租户管理员
        /// </summary>
        AssignToOrgAdmins = 0x0002,
        /// <summary>
        /// The Any and All variants are separate bits, and nothing in this type prevents both from
        /// being set together.
        /// </summary>
        AssignToUsersWithAnyOfTheSpecifiedRoles = 0x0004,
        AssignToUsersWithAllOfTheSpecifiedRoles = 0x0008,
        AssignToAllUsers = 0x0400
    }
}
