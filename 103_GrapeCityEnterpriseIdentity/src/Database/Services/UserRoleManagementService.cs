using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// Which users hold which roles. Global roles are the roles of no tenant.
    /// </summary>
    public class UserRoleManagementService : ModelManagementServiceForDoubleKeysBase<string, string, UserRoleModel, UserRoleModel>, IUserRoleManagementService
    {
        public UserRoleManagementService(ISDbContext dbContext)
            : base(dbContext) { }

        public async Task<IEnumerable<RoleBizModel>> GetRolesByUserIdAsync(string userId, bool includePermissions = true)
        {
            var roleIds = DbContext.UserRoles.Where(ur => ur.UserId == userId).Select(ur => ur.RoleId);
            IQueryable<RoleModel> roles = DbContext.Roles.AsNoTracking().Where(r => roleIds.Contains(r.Id));
            if (includePermissions)
            {
                roles = roles.Include(r => r.Permissions);
            }

            return (await roles.ToListAsync()).Select(r => r.ToBizModel()).ToList();
        }

        public async Task<IEnumerable<string>> GetRoleNamesByUserIdAsync(string userId)
        {
            return await DbContext.UserRoles.Where(ur => ur.UserId == userId)
                .Join(DbContext.Roles, ur => ur.RoleId, r => r.Id, (ur, r) => r.Name)
                .ToListAsync();
        }

        public async Task<IEnumerable<string>> GetGlobalRoleNamesByUserIdAsync(string userId)
        {
            return await DbContext.UserRoles.Where(ur => ur.UserId == userId)
                .Join(DbContext.Roles.Where(r => r.TenantId == null), ur => ur.RoleId, r => r.Id, (ur, r) => r.Name)
                .ToListAsync();
        }

        public async Task<IEnumerable<UserModel>> GetUsersByRoleIdAsync(string roleId)
        {
            var userIds = DbContext.UserRoles.Where(ur => ur.RoleId == roleId).Select(ur => ur.UserId);
            return await DbContext.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToListAsync();
        }

        public async Task<IEnumerable<UserModel>> GetUsersByRoleNameAsync(string roleName)
        {
            var upperName = roleName.ToUpper();
            var roleIds = DbContext.Roles.Where(r => r.TenantId == null && r.Name.ToUpper() == upperName).Select(r => r.Id);
            var userIds = DbContext.UserRoles.Where(ur => roleIds.Contains(ur.RoleId)).Select(ur => ur.UserId);
            return await DbContext.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToListAsync();
        }

        public async Task DeleteByUserIdAsync(string userId)
        {
            DbContext.UserRoles.RemoveRange(DbContext.UserRoles.Where(ur => ur.UserId == userId));
            await DbContext.SaveChangesAsync();
        }

        public async Task DeleteByRoleIdAsync(string roleId)
        {
            DbContext.UserRoles.RemoveRange(DbContext.UserRoles.Where(ur => ur.RoleId == roleId));
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// The user's global roles become exactly the given ones; tenant roles stay.
        /// </summary>
        public async Task UpdateUserGlobalRolesByIdAsync(string userId, IEnumerable<string> roleIds)
        {
            var wanted = DbContext.Roles.Where(r => r.TenantId == null && roleIds.Contains(r.Id)).Select(r => r.Id).ToList();
            var globalRoleIds = DbContext.Roles.Where(r => r.TenantId == null).Select(r => r.Id);
            var current = DbContext.UserRoles.Where(ur => ur.UserId == userId && globalRoleIds.Contains(ur.RoleId)).ToList();

            DbContext.UserRoles.RemoveRange(current.Where(ur => !wanted.Contains(ur.RoleId)));
            await DbContext.UserRoles.AddRangeAsync(wanted.Where(id => !current.Any(ur => ur.RoleId == id)).Select(id => new UserRoleModel(userId, id)));
            await DbContext.SaveChangesAsync();
        }

        public async Task UpdateUserGlobalRolesByNameAsync(string userId, IEnumerable<string> roleNames)
        {
            var upperNames = (roleNames ?? Enumerable.Empty<string>()).Select(n => n.ToUpper()).ToList();
            var roleIds = DbContext.Roles.Where(r => r.TenantId == null && upperNames.Contains(r.Name.ToUpper())).Select(r => r.Id).ToList();
            await UpdateUserGlobalRolesByIdAsync(userId, roleIds);
        }

        public async Task AddRoleUsersAsync(string roleId, IEnumerable<string> userIds)
        {
            var current = DbContext.UserRoles.Where(ur => ur.RoleId == roleId).Select(ur => ur.UserId).ToList();
            var added = userIds.Distinct().Where(id => !current.Contains(id) && DbContext.Users.Any(u => u.Id == id))
                .Select(id => new UserRoleModel(id, roleId)).ToList();
            if (added.Any())
            {
                await DbContext.UserRoles.AddRangeAsync(added);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task RemoveRoleUsersAsync(string roleId, IEnumerable<string> userIds)
        {
            var removed = DbContext.UserRoles.Where(ur => ur.RoleId == roleId && userIds.Contains(ur.UserId)).ToList();
            if (removed.Any())
            {
                DbContext.UserRoles.RemoveRange(removed);
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The role's members become exactly the given users.
        /// </summary>
        public async Task UpdateRoleUsersAsync(string roleId, IEnumerable<string> userIds)
        {
            var wanted = (userIds ?? Enumerable.Empty<string>()).Distinct().ToList();
            var current = DbContext.UserRoles.Where(ur => ur.RoleId == roleId).ToList();
            DbContext.UserRoles.RemoveRange(current.Where(ur => !wanted.Contains(ur.UserId)));
            var existingUsers = DbContext.Users.Where(u => wanted.Contains(u.Id)).Select(u => u.Id).ToList();
            await DbContext.UserRoles.AddRangeAsync(existingUsers.Where(id => !current.Any(ur => ur.UserId == id)).Select(id => new UserRoleModel(id, roleId)));
            await DbContext.SaveChangesAsync();
        }
    }
}
