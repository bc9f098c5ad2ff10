/*
 * Serves the api/v1/roles HTTP endpoints for counting, listing, creating and deleting roles, and
 * for reading and changing a role's user members and permissions. Each action checks its route and
 * body input and looks the role up through the role service. It then applies the special rules for
 * the everyone and administrator roles, hands the change to the role, user-role or permission
 * service, and returns the result. The everyone role's members are not read from the user-role
 * service: GetUsersOfRoleEveryAsync fetches the unpaged user list, and those users' ids are used
 * as its members. Problems are reported as coded error results from the base controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Error;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Actions whose Route starts with '/' are absolute in ASP.NET Core and ignore this prefix; the
    /// other routes are appended to it.
    /// </summary>
    [Route("api/v1/roles")]
    public class RoleController : NoCacheControllerBase
    {
        private readonly IRoleManagementService _roleService;
        private readonly IUserRoleManagementService _userRoleService;
        private readonly IPermissionManagementService _permissionService;
        private readonly IUserManagementService _userService;
        /// <summary>
        /// Shared error value for an empty id or a null body. Every action that rejects such input
        /// returns this same code 1008.
        /// </summary>
        private readonly ErrorMessage _invalidParameter = new ErrorMessage { Code = "1008", Message = "Invalid parameter." };

        public RoleController(
            IRoleManagementService roleService,
            IRoleMappingManagementService roleMappingService,
            IUserRoleManagementService userRoleService,
            IPermissionManagementService permissionService,
            IUserManagementService userService)
        {
            _roleService = roleService;
            _userRoleService = userRoleService;
            _permissionService = permissionService;
            _userService = userService;
        }

        [HttpGet]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetAllRoles(GetRoleInfoModel model)
        {
            // A Count search type skips the listing and returns only a number, so the Include
            // flags have no effect in this branch.
            if (SearchType.Count.Equals(model.SearchType))
            {
                // The count leaves out the role named by RoleOrgEveryoneName, compared by
                // upper-cased name. The list below has no such filter, so its length can differ
                // from this count.
                var count = await _roleService.CountAsync(r => r.Name.ToUpper() != RoleStorageConsts.RoleOrgEveryoneName.ToUpper());
                return Ok(count);
            }
            else
            {
                IEnumerable<RoleBizModel> roles = Enumerable.Empty<RoleBizModel>();
                // The two flags choose one of four service queries, so members and permissions are
                // loaded only on request. For example, IncludeMembers=true with
                // IncludePermissions=false goes to GetAllRolesWithMembersAsync.
                if (model.IncludeMembers && model.IncludePermissions)
                {
                    roles = await _roleService.GetAllRolesWithMembersAndPermissionsAsync();
                }
                else if (model.IncludePermissions)
                {
                    roles = await _roleService.GetAllRolesWithPermissionsAsync();
                }
                else if (model.IncludeMembers)
                {
                    roles = await _roleService.GetAllRolesWithMembersAsync();
                }
                else
                {
                    roles = await _roleService.GetAllRolesWithoutMembersAndPermissionsAsync();
                }

                if (model.IncludeMembers)
                {
                    // The sequence is materialised before the everyone role is edited. The Members
                    // assignment below changes an object inside this list, and re-enumerating a
                    // lazy query could produce fresh objects without that change.
                    roles = roles.ToList();
                    // The everyone role is found by id, ignoring case.
                    RoleBizModel roleEveryone = roles.FirstOrDefault(r => r.Id.Equals(RoleStorageConsts.RoleEveryone.Id, StringComparison.OrdinalIgnoreCase));
                    if (roleEveryone != null)
                    {
                        ModelSearchResponse<UserBizModel> users = await GetUsersOfRoleEveryAsync();

                        // The everyone role's members become the ids of the users returned by the
                        // unpaged user search.
                        roleEveryone.Members = users.Models.Select(m => m.Id).ToList();
                    }
                }

                // Roles are sorted by name with the default string comparer before the response is
                // built.
                return Ok(roles.OrderBy(r => r.Name).ToList());
            }
        }

        [HttpGet]
        [Route("/api/v1/roles/non-org-roles")]
        [Route("/api/v1/roles/non-tenant-roles")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetNonTenantRoles(GetRoleInfoModel model)
        {
            // Non-tenant roles are those with a null TenantId, and this count has no name-based
            // exclusion.
            if (SearchType.Count.Equals(model.SearchType))
            {
                var count = await _roleService.CountAsync(r => r.TenantId == null);
                return Ok(count);
            }
            else
            {
                IEnumerable<RoleBizModel> roles = Enumerable.Empty<RoleBizModel>();
                // This is the same four-way choice as in GetAllRoles, using the non-tenant
                // queries.
                if (model.IncludeMembers && model.IncludePermissions)
                {
                    roles = await _roleService.GetAllNonTenantRolesWithMembersAndPermissionsAsync();
                }
                else if (model.IncludePermissions)
                {
                    roles = await _roleService.GetAllNonTenantRolesWithPermissionsAsync();
                }
                else if (model.IncludeMembers)
                {
                    roles = await _roleService.GetAllNonTenantRolesWithMembersAsync();
                }
                else
                {
                    roles = await _roleService.GetAllNonTenantRolesWithoutMembersAndPermissionsAsync();
                }

                // If the everyone role is among the non-tenant results, its members are filled the
                // same way as in GetAllRoles.
                if (model.IncludeMembers)
                {
                    roles = roles.ToList();
                    RoleBizModel roleEveryone = roles.FirstOrDefault(r => r.Id.Equals(RoleStorageConsts.RoleEveryone.Id, StringComparison.OrdinalIgnoreCase));
                    if (roleEveryone != null)
                    {
                        ModelSearchResponse<UserBizModel> users = await GetUsersOfRoleEveryAsync();

                        roleEveryone.Members = users.Models.Select(m => m.Id).ToList();
                    }
                }

                return Ok(roles.OrderBy(r => r.Name).ToList());
            }
        }

        [HttpGet]
        [Route("/api/v1/roles/me/non-org-roles")]
        [Route("/api/v1/roles/me/non-tenant-roles")]
        [Authorize]
        public async Task<IActionResult> NonTenantRolesOfMe([FromQuery]bool all = false)
        {
            IEnumerable<RoleBizModel> roles = Enumerable.Empty<RoleBizModel>();
            // The caller's id is taken from the 'sub' claim.
            string userId = HttpContext.User.GetClaimValue("sub");
            // Because && short-circuits, the system-admin check runs only when all is true. A
            // caller who asks for all but is not a system admin gets only their own non-tenant
            // roles.
            if (all && await _userService.IsSystemAdminAsync(userId))
            {
                roles = await _roleService.GetAllNonTenantRolesWithoutMembersAndPermissionsAsync();
            }
            else
            {
                roles = await _roleService.GetAllNonTenantRolesOfUserAsync(userId);
            }

            // Only Id and Name are projected, so this endpoint returns no members or permissions.
            return Ok(roles.Select(r => new { r.Id, r.Name }).ToList());
        }

        [HttpGet("{id}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetRole(string id, bool includePermission = true)
        {
            if (string.IsNullOrEmpty(id))
            {
                return ErrorResult(_invalidParameter);
            }

            // includePermission defaults to true and is passed to FindAsync to decide whether
            // permissions are loaded with the role.
            RoleBizModel role = await _roleService.FindAsync(id, includePermission);
            if (role == null)
            {
                return ErrorResult("1007", "Role with id '" + id + "' does not exist.", new { Id = id });
            }

            return Ok(role);
        }

        [HttpPost]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> AddRole([FromBody]NewRoleModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return ErrorResult(_invalidParameter);
            }

            // The creator id is read from the 'userid' claim with First, which expects that claim
            // to be present.
            var userId = User.Claims.First(c => c.Type == "userid").Value;

            // The checks run in this order: existing name (2001), built-in name (2010), invalid
            // name (2009), then a clash with a permission name (2002). The first check that fails
            // decides the error code.
            RoleBizModel role = await _roleService.FindByNameAsync(model.Name);
            if (role != null)
            {
                return ErrorResult("2001", "Role '" + model.Name + "' already exists.", new { RoleName = model.Name });
            }

            if (Util.IsBuiltInRole(model.Name))
            {
                return ErrorResult("2010", "Cannot create built-in role '" + model.Name + "'.", new { RoleName = model.Name });
            }

            if (!Util.IsValidRoleName(model.Name))
            {
                return ErrorResult("2009", "Invalid role name '" + model.Name + "' detected.", new { RoleName = model.Name });
            }

            // A new role's name must not equal the name of an existing permission.
            PermissionModel permission = await _permissionService.FindByNameAsync(model.Name);
            if (permission != null)
            {
                return ErrorResult("2002", "Role name can not conflict with permission name.");
            }

            var newRole = new RoleModel(model.Name)
            {
                CreatorId = userId
            };

            // The response body is the RoleModel built here and passed to AddAsync, not a role
            // read back from the service.
            await _roleService.AddAsync(newRole);

            return Ok(newRole);
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> DeleteRole(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return ErrorResult(_invalidParameter);
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            // The built-in check runs after the lookup, so an unknown id reports 1007 before 2003
            // could apply.
            if (role.IsBuiltin)
            {
                return ErrorResult("2003", "Built-in role can not be deleted.");
            }

            await _roleService.DeleteAsync(id);

            // The returned role is the one read before the delete.
            return Ok(role);
        }

        private async Task<ModelSearchResponse<UserBizModel>> GetUsersOfRoleEveryAsync()
        {
            // PageNumber 1 with Paging off asks the user service for all matching users in a
            // single response. No other search field is set here.
            SearchModel searchModel = new SearchModel()
            {
                PageNumber = 1,
                Paging = false
            };

            ModelSearchResponse<UserBizModel> users = await _userService.SearchBizModelsAsync(searchModel);
            return users;
        }

        [HttpGet("{id}/users")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetUsersByRoleId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return ErrorResult(_invalidParameter);
            }

            // The everyone role is answered from the user search without a role lookup. The id
            // match here is exact and case-sensitive, unlike the ignore-case match in the
            // listings.
            if (id == RoleStorageConsts.RoleEveryone.Id)
            {
                ModelSearchResponse<UserBizModel> users = await GetUsersOfRoleEveryAsync();
                return Ok(users.Models.ToList());
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            // Stored members are converted with ToBizModel before being returned.
            IEnumerable<UserModel> usersOfRole = await _userRoleService.GetUsersByRoleIdAsync(id);

            return Ok(usersOfRole.Select(u => u.ToBizModel()).ToList());
        }

        [HttpPost("{id}/users")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> AddRoleUsers(string id, [FromBody] RoleUsersUpdateModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return ErrorResult(_invalidParameter);
            }

            // The everyone role's membership comes from the user list, so edits to it are refused
            // with 2004.
            if (id == RoleStorageConsts.RoleEveryone.Id)
            {
                return ErrorResult("2004", $"Can not update the members of role '{RoleStorageConsts.RoleEveryone.Name}'.");
            }

            // Null and empty ids are filtered out. When nothing is left, an empty array is
            // returned and no write happens.
            IEnumerable<string> userIds = model.UserIds?.Where(i => !string.IsNullOrEmpty(i));
            if (userIds.IsNullOrEmpty())
            {
                return Ok(Array.Empty<object>());
            }

            // Any unknown user id rejects the whole request with 1027 and lists those ids, before
            // anything is written.
            IEnumerable<string> missingUserIds = await _userService.GetInvalidUserIdsAsync(userIds);
            if (!missingUserIds.IsNullOrEmpty())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new { UserIds = missingUserIds });
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            // Adding users to the administrator role is refused with 1039 if any requested user
            // has a non-empty OrganizationIdPath. The response names those users.
            if (id == RoleStorageConsts.RoleAdmin.Id)
            {
                var users = (await _userService.GetAllAsync(u => userIds.Contains(u.Id) && !string.IsNullOrEmpty(u.OrganizationIdPath))).ToList();
                if (users.Count > 0)
                {
                    return ErrorResult("1039", $"the OrganizationIdPath of '{string.Join(", ", users.Select(u => u.Username))}' is not empty string.", new { users });
                }
            }
            // A service exception becomes a 400 response that carries only the exception's
            // message.
            try
            {
                await _userRoleService.AddRoleUsersAsync(id, userIds);

                // The full member list is read back after the add, so the response holds every
                // member of the role, not only the users just added.
                IEnumerable<UserModel> usersOfRole = await _userRoleService.GetUsersByRoleIdAsync(id);

                return Ok(usersOfRole.Select(u => u.ToBizModel()).ToList());
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpDelete("{id}/users/{userId}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> RemoveRoleUsers(string id, string userId)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(userId))
            {
                return ErrorResult(_invalidParameter);
            }

            if (id == RoleStorageConsts.RoleEveryone.Id)
            {
                return ErrorResult("2004", $"Can not update the members of role '{RoleStorageConsts.RoleEveryone.Name}'.");
            }

            // The user id 'user_id_for_admin' cannot be taken out of the administrator role
            // (2005). This comparison is exact and case-sensitive.
            if (id == RoleStorageConsts.RoleAdmin.Id && userId == "user_id_for_admin")
            {
                return ErrorResult("2005", $"Can not remove the member 'admin' from role '{RoleStorageConsts.RoleAdmin.Name}.");
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            try
            {
                // The single user id is wrapped in a one-element array, and the role's remaining
                // members are returned.
                await _userRoleService.RemoveRoleUsersAsync(id, new[] { userId });

                IEnumerable<UserModel> usersOfRole = await _userRoleService.GetUsersByRoleIdAsync(id);

                return Ok(usersOfRole.Select(u => u.ToBizModel()).ToList());
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("{id}/users")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> UpdateRoleUsers(string id, [FromBody] RoleUsersUpdateModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return ErrorResult(_invalidParameter);
            }

            if (id == RoleStorageConsts.RoleEveryone.Id)
            {
                return ErrorResult("2004", $"Can not update the members of role '{RoleStorageConsts.RoleEveryone.Name}'.");
            }

            // For the administrator role, the new member list must contain 'user_id_for_admin',
            // compared ignoring case, or the request fails with 2005.
            if (id == RoleStorageConsts.RoleAdmin.Id && !model.UserIds.Contains("user_id_for_admin", StringComparer.OrdinalIgnoreCase))
            {
                return ErrorResult("2005", $"Can not remove the member 'admin' from role '{RoleStorageConsts.RoleAdmin.Name}.");
            }

            // Unlike AddRoleUsers, a list that is empty after filtering is not cut short here. It
            // goes on to validation and to UpdateRoleUsersAsync.
            IEnumerable<string> userIds = model.UserIds?.Where(u => !string.IsNullOrEmpty(u));
            IEnumerable<string> missingUserIds = await _userService.GetInvalidUserIdsAsync(userIds);
            if (!missingUserIds.IsNullOrEmpty())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new { UserIds = missingUserIds.ToList() });
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            // This is the same OrganizationIdPath rule as in AddRoleUsers, but the error payload
            // lists only usernames.
            if (id == RoleStorageConsts.RoleAdmin.Id)
            {
                var users = await _userService.GetAllAsync(u => userIds.Contains(u.Id) && !string.IsNullOrEmpty(u.OrganizationIdPath));
                if (users.Any())
                {
                    return ErrorResult("1039", "The users whose management organization is not the global organization cannot be set as the system administrator.", new { users = users.Select(u => u.Username).ToList() });
                }
            }

            try
            {
                // After the update, the role's members are read back and returned.
                await _userRoleService.UpdateRoleUsersAsync(id, userIds);

                IEnumerable<UserModel> usersOfRole = await _userRoleService.GetUsersByRoleIdAsync(id);

                return Ok(usersOfRole.Select(u => u.ToBizModel()).ToList());
            }
            catch (Exception ex)
            {
                // Here failures go through ExceptionErrorResult instead of a plain BadRequest.
                return ExceptionErrorResult(ex);
            }
        }

        [HttpGet("{id}/permissions")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetRolePermissions(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return ErrorResult(_invalidParameter);
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            try
            {
                IEnumerable<PermissionModel> permissions = await _roleService.GetRolePermissionsAsync(id);

                // Permissions are returned sorted by their Order value.
                return Ok(permissions.OrderBy(p => p.Order).ToList());
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }
        }

        [HttpPost("{id}/permissions")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> UpdateRolePermissions(string id, [FromBody] RolePermissionsUpdateModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return ErrorResult(_invalidParameter);
            }

            // The administrator role's permissions cannot be changed (2006). This is checked
            // before the role lookup, so it applies whether or not the role is found.
            if (id == RoleStorageConsts.RoleAdmin.Id)
            {
                return ErrorResult("2006", $"Can not update the permissions of role '{RoleStorageConsts.RoleAdmin.Name}'.");
            }

            RoleBizModel role = await _roleService.FindAsync(id);
            if (role == null)
            {
                return ErrorResult("1007", $"Role '{id}' does not exist.", new { Id = id });
            }

            // Blank names are dropped both before and after trimming. For example, ' manage-user '
            // becomes 'manage-user', and a name of only spaces is removed.
            IEnumerable<string> trimedPermissions = model.Permissions?.Where(p => !string.IsNullOrEmpty(p)).Select(p => p.Trim()).Where(p => !string.IsNullOrEmpty(p));
            // Validation uses the trimmed names. Unknown names return 2007 with the list of
            // offenders.
            IEnumerable<string> missingPermissions = await _permissionService.GetInvalidPermissionsAsync(trimedPermissions);
            if (!missingPermissions.IsNullOrEmpty())
            {
                return ErrorResult("2007", "Invalid permissions detected.", new { Permissions = missingPermissions.ToList() });
            }

            // Only the organization admin role and the administrator role may hold
            // "assign-manage-user" or "manage-user". The check reads the trimmed list and
            // compares names case-insensitively by upper-casing both sides.
            if (role.Name.ToUpper() != RoleStorageConsts.RoleOrgAdminName.ToUpper() && role.Name.ToUpper() != RoleStorageConsts.RoleAdmin.Name.ToUpper())
            {
                if (trimedPermissions.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() || p.ToUpper() == "manage-user".ToUpper()))
                {
                    return ErrorResult("2007", "Invalid permissions detected.", new { Permissions = new List<string> { "assign-manage-user", "manage-user" } });
                }
            }

            //限制修改当前身份包含的权限菜单项
            var tenantId = User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;
            // When the caller's 'tenant$Id' claim equals this role id, the code computes the
            // symmetric difference between the stored and requested permissions. For example,
            // stored {a, manage-user} and requested {a} give {manage-user}, which is refused
            // through NoPermissionErrorResult.
            if (tenantId == id)
            {
                var list = role.Permissions.Except(model.Permissions).Union(model.Permissions.Except(role.Permissions));
                if (list.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() || p.ToUpper() == "manage-user".ToUpper()))
                {
                    return NoPermissionErrorResult("update permission", tenantId);
                }
            }

            try
            {
                // The trimmed, filtered sequence is both stored and echoed back as the response.
                await _roleService.UpdateRolePermissionsAsync(id, trimedPermissions);
                return Ok(trimedPermissions);
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }
        }

        [HttpPost("import")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> ImportRoles([FromBody] RolesImportModel model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            // A missing or empty Roles list is treated as a successful no-op.
            if (model.Roles.IsNullOrEmpty())
            {
                return Ok();
            }

            // Import runs only while every existing role is built-in, so imported roles are never
            // mixed with existing custom roles (2008).
            bool hasNonBuiltInRoles = await _roleService.ExistsAsync(r => !r.IsBuiltin);
            if (hasNonBuiltInRoles)
            {
                return ErrorResult("2008", "Can not import roles because there are non-built-in roles.");
            }

            // Permission names from all incoming roles are de-duplicated ignoring case, so
            // 'Manage-User' and 'manage-user' count once. Each name is then matched, ignoring
            // case, against the full permission list.
            IEnumerable<string> rolePermissions = model.Roles.SelectMany(r => r.Permissions).Distinct(StringComparer.OrdinalIgnoreCase);
            // ToList loads the permission set once, because the Where below scans it again for
            // every requested name.
            IEnumerable<PermissionModel> permissions = (await _permissionService.GetAllAsync()).ToList();
            IEnumerable<string> missingPermissions = rolePermissions.Where(rp => !permissions.Any(p => p.Name.Equals(rp, StringComparison.OrdinalIgnoreCase)));
            if (missingPermissions.Any())
            {
                return ErrorResult("2007", "Invalid permissions detected.", new { Permissions = missingPermissions.ToList() });
            }

            try
            {
                // The roles are passed to the service as sent, and the service's returned roles
                // become the response.
                var importedRoles = await _roleService.ImportRolesAsync(model.Roles);

                return Ok(importedRoles.ToList());
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }
        }
    }
}
