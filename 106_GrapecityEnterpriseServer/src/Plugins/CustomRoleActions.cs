/*
 * Flags that choose which users a custom role is shown for; each value is its own bit.
 */
using System;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Flags lets values combine, so 1 | 2 prints as "AssignToSysAdmins, AssignToOrgAdmins".
    /// </summary>
    [Flags]
    public enum CustomRoleActions
    {
        None = 0,
        AssignToSysAdmins = 1, //所有系统管理员均显示此角色
        AssignToOrgAdmins = 2, //所有室组管理员均显示此角色
        AssignToUsersWithAnyOfTheSpecifiedRoles = 4, //具有指定角色中任一角色的用户会以此角色显示
        AssignToUsersWithAllOfTheSpecifiedRoles = 8, //具有指定角色中所有角色的用户会以此角色显示
        AssignToAllUsers = 1024 //所有用户均显示此角色
    };
}
