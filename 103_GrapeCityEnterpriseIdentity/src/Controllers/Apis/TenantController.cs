/*
 * Exposes a REST API, reachable under both a tenants and an organizations prefix, for managing
 * tenants and what belongs to them: child tenants, member users, tenant roles with their users and
 * permissions, tenant property definitions, tenant ordering and per-plugin settings. Before every
 * action, OnActionExecuting copies the caller's subject, tenant id and admin status from the
 * claims into three fields, and the actions use them to decide access, mostly through
 * IsNotOrgAdmin. Most actions follow the same order: check arguments, check access, confirm the
 * tenant or role exists, then call the services inside a try block that turns any exception into
 * an error result. Actions that add users to a tenant or role first cut each user's
 * OrganizationIdPath so it ends at that tenant, and actions that remove users from a tenant blank
 * that path when it ends there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Mvc.Filters;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Both prefixes lead to the same actions. Actions whose Route starts with a slash are
    /// absolute, ignore these prefixes, and declare both variants themselves.
    /// </summary>
    [Route("api/v1/tenants")]
    [Route("api/v1/organizations")]
    public class TenantController : NoCacheControllerBase
    {
        /// <summary>
        /// Handles nearly all tenant reads and writes, including membership, roles, permissions,
        /// properties, ordering and settings.
        /// </summary>
        private readonly ITenantManagementService _tenantService;
        /// <summary>
        /// Used to check user ids, to load users, and to save changes to their OrganizationIdPath.
        /// </summary>
        private readonly IUserManagementService _userService;
        /// <summary>
        /// Used only to find unknown permission names before role or tenant permissions are
        /// replaced.
        /// </summary>
        private readonly IPermissionManagementService _permissionService;
        /// <summary>
        /// Used only for the global tenant, whose tenant-wide permissions live on the built-in
        /// Everyone role.
        /// </summary>
        private readonly IRoleManagementService _roleService;
        /// <summary>
        /// The caller's "sub" claim. It is compared with route user ids so that a caller who is not
        /// a system admin cannot remove themselves from a tenant or from its orgAdmin role.
        /// </summary>
        private string _userId;
        /// <summary>
        /// The caller's "tenant$Id" claim. It counts as the caller's home tenant in every access
        /// check and is passed as the first argument of IsSubTenantAsync.
        /// </summary>
        private string _tenantId;
        /// <summary>
        /// True when the caller has the built-in admin role. Such a caller passes every
        /// tenant-scoped access check in this controller.
        /// </summary>
        private bool _isSysAdmin;

        /// <summary>
        /// Only stores the injected services. The per-request caller fields stay unset until
        /// OnActionExecuting runs.
        /// </summary>
        public TenantController(ITenantManagementService tenantService, IUserManagementService userService,
            IPermissionManagementService permissionService, IRoleManagementService roleService)
        {
            _tenantService = tenantService;
            _userService = userService;
            _permissionService = permissionService;
            _roleService = roleService;
        }
        
        /// <summary>
        /// Runs before each action, so the caller fields always describe the current request. They
        /// are filled here because User belongs to the request and is not available when the
        /// controller is built. The base call comes after the fields are set.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            _userId = User.GetClaimValue("sub");
            _tenantId = User.GetClaimValue("tenant$Id");
            var roles = User.GetClaimValues("role");
            // A caller is a system admin when any role claim matches the admin role name, in any
            // letter case. With no role claims, Any returns false.
            _isSysAdmin = roles.Any(r => r.IgnoreCaseEquals(RoleStorageConsts.RoleAdmin.Name));
            base.OnActionExecuting(context);
        }

        /// <summary>
        /// Returns true, meaning access is denied, only when all three conditions hold: the caller
        /// is not a system admin, the caller's tenant is not the target, and the target is not a
        /// sub-tenant of the caller's tenant. The checks stop at the first false one, so the
        /// service is queried only for a non-admin acting outside its own tenant. Example: a caller
        /// in tenant A targets B, a child of A. The third condition is false, so the result is
        /// false and access is allowed.
        /// </summary>
        private async Task<bool> IsNotOrgAdmin(string tenantId)
        {
            return !_isSysAdmin && _tenantId != tenantId && !await _tenantService.IsSubTenantAsync(_tenantId, tenantId);
        }

        #region Tenants
        // GET: api/v1/organizations
        // GET: api/v1/tenants
        /// <summary>
        /// 获取所有租户
        /// </summary>
        [HttpGet]
        [Authorize]
        public async Task<IActionResult> GetAllTenants([FromQuery] bool includeProps = false)
        {
            // Only [Authorize] guards this action: any signed-in caller gets every tenant. The
            // includeProps query flag picks the service call that also loads property values.
            var tenants = includeProps ? await _tenantService.GetAllBizModelWithPropsAsync() : await _tenantService.GetAllBizModelsAsync();
            return Ok(tenants);
        }

        // GET: api/v1/organizations/{id}
        // GET: api/v1/tenants/{id}
        /// <summary>
        /// 获取指定租户
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpGet("{id}")]
        [Authorize]
        public async Task<IActionResult> GetTenant(string id)
        {
            // An empty route id is rejected before any service call.
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            try
            {
                // A null business model means the id is unknown, and the 404 result echoes that id
                // back.
                var tenant = await _tenantService.FindBizModelAsync(id);
                if (tenant == null)
                {
                    return ResourceNotFoundErrorResult(new {id});
                }

                return Ok(tenant);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // GET: api/v1/organizations/{ids}/multiple
        // GET: api/v1/tenants/{ids}/multiple
        /// <summary>
        /// 获取指定若干租户
        /// </summary>
        /// <param name="ids">'，'分隔的租户ID字符串</param>
        [HttpGet("{ids}/multiple")]
        [Authorize]
        public async Task<IActionResult> GetTenants(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                return InvalidParameterErrorResult();
            }

            // Splitting on commas keeps empty entries, so "a,,b" gives three ids, the middle one
            // empty, and all three go to the service unchanged.
            var tenantIds = ids.Split(",");
            if (tenantIds.Length == 0)
            {
                return InvalidParameterErrorResult();
            }

            try
            {
                // Any exception from the service becomes an error result; no per-id not-found
                // check is made here.
                var tenants = await _tenantService.FindBizModelsByIdsAsync(tenantIds);
                return Ok(tenants);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Returns null when the name is acceptable under the given parent, otherwise the error
        /// result to send. Callers return any non-null value unchanged. The checks run in order:
        /// empty after trimming (5001), format rejected by Util.IsValidTenantName (5007), then a
        /// clash with a sibling tenant (5002).
        /// </summary>
        private async Task<IActionResult> ValidateTenantNameAsync(string tenantName, string parentTenantId)
        {
            // Trimming means surrounding spaces count for neither emptiness nor uniqueness. A null
            // name stays null and fails the next check.
            var name = tenantName?.Trim();

            if (string.IsNullOrEmpty(name))
            {
                return ErrorResult("5001", "Tenant name can not be empty.");
            }

            if (!Util.IsValidTenantName(name))
            {
                return ErrorResult("5007", "Invalid tenant name detected.", new {Name = name});
            }

            // Under the global tenant, siblings are found by a null ParentTenantId; otherwise by
            // the trimmed parent id. The global tenant itself never counts as a sibling.
            var parentId = Util.IsGlobalTenant(parentTenantId) ? null : parentTenantId.Trim();
            var tenants = await _tenantService.GetAllAsync(t => t.Id != Consts.GlobalTenant.Id && t.ParentTenantId == parentId);

            // The comparison ignores case, so "Sales" clashes with an existing "SALES" under the
            // same parent. The same name under a different parent is allowed.
            if (tenants.Any(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("5002", "Tenant already exists.", new {Name = name});
            }

            return null;
        }

        // POST: api/v1/organizations
        // POST: api/v1/tenants
        /// <summary>
        /// 新建租户
        /// </summary>
        /// <param name="model">新建租户参数模型</param>
        [HttpPost]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> AddTenant([FromBody] TenantCreateModel model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            // The parent must exist unless it is the global tenant, which is never looked up. This
            // check runs before the permission check, so a missing parent gives 404 rather than a
            // permission error.
            if (!Util.IsGlobalTenant(model.ParentTenantId) && !await _tenantService.ExistsAsync(model.ParentTenantId))
            {
                return ResourceNotFoundErrorResult(new {id = model.ParentTenantId});
            }

            // Permission is judged against the parent. A caller may create a tenant under its own
            // tenant or under any of its descendants.
            if (await IsNotOrgAdmin(model.ParentTenantId))
            {
                return NoPermissionErrorResult("CreateTenant", model.ParentTenantId);
            }

            // The name is checked last, after the parent and permission checks have passed.
            var result = await ValidateTenantNameAsync(model.Name, model.ParentTenantId);
            if (result != null)
            {
                return result;
            }

            try
            {
                // The new tenant is read back with FindBizModelAsync, so the response carries the
                // business model rather than the stored entity.
                var org = await _tenantService.AddAsync(model);
                var orgModel = await _tenantService.FindBizModelAsync(org.Id);
                return Ok(orgModel);
            }
            catch (InvalidTenantPropValueModelsException e)
            {
                var invalidTenantPropValues = e.InvalidModels.Select(m => new
                {
                    ErrorType = m.ErrorType.ToString(),
                    PropId = m.Model.Id
                }).ToList();
                return ErrorResult("5009", "Invalid tenant property values detected.", new {InvalidPropValues = invalidTenantPropValues});
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // PUT: api/v1/organizations/{id}
        // PUT: api/v1/tenants/{id}
        /// <summary>
        /// 更新指定租户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="model">更新租户参数模型</param>
        [HttpPut("{id}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenant(string id, [FromBody] TenantUpdateModel model)
        {
            if (model == null || string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            // Permission is checked before existence, so a caller without scope gets a permission
            // error even for an unknown id.
            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenant", id);
            }

            var tenant = await _tenantService.FindAsync(id);
            if (tenant == null)
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            var tenantName = model.Name?.Trim();
            // The sibling clash check runs only when the trimmed name differs from the stored one
            // ignoring case. Keeping the name, or changing only its case such as "Sales" to
            // "sales", therefore does not clash with the tenant itself. A null name takes this
            // branch and fails with 5001.
            if (!tenant.Name.Equals(tenantName, StringComparison.OrdinalIgnoreCase))
            {
                // The new name is checked against the tenant's current parent, because an update
                // renames but does not move.
                var result = await ValidateTenantNameAsync(tenantName, tenant.ParentTenantId);
                if (result != null)
                {
                    return result;
                }
            }

            // The trimmed values are written back into the model, so the service stores them
            // without surrounding spaces.
            model.Name = tenantName;
            model.Description = model.Description?.Trim();

            try
            {
                await _tenantService.UpdateAsync(id, model);
                // The updated tenant is re-read so the response reflects what was stored.
                var orgModel = await _tenantService.FindBizModelAsync(id);
                return Ok(orgModel);
            }
            catch (InvalidTenantPropValueModelsException e)
            {
                // Same mapping as in AddTenant: each invalid property value is reported by error
                // type name and property id under code 5009.
                var invalidTenantPropValues = e.InvalidModels.Select(m => new
                {
                    ErrorType = m.ErrorType.ToString(),
                    PropId = m.Model.Id
                }).ToList();
                return ErrorResult("5009", "Invalid tenant property values detected.", new {InvalidPropValues = invalidTenantPropValues});
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // DELETE: api/v1/organizations/{id}
        // DELETE: api/v1/tenants/{id}
        /// <summary>
        /// 删除指定租户
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpDelete("{id}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenant(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            // Permission is checked before existence, matching the other write actions.
            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenant", id);
            }

            var tenant = await _tenantService.FindAsync(id);
            if (tenant == null)
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            // Selects every user whose OrganizationIdPath contains the tenant id as a substring.
            // Each such path is then set to empty.
            var users = (await _userService.GetAllAsync(u =>
                !string.IsNullOrEmpty(u.OrganizationIdPath) && u.OrganizationIdPath.Contains(id))).ToList();

            // These changes are made only in memory here. They are saved inside the try block,
            // just before the tenant is deleted.
            foreach (var user in users)
            {
                user.OrganizationIdPath = string.Empty;
            }

            try
            {
                // User paths are saved before the tenant is deleted. UpdateRangeAsync is skipped
                // when no user matched.
                if (users.Count > 0)
                {
                    await _userService.UpdateRangeAsync(users);
                }

                await _tenantService.DeleteAsync(tenant);
                // The response is the entity loaded before deletion, not a business model.
                return Ok(tenant);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        
        // GET: api/v1/organizations/{id}/organizations
        // GET: api/v1/tenants/{id}/tenants
        /// <summary>
        /// 获取租户下的所有租户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="includeSelf">是否包含指定租户本身</param>
        [HttpGet]
        [Route("/api/v1/organizations/{id}/organizations")]
        [Route("/api/v1/tenants/{id}/tenants")]
        [Authorize]
        public async Task<IActionResult> GetSubTenants(string id, [FromQuery] bool includeSelf = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            // This is the same rule as IsNotOrgAdmin, written inline. The action itself needs only
            // [Authorize], so this check is what limits it to the caller's own tenant, its
            // sub-tenants, or system admins.
            if (!_isSysAdmin && _tenantId != id && !await _tenantService.IsSubTenantAsync(_tenantId, id))
            {
                return NoPermissionErrorResult("GetSubTenants", id);
            }

            // Existence is checked only after access, so callers without scope cannot use this to
            // probe for ids.
            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // includeSelf comes from the query string, defaults to false, and is passed
                // straight to the service.
                var subTenants = (await _tenantService.GetAllSubTenantsAsync(id, includeSelf)).ToList();
                return Ok(subTenants);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // GET: api/v1/organizations/{id}/ancestor-organizations
        // GET: api/v1/tenants/{id}/ancestor-tenants
        /// <summary>
        /// 获取指定租户的所有祖先租户
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpGet]
        [Route("/api/v1/organizations/{id}/ancestor-organizations")]
        [Route("/api/v1/tenants/{id}/ancestor-tenants")]
        [Authorize]
        public async Task<IActionResult> GetAncestorTenants(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            // Same inline access rule as GetSubTenants: system admin, own tenant, or a sub-tenant
            // of it.
            if (!_isSysAdmin && _tenantId != id && !await _tenantService.IsSubTenantAsync(_tenantId, id))
            {
                return NoPermissionErrorResult("GetAncestorTenants", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // Ancestors are sorted by the length of their Path, shortest first. For example,
                // paths of length 12, 4 and 8 come back in the order 4, 8, 12.
                var ancestorTenants = (await _tenantService.GetAncestorTenantsAsync(id)).OrderBy(a => a.Path.Length).ToList();
                return Ok(ancestorTenants);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Tenants

        #region Tenant Users
        // GET: api/v1/organizations/{id}/users
        // GET: api/v1/tenants/{id}/users
        /// <summary>
        /// 获取指定租户下的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="includeSubTenantUsers">是否包含子租户的用户</param>
        [HttpGet("{id}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantUsers(string id, bool includeSubTenantUsers = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            // Shared access rule: system admin, the caller's own tenant, or one of its
            // sub-tenants.
            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantUsers", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // includeSubTenantUsers is passed to the service. The list is sorted by Username
                // before it is returned.
                var users = (await _tenantService.GetTenantUsersAsync(id, includeSubTenantUsers)).OrderBy(u => u.Username).ToList();
                return Ok(users);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // POST: api/v1/organizations/{id}/users
        // POST: api/v1/tenants/{id}/users
        /// <summary>
        /// 添加用户到指定租户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="model">用户ID列表</param>
        [HttpPost("{id}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> AddTenantUsers(string id, [FromBody] UserListModel model)
        {
            // A null body or null UserIds is rejected. An empty list passes and reaches the
            // service.
            if (string.IsNullOrEmpty(id) || model?.UserIds == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("AddTenantUsers", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            // If any listed id is unknown, the whole request fails with 1027, lists those ids, and
            // changes nothing.
            var invalidUserIds = await _userService.GetInvalidUserIdsAsync(model.UserIds);
            if (invalidUserIds.Any())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new {Ids = invalidUserIds.ToList()});
            }

            var usersToChangeOrgIdPath = new List<UserModel>();
            // Each listed user whose path contains this tenant id but continues past it has the
            // path cut to end right after the first occurrence of the id. Example: path "R/A/B"
            // and id "A" give IndexOf 2, so Substring(0, 2 + 1) leaves "R/A". Users with no path,
            // without the id, or whose path already ends with it are left unchanged.
            var users = await _userService.GetAllAsync(u => model.UserIds.Contains(u.Id));
            foreach (var user in users)
            {
                var i = !string.IsNullOrEmpty(user.OrganizationIdPath) ? user.OrganizationIdPath.IndexOf(id) : -1;
                if (i > -1 && !user.OrganizationIdPath.EndsWith(id))
                {
                    var orgIdPath = user.OrganizationIdPath.Substring(0, i + id.Length);
                    user.OrganizationIdPath = orgIdPath;
                    usersToChangeOrgIdPath.Add(user);
                }
            }

            try
            {
                // Path changes are saved before the membership is added, and only when at least
                // one user needed a change.
                if (usersToChangeOrgIdPath.Count > 0)
                {
                    await _userService.UpdateRangeAsync(usersToChangeOrgIdPath);
                }

                await _tenantService.AddTenantUsersAsync(id, model.UserIds);

                // The response is the tenant's direct users after the addition; false leaves out
                // sub-tenant users.
                IEnumerable<UserBizModel> tenantUsers = await _tenantService.GetTenantUsersAsync(id, false);
                return Ok(tenantUsers.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // PUT: api/v1/organizations/{id}/users
        // PUT: api/v1/tenants/{id}/users
        /// <summary>
        /// 更新指定租户下的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="model">用户ID列表</param>
        [HttpPut("{id}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantUsers(string id, [FromBody] UserListModel model)
        {
            // As with adding users, an empty list passes. Combined with the removal step below, it
            // clears the tenant's direct membership.
            if (string.IsNullOrEmpty(id) || model?.UserIds == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantUsers", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            var invalidUserIds = await _userService.GetInvalidUserIdsAsync(model.UserIds);
            if (invalidUserIds.Any())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new {Ids = invalidUserIds.ToList()});
            }

            // Users in the new list get the same path cut as in AddTenantUsers, so their path ends
            // at this tenant.
            var usersToChangeOrgIdPath = new List<UserModel>();
            var newUsers = await _userService.GetAllAsync(u => model.UserIds.Contains(u.Id));
            foreach (var user in newUsers)
            {
                var i = !string.IsNullOrEmpty(user.OrganizationIdPath) ? user.OrganizationIdPath.IndexOf(id) : -1;
                if (i > -1 && !user.OrganizationIdPath.EndsWith(id))
                {
                    var orgIdPath = user.OrganizationIdPath.Substring(0, i + id.Length);
                    user.OrganizationIdPath = orgIdPath;
                    usersToChangeOrgIdPath.Add(user);
                }
            }

            // Current direct members who are missing from the new list, and whose path ends with
            // this tenant id, get an empty path. Example: members {u1, u2} and new list {u2, u3}:
            // only u1 can be blanked, and only if its path ends with the id.
            var oldUsers = await _tenantService.GetTenantUserModelsAsync(id, false);
            foreach (var user in oldUsers)
            {
                if (!model.UserIds.Contains(user.Id) && !string.IsNullOrEmpty(user.OrganizationIdPath) &&
                    user.OrganizationIdPath.EndsWith(id))
                {
                    user.OrganizationIdPath = string.Empty;
                    usersToChangeOrgIdPath.Add(user);
                }
            }
            
            try
            {
                // Both kinds of path change are saved in one batch before the membership is
                // replaced.
                if (usersToChangeOrgIdPath.Count > 0)
                {
                    await _userService.UpdateRangeAsync(usersToChangeOrgIdPath);
                }

                // The response is whatever SetTenantUsersAsync returns, not a separate re-read.
                IEnumerable<UserBizModel> tenantUsers = await _tenantService.SetTenantUsersAsync(id, model.UserIds);
                return Ok(tenantUsers.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        // DELETE: api/v1/organizations/{id}/users/{userId}
        // DELETE: api/v1/tenants/{id}/users/{userId}
        /// <summary>
        /// 删除指定租户下的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="userId">用户ID</param>
        [HttpDelete("{id}/users/{userId}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenantUser(string id, string userId)
        {
            // Unlike most actions here, this one also rejects ids made only of whitespace.
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(userId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenantUser", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            // A caller who is not a system admin cannot remove themselves. This check runs after
            // the existence check, so an unknown tenant still gives 404.
            if (!_isSysAdmin && _userId == userId)
            {
                return ErrorResult("5010", "You cannot remove yourself from the organization.");
            }

            var needUpdateUser = false;
            // If the user is unknown, no path is changed, but DeleteTenantUserAsync is still
            // called. A known user's path is blanked only when it ends with this tenant id.
            var user = await _userService.FindAsync(userId);
            if (user != null)
            {
                if (!string.IsNullOrEmpty(user.OrganizationIdPath) && user.OrganizationIdPath.EndsWith(id))
                {
                    user.OrganizationIdPath = string.Empty;
                    needUpdateUser = true;
                }
            }

            try
            {
                if (needUpdateUser)
                {
                    await _userService.UpdateAsync(user);
                }

                // The path change is saved first, then the membership is removed. Success carries
                // no body data.
                await _tenantService.DeleteTenantUserAsync(id, userId);
                return SuccessResult();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // GET: api/v1/organizations/{id}/non-org-users
        // GET: api/v1/tenants/{id}/non-tenant-users
        /// <summary>
        /// 获取不属于指定租户的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpGet]
        [Route("/api/v1/organizations/{id}/non-org-users")]
        [Route("/api/v1/tenants/{id}/non-tenant-users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> NonTenantUsers(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetNonTenantUsers", id);
            }

            // The tenant is loaded only to confirm it exists; the entity itself is not used
            // afterwards.
            var tenant = await _tenantService.FindAsync(id);
            if (tenant == null)
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // Users outside the tenant, as the service defines them, are returned sorted by
                // Username.
                var users = (await _tenantService.GetNonTenantUsersAsync(id)).OrderBy(u => u.Username).ToList();
                return Ok(users);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Tenant Users
        
        #region Tenant Roles
        // GET: api/v1/organizations/{id}/roles
        // GET: api/v1/tenants/{id}/roles
        /// <summary>
        /// 获取指定租户下的角色
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="includeSubTenantRoles">是否包含子租户的角色</param>
        [HttpGet("{id}/roles")]
        [Authorize]
        public async Task<IActionResult> GetAllTenantRoles(string id, [FromQuery] bool includeSubTenantRoles = false)
        {
            // Whitespace-only ids are rejected, matching the other role actions.
            if (string.IsNullOrWhiteSpace(id))
            {
                return InvalidParameterErrorResult();
            }

            // The action needs only [Authorize], so this inline rule is the scope check: system
            // admin, own tenant, or a sub-tenant of it.
            if (!_isSysAdmin && _tenantId != id && !await _tenantService.IsSubTenantAsync(_tenantId, id))
            {
                return NoPermissionErrorResult("GetTenantRoles", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // includeSubTenantRoles is passed to the service, and the roles are sorted by
                // Name.
                var roles = (await _tenantService.GetTenantRolesAsync(id, includeSubTenantRoles)).OrderBy(r => r.Name).ToList();
                return Ok(roles);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // POST: api/v1/organizations/{id}/roles
        // POST: api/v1/tenants/{id}/roles
        /// <summary>
        /// 添加角色到指定租户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="model">新建角色参数模型</param>
        [HttpPost("{id}/roles")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> AddTenantRoles(string id, [FromBody] NewRoleModel model)
        {
            // A missing body, or a role name that is null or whitespace, is rejected before any
            // other check.
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(model?.Name))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("AddTenantRoles", id);
            }

            // A reserved built-in name is reported as 2010 before the format check can report
            // 2009.
            if (Util.IsBuiltInRole(model.Name))
            {
                return ErrorResult("2010", "Cannot create built-in role '" + model.Name + "'.", new {roleName = model.Name});
            }

            if (!Util.IsValidRoleName(model.Name))
            {
                return ErrorResult("2009", "Invalid role name '" + model.Name + "' detected.", new {roleName = model.Name});
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            // Duplicates are looked for only among this tenant's own roles (false excludes
            // sub-tenant roles), comparing upper-cased names, so "Editor" and "EDITOR" clash.
            var roles = await _tenantService.GetTenantRolesAsync(id, false);
            if (roles.Any(r => r.Name.ToUpper() == model.Name.ToUpper()))
            {
                return ErrorResult("2001", "Role with name '" + model.Name + "' already exists.", new {id, roleName = model.Name});
            }

            try
            {
                // The single name is wrapped in an array. The created roles are mapped with
                // ToBizModel, so the response is a list even for one role.
                var tenantRoles = await _tenantService.AddTenantRolesAsync(id, new[] {model.Name});
                var roleModels = tenantRoles.Select(r => r.ToBizModel()).ToList();
                return Ok(roleModels);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // GET: api/v1/organizations/{id}/roles/{roleId}
        // GET: api/v1/tenants/{id}/roles/{roleId}
        /// <summary>
        /// 获取指定租户下的特定角色
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        [HttpGet("{id}/roles/{roleId}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantRole(string id, string roleId)
        {
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(roleId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantRole", id);
            }

            // HasTenantRoleAsync serves as the only existence check here; no separate tenant
            // lookup is made.
            var hasRole = await _tenantService.HasTenantRoleAsync(id, roleId);
            if (!hasRole)
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            try
            {
                var role = await _tenantService.GetTenantRoleAsync(id, roleId);
                return Ok(role);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // DELETE: api/v1/organizations/{id}/roles/{roleId}
        // DELETE: api/v1/tenants/{id}/roles/{roleId}
        /// <summary>
        /// 删除指定租户下的特定角色
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        [HttpDelete("{id}/roles/{roleId}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenantRole(string id, string roleId)
        {
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(roleId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenantRole", id);
            }

            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            // A null role covers both an unknown role and a role that belongs to another tenant,
            // and both give 404.
            var role = await _tenantService.GetTenantRoleAsync(id, roleId);
            if (role == null)
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            // Built-in roles are refused with 2003 before any deletion is tried.
            if (role.IsBuiltin)
            {
                return ErrorResult("2003", "Built-in role cannot be deleted.");
            }

            try
            {
                await _tenantService.DeleteTenantRoleAsync(id, roleId);
                return SuccessResult();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // GET: api/v1/organizations/{id}/roles/{roleId}/users
        // GET: api/v1/tenants/{id}/roles/{roleId}/users
        /// <summary>
        /// 获取指定租户的特定角色下的所有用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        [HttpGet("{id}/roles/{roleId}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantRoleUsers(string id, string roleId)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantRoleUsers", id);
            }

            // A missing tenant-role pair gives 404 before the user list is loaded.
            var hasRole = await _tenantService.HasTenantRoleAsync(id, roleId);
            if (!hasRole)
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            try
            {
                // The role's users are sorted by Username.
                var users = (await _tenantService.GetTenantRoleUsersAsync(id, roleId)).OrderBy(u => u.Username).ToList();
                return Ok(users);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // POST: api/v1/organizations/{id}/roles/{roleId}/users
        // POST: api/v1/tenants/{id}/roles/{roleId}/users
        /// <summary>
        /// 添加用户到指定租户的特定角色下
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        /// <param name="model">用户ID列表</param>
        [HttpPost("{id}/roles/{roleId}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> AddTenantRoleUsers(string id, string roleId, [FromBody] UserListModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId) || model?.UserIds == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("AddTenantRoleUsers", id);
            }

            var hasRole = await _tenantService.HasTenantRoleAsync(id, roleId);
            if (!hasRole)
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            // Unknown user ids fail the whole request with 1027, before any role membership is
            // compared.
            var invalidUserIds = await _userService.GetInvalidUserIdsAsync(model.UserIds);
            if (invalidUserIds.Any())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new {Ids = invalidUserIds.ToList()});
            }

            var tenantRoleUsers = await _tenantService.GetTenantRoleUsersAsync(id, roleId);
            // If any listed user already holds the role, the whole request is refused with 1010
            // and the overlapping ids. The Intersect query is lazy, so Any and ToList each
            // evaluate it.
            var intersectedUserIds = tenantRoleUsers.Select(u => u.Id).Intersect(model.UserIds);
            if (intersectedUserIds.Any())
            {
                return ErrorResult("1010", "User already exists in organization role.", new {Ids = intersectedUserIds.ToList()});
            }

            var usersToChangeOrgIdPath = new List<UserModel>();
            // Same path cut as in AddTenantUsers: each listed user's path ends at this tenant
            // afterwards if it already ran through it.
            var users = await _userService.GetAllAsync(u => model.UserIds.Contains(u.Id));
            foreach (var user in users)
            {
                var i = !string.IsNullOrEmpty(user.OrganizationIdPath) ? user.OrganizationIdPath.IndexOf(id) : -1;
                if (i > -1 && !user.OrganizationIdPath.EndsWith(id))
                {
                    var orgIdPath = user.OrganizationIdPath.Substring(0, i + id.Length);
                    user.OrganizationIdPath = orgIdPath;
                    usersToChangeOrgIdPath.Add(user);
                }
            }

            try
            {
                if (usersToChangeOrgIdPath.Count > 0)
                {
                    await _userService.UpdateRangeAsync(usersToChangeOrgIdPath);
                }

                // Paths are saved first, then the users are added to the role. The response is the
                // role's full user list after the addition.
                await _tenantService.AddTenantRoleUsersAsync(id, roleId, model.UserIds);

                IEnumerable<UserBizModel> roleUsers = await _tenantService.GetTenantRoleUsersAsync(id, roleId);
                return Ok(roleUsers.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // PUT: api/v1/organizations/{id}/roles/{roleId}/users
        // PUT: api/v1/tenants/{id}/roles/{roleId}/users
        /// <summary>
        /// 更新指定租户的特定角色下的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        /// <param name="model">用户ID列表</param>
        [HttpPut("{id}/roles/{roleId}/users")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantRoleUsers(string id, string roleId, [FromBody] UserListModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId) || model?.UserIds == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantRoleUsers", id);
            }

            var hasRole = await _tenantService.HasTenantRoleAsync(id, roleId);
            if (!hasRole)
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            var invalidUserIds = await _userService.GetInvalidUserIdsAsync(model.UserIds);
            if (invalidUserIds.Any())
            {
                return ErrorResult("1027", "Invalid user ids detected.", new {Ids = invalidUserIds.ToList()});
            }

            // Listed users get the same path cut. No path change is made for users dropped from
            // the role, unlike in UpdateTenantUsers.
            var usersToChangeOrgIdPath = new List<UserModel>();
            var users = await _userService.GetAllAsync(u => model.UserIds.Contains(u.Id));
            foreach (var user in users)
            {
                var i = !string.IsNullOrEmpty(user.OrganizationIdPath) ? user.OrganizationIdPath.IndexOf(id) : -1;
                if (i > -1 && !user.OrganizationIdPath.EndsWith(id))
                {
                    var orgIdPath = user.OrganizationIdPath.Substring(0, i + id.Length);
                    user.OrganizationIdPath = orgIdPath;
                    usersToChangeOrgIdPath.Add(user);
                }
            }

            try
            {
                if (usersToChangeOrgIdPath.Count > 0)
                {
                    await _userService.UpdateRangeAsync(usersToChangeOrgIdPath);
                }

                // The role's membership is replaced by the service, then re-read for the response.
                await _tenantService.UpdateTenantRoleUsersAsync(id, roleId, model.UserIds);

                IEnumerable<UserBizModel> roleUsers = await _tenantService.GetTenantRoleUsersAsync(id, roleId);
                return Ok(roleUsers.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // DELETE: api/v1/organizations/{id}/roles/{roleId}/users/{userId}
        // DELETE: api/v1/tenants/{id}/roles/{roleId}/users/{userId}
        /// <summary>
        /// 删除指定租户的特定角色下的用户
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        /// <param name="userId">用户ID</param>
        [HttpDelete("{id}/roles/{roleId}/users/{userId}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenantRoleUser(string id, string roleId, string userId)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId) || string.IsNullOrEmpty(userId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenantRoleUser", id);
            }

            // One call checks that the tenant, the role and the user's membership in it all exist.
            if (!await _tenantService.HasTenantRoleUserAsync(id, roleId, userId))
            {
                return ResourceNotFoundErrorResult(new {id, roleId, userId});
            }

            // The target tenant's orgAdmin role is looked up by name to get its id. A caller who
            // is not a system admin may leave other roles but cannot remove themselves from this
            // one.
            var role = await _tenantService.GetTenantRoleByNameAsync(id, RoleStorageConsts.RoleOrgAdminName);
            if (!_isSysAdmin && _userId == userId && role.Id == roleId)
            {
                return ErrorResult("5011", "You cannot remove yourself from the role 'orgAdmin'.");
            }

            try
            {
                // After removal, the user record is looked up and returned as the response.
                await _tenantService.DeleteTenantRoleUserAsync(id, roleId, userId);
                var user = await _userService.FindAsync(userId);
                return Ok(user);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Tenant Roles

        #region Tenant Permissions
        // GET: api/v1/organizations/{id}/roles/{roleId}/permissions
        // GET: api/v1/tenants/{id}/roles/{roleId}/permissions
        /// <summary>
        /// 获取指定租户的特定角色所关联的权限
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        [HttpGet("{id}/roles/{roleId}/permissions")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantRolePermissions(string id, string roleId)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantRolePermissions", id);
            }

            // An unknown tenant-role pair gives 404 before any permissions are read.
            if (!await _tenantService.HasTenantRoleAsync(id, roleId))
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            try
            {
                // Permissions are sorted by their Order value.
                var permissions = (await _tenantService.GetTenantRolePermissionsAsync(id, roleId)).OrderBy(p => p.Order).ToList();
                return Ok(permissions);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // PUT: api/v1/organizations/{id}/roles/{roleId}/permissions
        // PUT: api/v1/tenants/{id}/roles/{roleId}/permissions
        /// <summary>
        /// 更新指定租户的特定角色所关联的权限
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="roleId">角色ID</param>
        /// <param name="model">权限ID列表</param>
        [HttpPut("{id}/roles/{roleId}/permissions")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantRolePermissions(string id, string roleId, [FromBody] PermissionListModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(roleId) || model?.Permissions == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantRolePermissions", id);
            }

            if (!await _tenantService.HasTenantRoleAsync(id, roleId))
            {
                return ResourceNotFoundErrorResult(new {id, roleId});
            }

            // Unknown permission names fail with 2007 and are listed in the response.
            var invalidPermissions = await _permissionService.GetInvalidPermissionsAsync(model.Permissions);
            if (invalidPermissions.Any())
            {
                return ErrorResult("2007", "Invalid permissions detected.", new {Permissions = invalidPermissions.ToList()});
            }

            var role = await _tenantService.GetTenantRoleAsync(id, roleId);
            // The two user-management permissions, "assign-manage-user" and "manage-user", may be
            // granted only to roles named like the orgAdmin or admin role. Any other role
            // requesting either one gets 2007 naming both. All comparisons upper-case both sides,
            // so letter case does not matter.
            if (role.Name.ToUpper() != RoleStorageConsts.RoleOrgAdminName.ToUpper() &&
                role.Name.ToUpper() != RoleStorageConsts.RoleAdmin.Name.ToUpper())
            {
                if (model.Permissions.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() ||
                                               p.ToUpper() == "manage-user".ToUpper()))
                {
                    return ErrorResult("2007", "Invalid permissions detected.",
                        new {Permissions = new List<string> {"assign-manage-user", "manage-user"}});
                }
            }

            // The caller's tenant is read again directly from the claims, matching the claim type
            // ignoring case. It is null when the claim is absent.
            var tenantId = User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;
            if (tenantId == id)
            {
                // When the caller edits a role in its own tenant, the permissions being added or
                // removed (requested minus current, plus current minus requested) must not include
                // either user-management permission. Example: current {p, manage-user} and
                // requested {p, q} give changes {q, manage-user}, so the request is refused.
                var changedPerms = model.Permissions.Except(role.Permissions).Union(role.Permissions.Except(model.Permissions));
                if (changedPerms.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() ||
                                          p.ToUpper() == "manage-user".ToUpper()))
                {
                    return NoPermissionErrorResult("update permission", tenantId);
                }
            }

            // Outside the global tenant, the caller's own orgAdmin role must itself hold
            // "assign-manage-user" before any role in the request may list either user-management
            // permission. This looks at the requested list, not only at the changes.
            if (!Util.IsGlobalTenant(tenantId))
            {
                var orgAdminRole = await _tenantService.GetTenantRoleByNameAsync(tenantId, RoleStorageConsts.RoleOrgAdminName);
                var orgAdminPerms = await _tenantService.GetTenantRolePermissionsAsync(tenantId, orgAdminRole.Id);
                if (!orgAdminPerms.Any(r => r.Name.ToUpper() == "assign-manage-user".ToUpper()))
                {
                    if (model.Permissions.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() ||
                                                   p.ToUpper() == "manage-user".ToUpper()))
                    {
                        return NoPermissionErrorResult("update permission", tenantId);
                    }
                }
            }

            try
            {
                // The permissions are replaced, then re-read sorted by Order, so the response
                // shows the stored state.
                await _tenantService.UpdateTenantRolePermissionsAsync(id, roleId, model.Permissions);

                var permissions = (await _tenantService.GetTenantRolePermissionsAsync(id, roleId)).OrderBy(p => p.Order).ToList();
                return Ok(permissions);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // GET: api/v1/organizations/{id}/permissions
        // GET: api/v1/tenants/{id}/permissions
        /// <summary>
        /// 获取指定租户所关联的权限
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpGet("{id}/permissions")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantPermissions(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantRolePermissions", id);
            }

            // Tenant-wide permissions live in two places. The global tenant uses the Everyone role
            // through the role service. Any other tenant uses a tenant role whose id equals the
            // tenant id, which is why existence is checked with HasTenantRoleAsync(id, id).
            var isGlobalOrg = Util.IsGlobalTenant(id);
            if (!isGlobalOrg && !await _tenantService.HasTenantRoleAsync(id, id))
            {
                return ResourceNotFoundErrorResult(new {id, roleId = id});
            }

            try
            {
                // Both branches sort by Order, so the response has the same shape for global and
                // regular tenants.
                var permissions = isGlobalOrg
                    ? (await _roleService.GetRolePermissionsAsync(RoleStorageConsts.RoleEveryone.Id)).OrderBy(p => p.Order).ToList()
                    : (await _tenantService.GetTenantRolePermissionsAsync(id, id)).OrderBy(p => p.Order).ToList();
                return Ok(permissions);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // PUT: api/v1/organizations/{id}/permissions
        // PUT: api/v1/tenants/{id}/permissions
        /// <summary>
        /// 更新指定租户所关联的权限
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="model">权限ID列表</param>
        [HttpPut("{id}/permissions")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantPermissions(string id, [FromBody] PermissionListModel model)
        {
            if (string.IsNullOrEmpty(id) || model?.Permissions == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantRolePermissions", id);
            }

            var isGlobal = Util.IsGlobalTenant(id);
            // As in GetTenantPermissions, a regular tenant must have a role whose id equals its
            // own id; the global tenant skips this check.
            if (!isGlobal && !await _tenantService.HasTenantRoleAsync(id, id))
            {
                return ResourceNotFoundErrorResult(new {id, roleId = id});
            }

            // An empty permission list skips all checks and is passed on, which clears the
            // tenant-wide permissions.
            if (!model.Permissions.IsNullOrEmpty())
            {
                var invalidPermissions = await _permissionService.GetInvalidPermissionsAsync(model.Permissions);
                if (!invalidPermissions.IsNullOrEmpty())
                {
                    return ErrorResult("2007", "Invalid permissions detected.",
                        new {Permissions = invalidPermissions.ToList()});
                }

                // At the tenant-wide level the two user-management permissions are always refused
                // with 2007, whichever tenant is targeted.
                if (model.Permissions.Any(p => p.ToUpper() == "assign-manage-user".ToUpper() ||
                                               p.ToUpper() == "manage-user".ToUpper()))
                {
                    return ErrorResult("2007", "Invalid permissions detected.",
                        new {Permissions = new List<string> {"assign-manage-user", "manage-user"}});
                }
            }

            try
            {
                // The global tenant updates the Everyone role; any other tenant updates its role
                // whose id equals the tenant id. Each branch re-reads the result sorted by Order.
                if (isGlobal)
                {
                    await _roleService.UpdateRolePermissionsAsync(RoleStorageConsts.RoleEveryone.Id, model.Permissions);
                    var permissions = (await _roleService.GetRolePermissionsAsync(RoleStorageConsts.RoleEveryone.Id)).OrderBy(p => p.Order)
                        .ToList();
                    return Ok(permissions);
                }
                else
                {
                    await _tenantService.UpdateTenantRolePermissionsAsync(id, id, model.Permissions);
                    var permissions = (await _tenantService.GetTenantRolePermissionsAsync(id, id)).OrderBy(p => p.Order).ToList();
                    return Ok(permissions);
                }
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Tenant Permissions

        #region Tenant Props
        // GET: api/v1/organizations/props
        // GET: api/v1/tenants/props
        /// <summary>
        /// 获取所有组织属性
        /// </summary>
        [HttpGet("props")]
        [Authorize]
        public async Task<IActionResult> GetAllTenantProps(bool includeBuiltInProps = false)
        {
            // Any signed-in caller may list property definitions. includeBuiltInProps is bound
            // from the query string and defaults to false.
            IEnumerable<TenantPropModel> tenantProps = await _tenantService.GetAllTenantPropsAsync(includeBuiltInProps);
            return Ok(tenantProps.ToList());
        }

        // POST: api/v1/organizations/props
        // POST: api/v1/tenants/props
        /// <summary>
        /// 添加组织属性
        /// </summary>
        /// <param name="model">新建组织属性参数模型</param>
        [HttpPost("props")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> AddTenantProperty([FromBody] TenantPropInfoModel model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            // The name is trimmed before the emptiness, reserved-name and duplicate checks, so "
            // Region " is checked as "Region".
            var name = model.Name?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                return ErrorResult("5003", "Tenant property name can not be empty.");
            }

            // Built-in property names are reserved in any letter case and give 5005.
            if (Consts.BuiltInTenantProps.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("5005", "The tenant property with name '" + name + "' is reserved.", new {propName = name});
            }

            // A name already in use gives 5004. This is checked only after the reserved-name check
            // has passed.
            var orgPropWithNameExists = await _tenantService.TenantPropWithNameExistsAsync(name);
            if (orgPropWithNameExists)
            {
                return ErrorResult("5004", "Tenant property with name '" + name + "' already exists.", new {propName = name});
            }


            try
            {
                var orgProp = await _tenantService.AddTenantPropAsync(model);
                return Ok(orgProp);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // PUT: api/v1/organizations/props/{orgPropId}
        // PUT: api/v1/tenants/props/{orgPropId}
        /// <summary>
        /// 更新组织属性
        /// </summary>
        /// <param name="orgPropId">组织属性ID</param>
        /// <param name="model">组织属性参数模型</param>
        [HttpPut("props/{orgPropId}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> UpdateTenantProperty(string orgPropId, [FromBody] TenantPropInfoModel model)
        {
            if (string.IsNullOrEmpty(orgPropId) || model == null)
            {
                return InvalidParameterErrorResult();
            }

            // Existence is checked first, so an unknown id gives 404 even when the new name is
            // also invalid.
            var orgProp = await _tenantService.FindTenantPropAsync(orgPropId);
            if (orgProp == null)
            {
                return ResourceNotFoundErrorResult(new {orgPropId});
            }

            var name = model.Name?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                return ErrorResult("5003", "Tenant property name can not be empty.");
            }

            if (Consts.BuiltInTenantProps.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("5005", "The tenant property with name '" + name + "' is reserved.", new {propName = name});
            }

            // Uniqueness is checked only when the name really changes, ignoring case. Keeping the
            // name, or changing only its letter case, does not clash with the property itself.
            if (!orgProp.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && await _tenantService.TenantPropWithNameExistsAsync(name))
            {
                return ErrorResult("5004", "Tenant property with name '" + name + "' already exists.", new {propName = name});
            }

            try
            {
                var updated = await _tenantService.UpdateTenantPropAsync(orgProp.Id, model);
                // Only selected fields of the updated property go into the response, as an
                // anonymous object.
                return Ok(new
                {
                    updated.Id,
                    updated.Name,
                    updated.Description,
                    updated.ValueType,
                    updated.Multivalued,
                    updated.Required,
                });
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // DELETE: api/v1/organizations/props/{orgPropId}
        // DELETE: api/v1/tenants/props/{orgPropId}
        /// <summary>
        /// 删除组织属性
        /// </summary>
        /// <param name="orgPropId">组织属性ID</param>
        [HttpDelete("props/{orgPropId}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> DeleteTenantProperty(string orgPropId)
        {
            if (string.IsNullOrEmpty(orgPropId))
            {
                return InvalidParameterErrorResult();
            }

            var tenantProp = await _tenantService.FindTenantPropAsync(orgPropId);
            if (tenantProp == null)
            {
                return ResourceNotFoundErrorResult(new {orgPropId});
            }

            try
            {
                // The entity loaded before deletion is returned as the response.
                await _tenantService.DeleteTenantPropAsync(tenantProp);
                return Ok(tenantProp);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Tenant Props

        #region Move Tenant
        // POST: api/v1/organizations/{id}/move
        // POST: api/v1/tenants/{id}/move
        /// <summary>
        /// 移动组织
        /// </summary>
        /// <param name="id">组织Id</param>
        /// <param name="model">Move model.</param>
        [HttpPost("{id}/move")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> MoveTenant(string id, [FromBody] MoveTenantModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return InvalidParameterErrorResult();
            }

            // Only system admins, or callers whose tenant has the target as a sub-tenant, may move
            // it. Unlike IsNotOrgAdmin, the caller's own tenant does not pass just because it
            // equals the target.
            if (!_isSysAdmin && !await _tenantService.IsSubTenantAsync(_tenantId, id))
            {
                return NoPermissionErrorResult("MoveTenant", id);
            }

            try
            {
                // Offset is passed unchanged. This action does no separate existence check; any
                // service failure becomes an error result.
                await _tenantService.MoveTenantAsync(id, model.Offset);
                return SuccessResult();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        #endregion // Move Tenant

        #region Tenant Settings
        // GET: api/v1/organizations/{id}/settings
        // GET: api/v1/tenants/{id}/settings
        /// <summary>
        /// 获取指定租户的所有配置
        /// </summary>
        /// <param name="id">租户ID</param>
        [HttpGet("{id}/settings")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantSettings(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantSettings", id);
            }

            // Existence is checked after access, as in the other read actions with a tenant id.
            if (!await _tenantService.ExistsAsync(id))
            {
                return ResourceNotFoundErrorResult(new {id});
            }

            try
            {
                // The service result is materialized as a list for the response.
                var settings = await _tenantService.GetTenantSettingsAsync(id);
                return Ok(settings.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        // GET: api/v1/organizations/{id}/settings/{pluginKey}
        // GET: api/v1/tenants/{id}/settings/{pluginKey}
        /// <summary>
        /// 获取指定租户的特定插件的配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">配置插件</param>
        [HttpGet("{id}/settings/{pluginKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantPluginSettings(string id, string pluginKey)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantPluginSettings", id);
            }

            try
            {
                // No separate existence check is made here; the service handles an unknown tenant
                // or plugin key.
                var pluginSettings = await _tenantService.GetTenantPluginSettingsAsync(id, pluginKey);
                // The settings are returned as a key-to-value map. ToDictionary throws on a
                // duplicate key, and the catch turns that into an error result.
                return Ok(pluginSettings.ToDictionary(s => s.Key, s => s.Value));
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // GET: api/v1/organizations/{id}/settings/{pluginKey}/{groupKey}
        // GET: api/v1/tenants/{id}/settings/{pluginKey}/{groupKey}
        /// <summary>
        /// 获取指定租户的特定插件的特定的配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">配置插件</param>
        /// <param name="groupKey">配置键</param>
        [HttpGet("{id}/settings/{pluginKey}/{groupKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> GetTenantSetting(string id, string pluginKey, string groupKey)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey) || string.IsNullOrEmpty(groupKey))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("GetTenantSetting", id);
            }

            try
            {
                // The single setting is returned exactly as the service gives it.
                var setting = await _tenantService.GetTenantSettingAsync(id, pluginKey, groupKey);
                return Ok(setting);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // PUT: api/v1/organizations/{id}/settings/{pluginKey}
        // PUT: api/v1/tenants/{id}/settings/{pluginKey}
        /// <summary>
        /// 更新指定租户指定插件下的配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">插件Key</param>
        /// <param name="model">更新指定租户指定插件下的配置相关参数模型</param>
        [HttpPut("{id}/settings/{pluginKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantPluginSettings(string id, string pluginKey, [FromBody] UpdateTenantPluginSettingsModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey) || model == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantPluginSettings", id);
            }

            try
            {
                // The whole settings payload for the plugin goes to the service in one call, and
                // the service's result is returned as a list.
                var settings = await _tenantService.UpdateTenantPluginSettingsAsync(id, pluginKey, model.Settings);
                return Ok(settings.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // PUT: api/v1/organizations/{id}/settings/{pluginKey}/{groupKey}
        // PUT: api/v1/tenants/{id}/settings/{pluginKey}/{groupKey}
        /// <summary>
        /// 更新指定租户指定插件下的指定配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">插件Key</param>
        /// <param name="groupKey">组Key</param>
        /// <param name="model">更新指定租户指定插件下的指定配置相关参数模型</param>
        [HttpPut("{id}/settings/{pluginKey}/{groupKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> UpdateTenantSetting(string id, string pluginKey, string groupKey, [FromBody] UpdateTenantSettingModel model)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey) || string.IsNullOrEmpty(groupKey) || model == null)
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("UpdateTenantSetting", id);
            }

            try
            {
                // The call adds the setting when it is absent and updates it otherwise, so a PUT
                // here can create a setting.
                var setting = await _tenantService.AddOrUpdateTenantSettingAsync(id, pluginKey, groupKey, model.Setting);
                return Ok(setting);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // DELETE: api/v1/organizations/{id}/settings/{pluginKey}
        // DELETE: api/v1/tenants/{id}/settings/{pluginKey}
        /// <summary>
        /// 删除指定租户指定插件下的配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">插件Key</param>
        [HttpDelete("{id}/settings/{pluginKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenantPluginSettings(string id, string pluginKey)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenantPluginSettings", id);
            }

            try
            {
                // The settings the service returns for the plugin after deletion are sent back as
                // a list.
                var settings = await _tenantService.DeleteTenantPluginSettingsAsync(id, pluginKey);
                return Ok(settings.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
        
        // DELETE: api/v1/organizations/{id}/settings/{pluginKey}/{groupKey}
        // DELETE: api/v1/tenants/{id}/settings/{pluginKey}/{groupKey}
        /// <summary>
        /// 删除指定租户指定插件下的指定配置
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <param name="pluginKey">插件Key</param>
        /// <param name="groupKey">组Key</param>
        [HttpDelete("{id}/settings/{pluginKey}/{groupKey}")]
        [Authorize(Policy = "OrgAdmin")]
        public async Task<IActionResult> DeleteTenantSetting(string id, string pluginKey, string groupKey)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pluginKey) || string.IsNullOrEmpty(groupKey))
            {
                return InvalidParameterErrorResult();
            }

            if (await IsNotOrgAdmin(id))
            {
                return NoPermissionErrorResult("DeleteTenantSetting", id);
            }

            try
            {
                // The setting the service returns for this deletion is sent back as is.
                var setting = await _tenantService.DeleteTenantSettingAsync(id, pluginKey, groupKey);
                return Ok(setting);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        #endregion // Tenant Settings
    }
}
