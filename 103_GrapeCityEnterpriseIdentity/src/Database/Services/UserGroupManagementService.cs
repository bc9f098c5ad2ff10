/*
 * Manages membership rows that link a group id to a user id, using the DbContext supplied by the
 * base class. Write methods stage their adds and removes and call SaveChangesAsync only when
 * something changed. Additions skip pairs that already exist, so repeating a call adds nothing.
 * Read methods wrap a deferred LINQ query in Task.Run and return it as an IEnumerable, so the
 * database is queried only when the caller enumerates the result, on this same context.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class UserGroupManagementService : ModelManagementServiceForDoubleKeysBase<string, string, UserGroupModel, UserGroupModel>, IUserGroupManagementService
    {
        public UserGroupManagementService(ISDbContext dbContext)
            : base(dbContext) { }

        /// <summary>
        /// Throws InvalidOperationException when FindAsync finds no group with the given id.
        /// </summary>
        private async Task CheckGroupEixsts(string groupId)
        {
            var model = await DbContext.Groups.FindAsync(groupId);
            if (model == null)
            {
                throw new InvalidOperationException($"Group with id '{groupId}' does not exist.");               
            }                   
        }

        public async Task AddUsersToGroupAsync(string groupId, IEnumerable<string> userIds)
        {
            await CheckGroupEixsts(groupId);
            // The filter is deferred and checks each id against the database; it runs once for the
            // Any test and again when AddRangeAsync enumerates it.
            var userGroups = userIds.Where(id => !DbContext.UserGroups.Any(ug => ug.GroupId == groupId && ug.UserId == id))
                                    .Select(id => new UserGroupModel(groupId, id));
            if (userGroups.Any())
            {
                await DbContext.UserGroups.AddRangeAsync(userGroups);
                await DbContext.SaveChangesAsync();
            }           
        }

        /// <summary>
        /// Task.Run completes as soon as the query is built; the query itself runs when the caller
        /// enumerates the result.
        /// </summary>
        public Task<IEnumerable<string>> GetGroupUserIdsAsync(string groupId)
        {
            return Task.Run(() => DbContext.UserGroups.AsNoTracking().Where(ug => ug.GroupId == groupId).Select(ug => ug.UserId).AsEnumerable());
        }

        public Task<IEnumerable<UserModel>> GetGroupUsersAsync(string groupId)
        {
            // Joins membership rows to users on UserId equal to Id, yielding the user models
            // belonging to the group.
            return Task.Run(() => DbContext.UserGroups.Where(ug => ug.GroupId == groupId)
                                                      .Join(DbContext.Users.AsNoTracking(), ug => ug.UserId, u => u.Id, (ug, u) => u)
                                                      .AsEnumerable());
        }

        public async Task RemoveUsersFromGroupAsync(string groupId, IEnumerable<string> userIds)
        {
            // The group is not checked for existence here; an unknown group, or ids that are not
            // members, match no rows and nothing is saved.
            var userGroups = DbContext.UserGroups.Where(ug => ug.GroupId == groupId && userIds.Contains(ug.UserId));
            if (userGroups.Any())
            {
                DbContext.UserGroups.RemoveRange(userGroups);
                await DbContext.SaveChangesAsync();
            }  
        }

        /// <summary>
        /// Makes the group's members exactly userIds: for members {a, b} and userIds {b, c}, a is
        /// staged for removal, c for addition and b is kept, all in one SaveChangesAsync. Unlike
        /// AddUsersToGroupAsync, the group is not checked for existence.
        /// </summary>
        public async Task UpdateGroupUsersAsync(string groupId, IEnumerable<string> userIds)
        {
            var hasChanges = false;
            var removedUserGroups = DbContext.UserGroups.Where(ug => ug.GroupId == groupId && !userIds.Any(id => id == ug.UserId));
            if (removedUserGroups.Any())
            {
                hasChanges = true;
                DbContext.UserGroups.RemoveRange(removedUserGroups);
            }

            // This filter queries the database rather than the staged removals, which holds up
            // because every id staged for removal is absent from userIds.
            var addedUserGroups = userIds.Where(id => !DbContext.UserGroups.Any(ug => ug.GroupId == groupId && ug.UserId == id))
                                        .Select(id => new UserGroupModel(groupId, id));
            if (addedUserGroups.Any())
            {
                hasChanges = true;
                await DbContext.UserGroups.AddRangeAsync(addedUserGroups);
            }

            if (hasChanges)
            {
                await DbContext.SaveChangesAsync();
            }
        }

        public Task<IEnumerable<GroupModel>> GetUserGroupsAsync(string userId)
        {
            return Task.Run(() => DbContext.UserGroups.AsNoTracking()
                                                      .Include(ug => ug.Group)
                                                      .Where(ug => ug.UserId == userId)
                                                      .Select(ug => ug.Group)
                                                      .AsEnumerable());
        }

        /// <summary>
        /// Distinct drops repeated names from the result; GetUserGroupPathsAsync returns paths
        /// without this step.
        /// </summary>
        public Task<IEnumerable<string>> GetUserGroupNamesAsync(string userId)
        {
            return Task.Run(() => DbContext.UserGroups.AsNoTracking()
                                                      .Include(ug => ug.Group)
                                                      .Where(ug => ug.UserId == userId)
                                                      .Select(ug => ug.Group.Name)
                                                      .Distinct()
                                                      .AsEnumerable());
        }

        public Task<IEnumerable<string>> GetUserGroupPathsAsync(string userId)
        {
            return Task.Run(() => DbContext.UserGroups.AsNoTracking()
                                                      .Include(ug => ug.Group)
                                                      .Where(ug => ug.UserId == userId)
                                                      .Select(ug => ug.Group.Path)
                                                      .AsEnumerable());
        }

        /// <summary>
        /// Reads only the membership rows, so no Group entity is loaded.
        /// </summary>
        public Task<IEnumerable<string>> GetUserGroupIdsAsync(string userId)
        {
            return Task.Run(() => DbContext.UserGroups.AsNoTracking()
                                                      .Where(ug => ug.UserId == userId)
                                                      .Select(ug => ug.GroupId)
                                                      .AsEnumerable());
        }
    }
}
