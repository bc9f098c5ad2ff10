/*
 * Serves the HTTP API for administering identity users and for a signed-in user's own account,
 * organizations and session tenant. Admin actions pass a shared chain: a role check
 * (HasManageUserPermission), an organization-scope check (GetFullIdPath with IsWithinIdPath
 * against the caller's tenant$idpath claim), then validators that return the first ErrorMessage
 * found or null. Import reads a spreadsheet row by row through CheckUserInfoAsync and keeps the
 * rejected rows, annotated, in a temporary store. Export writes the same column layout, so files
 * round-trip. Self-service actions identify the caller only through claims such as userid, sub,
 * idp and tenant$Id.
 */
using GrapeCity.Documents.Spread;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Error;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Services.License;
using GrapeCity.Enterprise.Identity.Utility;
using IdentityServer4.Events;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Base path is api/v1/users. Actions whose route starts with '/' replace it. Several actions
    /// carry two routes (organizations/tenants, default-org/default-tenant,
    /// switch-organization/switch-tenant), so both spellings reach the same code.
    /// </summary>
    [Route("api/v1/users")]
    public class UserController : NoCacheControllerBase
    {
        /// <summary>
        /// Passed to LicenseManager.SetLicense at the start of every action that builds a workbook
        /// (import, export, template), before any Workbook is created.
        /// </summary>
        private const string SPREAD_LICENSE = "<SPREAD_LICENSE_KEY>";
        /// <summary>
        /// MIME type of .xlsx workbooks, used for every spreadsheet download in this controller.
        /// </summary>
        private const string SPREAD_CONTENTTYPE = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        private readonly IUserManagementService _userService;
        private readonly ITokenModelService _tokenModelService;
        private readonly IRoleManagementService _roleService;
        private readonly IUserRoleManagementService _userRoleService;
        private readonly IUserGroupManagementService _userGroupService;
        private readonly ICustomizePropertyManagementService _propService;
        private readonly IUserPropertyManagementService _userPropService;
        private readonly ILoginLogManagementService _loginLogService;
        private readonly IPasswordResettingSecurityTokenService _prsts;
        private readonly ISystemConfigManagementService _sysConfigService;
        private readonly IClaimMappingManagementService _claimMappingService;
        private readonly ITenantManagementService _tenantService;
        private readonly ISecurityProviderLoadService _splService;
        private readonly IExternalUserManagementService _extUserService;
        private readonly IExternalUserTokenManagementService _eutmService;
        private readonly IUserAvatarManagementService _userAvatarService;
        private readonly ILicenseInfoService _licenseService;

        private readonly IStringLocalizer<UserController> _localizer;
        private readonly ILogger<UserController> _logger;

        /// <summary>
        /// Positional layout of the user spreadsheet: index 0 is Id and index 10 is Enabled.
        /// CheckUserInfoAsync reads cells in exactly this order and ExportAllUsers writes them in
        /// it, so reordering or inserting a column must change all of them together. Each name is
        /// also the localizer key for its header text, and name + "Desp" is the key for the
        /// header's cell comment.
        /// </summary>
        private readonly IList<string> TemplateColumns = new List<string>
        {
            "Id", "UserName", "FirstName", "LastName", "FullName", "Email",
            "Mobile", "Password", "Provider", "Roles", "Enabled"
        };

        /// <summary>
        /// Shared instances that several actions hand to ErrorResult. Changing their fields would
        /// affect every later response.
        /// </summary>
        private readonly ErrorMessage _userNotFound = new ErrorMessage { Code = "1009", Message = "User not found." };
        private readonly ErrorMessage _userAlreadyExists = new ErrorMessage { Code = "1010", Message = "User already exists." };

        /// <summary>
        /// Only stores the injected services. _eutmService and _licenseService are used only when
        /// their dependencies are handed to AccountHelper in SwitchOrganization.
        /// </summary>
        public UserController(IUserManagementService userService,
            ITokenModelService tokenModelService,
            IUserRoleManagementService userRoleService,
            IRoleManagementService roleService,
            IUserGroupManagementService userGroupService,
            ICustomizePropertyManagementService propService,
            IUserPropertyManagementService userPropService,
            ILoginLogManagementService loginLogService,
            IPasswordResettingSecurityTokenService prsts,
            ISystemConfigManagementService sysConfigService,
            IClaimMappingManagementService claimMappingService,
            ITenantManagementService tenantService,
            ISecurityProviderLoadService splService,
            IExternalUserManagementService extUserService,
            IExternalUserTokenManagementService eutmService,
            IUserAvatarManagementService userAvatarService,
            ILicenseInfoService licenseService,
            IStringLocalizer<UserController> localizer,
            ILogger<UserController> logger)
        {
            _userService = userService;
            _tokenModelService = tokenModelService;
            _roleService = roleService;
            _userRoleService = userRoleService;
            _userGroupService = userGroupService;
            _propService = propService;
            _userPropService = userPropService;
            _loginLogService = loginLogService;
            _prsts = prsts;
            _sysConfigService = sysConfigService;
            _claimMappingService = claimMappingService;
            _tenantService = tenantService;
            _splService = splService;
            _extUserService = extUserService;
            _eutmService = eutmService;
            _userAvatarService = userAvatarService;
            _licenseService = licenseService;
            _localizer = localizer;
            _logger = logger;
        }

        /// <summary>
        /// Count mode short-circuits. It returns the parameterless CountAsync total with no paging
        /// validation or search filtering. It echoes X-Search-Type so the client can tell which
        /// response shape it received.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpGet]
        public async Task<IActionResult> GetUsers(SearchModel model)
        {
            if (SearchType.Count.Equals(model.SearchType))
            {
                Request.HttpContext.Response.Headers.Add("X-Search-Type", SearchType.Count.ToString());
                var count = await _userService.CountAsync();
                return Ok(count);
            }
            else
            {
                return await GetAllUsers(model);
            }
        }

        /// <summary>
        /// Paging is opt-in. When Paging is true, both PageSize and PageNumber must be present,
        /// otherwise error 1001 is returned before any query runs. The page headers are added only
        /// in paging mode.
        /// </summary>
        private async Task<IActionResult> GetAllUsers(SearchModel model)
        {
            if (model.Paging.HasValue && model.Paging.Value)
            {
                if (!model.PageSize.HasValue || !model.PageNumber.HasValue)
                {
                    return ErrorResult("1001", "Invalid PageSize or PageNumber");
                }
            }
            var result = await _userService.SearchBizModelsAsync(model);
            if (model.Paging.HasValue && model.Paging.Value)
            {
                Request.HttpContext.Response.Headers.Add("X-Page-Size", result.PageSize.ToString());
                Request.HttpContext.Response.Headers.Add("X-Page-Number", result.PageNumber.ToString());
                Request.HttpContext.Response.Headers.Add("X-Total-Count", result.Total.ToString());
            }
            // These header values are taken from the service result rather than from the incoming
            // model, so they reflect what the search reports it applied.
            Request.HttpContext.Response.Headers.Add("X-Search-Text", result.SearchText);
            Request.HttpContext.Response.Headers.Add("X-OrderBy", result.OrderBy);
            Request.HttpContext.Response.Headers.Add("X-Order-Type", result.OrderType.ToString());
            Request.HttpContext.Response.Headers.Add("X-Search-Type", result.SearchType.ToString());
            return Ok(result);
        }

        /// <summary>
        /// Uses the same paging rule as GetAllUsers. The search is restricted by a predicate to
        /// users whose ProviderId is "local", and it sets none of the X- metadata headers.
        /// </summary>
        [Route("/api/v1/localusers")]
        [Authorize(Policy = "AdminOnly")]
        [HttpGet]
        public async Task<IActionResult> GetLocalUsers(SearchModel model)
        {
            if (model.Paging.HasValue && model.Paging.Value)
            {
                if (!model.PageSize.HasValue || !model.PageNumber.HasValue)
                {
                    return ErrorResult("1001", "Invalid PageSize or PageNumber");
                }
            }
            var result = await _userService.SearchBizModelsAsync(model, u => u.ProviderId == "local");
            return Ok(result);
        }

        /// <summary>
        /// Returns the business view of one user, or the shared 1009 error when the id matches
        /// nothing.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("{id}")]
        public async Task<IActionResult> GetUser(string id)
        {
            if (string.IsNullOrEmpty(id)) return InvalidParameterErrorResult();

            var user = await _userService.FindBizModelAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            return Ok(new SingleModelResponse<UserBizModel> { Model = user });
        }

        /// <summary>
        /// Validates a user about to be created and returns the first problem found, or null when
        /// every check passes. Only one error is reported, so the order is visible to clients:
        /// required fields, email format, password policy, id uniqueness, per-provider username,
        /// email and mobile uniqueness, tenant existence, organization path, roles, then custom
        /// properties. It also mutates the model: a missing Id becomes a new GUID and a null
        /// Provider becomes "local".
        /// </summary>
        private async Task<ErrorMessage> CheckNewUserModelAsync(UserViewModel model)
        {
            if (string.IsNullOrEmpty(model.Username))
            {
                return new ErrorMessage("1002", "User name can not be empty.");
            }
            if (string.IsNullOrEmpty(model.Email))
            {
                return new ErrorMessage("1003", "User email can not be empty.");
            }
            if (!Util.IsValidEmailAddress(model.Email))
            {
                return new ErrorMessage("1025", "Invalid email address");
            }
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            // Unlike UpdateUser, the password is always checked here. A new user therefore needs a
            // password that satisfies the configured policy.
            if (!PasswordHasher.IsValidPassword(model.Password, securitySettings.PasswordPolicy))
            {
                return new ErrorMessage("1004", "The password should contain both letters and numbers, and the length should between 6 and 24.");
            }
            if (string.IsNullOrEmpty(model.Id))
            {
                model.Id = Guid.NewGuid().ToString();
            }
            else
            {
                var user = await _userService.FindAsync(model.Id);
                if (user != null)
                {
                    return _userAlreadyExists;
                }
            }
            // Uniqueness below is scoped to the provider, so the same user name or email may exist
            // once for "local" and once for each other provider.
            model.Provider ??= "local";
            var userByUsername = await _userService.FindByNameAsync(model.Username, model.Provider);
            if (userByUsername != null)
            {
                return new ErrorMessage("1005", "User name already exists.");
            }

            var userByEmail = await _userService.FindByEmailAsync(model.Email, model.Provider);
            if (userByEmail != null)
            {
                return new ErrorMessage("1006", "User email already exists.");
            }

            // Mobile is optional. A blank or whitespace value skips the uniqueness lookup
            // entirely.
            if (!string.IsNullOrWhiteSpace(model.Mobile) && await _userService.FindByMobileAsync(model.Mobile, model.Provider) != null)
            {
                return new ErrorMessage("1024", "User mobile number already exists.");
            }

            // The global tenant needs no lookup; any other TenantId must exist.
            if (!Util.IsGlobalTenant(model.TenantId) && !await _tenantService.ExistsAsync(model.TenantId))
            {
                return new ErrorMessage("5006", "The specified tenant does not exist.", new { TenantId = model.TenantId });
            }

            var error = CheckUserModelOrganizationIdPath(model);
            if (error != null)
            {
                return error;
            }

            error = await CheckUserRolesAsync(model.TenantId, model.Roles);
            if (error != null)
            {
                return error;
            }

            error = await CheckCustomizePropertiesAsync(model.CustomizePropertyInfo);
            if (error != null)
            {
                return error;
            }

            return null;
        }

        /// <summary>
        /// A null dictionary means no properties were supplied, and it passes. Keys match property
        /// definitions case-insensitively. Values are restricted only when the definition has
        /// AvailableValues and the input list is non-empty, and empty strings in the input are
        /// skipped. Example: definition Dept with values A and B, and input dept = [A, "", C]. The
        /// key resolves to Dept, "" is skipped, and C fails with error 1012.
        /// </summary>
        private async Task<ErrorMessage> CheckCustomizePropertiesAsync(Dictionary<string, IEnumerable<string>> customizePropertyInfo)
        {
            if (customizePropertyInfo != null)
            {
                // Definitions are loaded once and reused for every key in the loop.
                var allProps = (await _propService.GetAllBizModelsAsync()).ToList();
                foreach (var item in customizePropertyInfo)
                {
                    var property = allProps.FirstOrDefault(p => p.Name.ToUpper() == item.Key.ToUpper());
                    if (property == null)
                    {
                        return new ErrorMessage
                        {
                            Code = "1011",
                            Message = $"Extend property '{item.Key}' not found.",
                            Context = new { ExtPropertyKey = item.Key }
                        };
                    }
                    if (!property.AvailableValues.IsNullOrEmpty() && !item.Value.IsNullOrEmpty())
                    {
                        var errorValue = item.Value.Where(v => !string.IsNullOrEmpty(v))
                            .FirstOrDefault(v => !property.AvailableValues.Contains(v));
                        if (errorValue != null)
                        {
                            return new ErrorMessage
                            {
                                Code = "1012",
                                Message = $"Value '{errorValue}' is invalid for custom property '{item.Key}'.",
                                Context = new { ExtPropertyKey = item.Key, Values = item.Value }
                            };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A user holding the administrator role (name compared case-insensitively) must have a
        /// global organization path. Other roles leave the path unconstrained.
        /// </summary>
        private ErrorMessage CheckUserModelOrganizationIdPath(UserViewModel model)
        {
            var isSystemAdmin = model.Roles.Any(r => r.ToUpper() == RoleStorageConsts.RoleAdmin.Name.ToUpper());
            if (isSystemAdmin && !Util.IsGlobalTenant(model.OrganizationIdPath))
            {
                return new ErrorMessage
                {
                    Code = "1039",
                    Message = "the organizationIdPath of system Administrators should always keep the value as empty string."
                };
            }
            return null;
        }

        /// <summary>
        /// Null or empty role lists pass. A global tenant id is passed as null, so the lookup
        /// checks against global roles. Only the first offending role is reported, and it is placed
        /// in Context under the name Role, which CheckUserInfoAsync reads back by that exact name.
        /// </summary>
        private async Task<ErrorMessage> CheckUserRolesAsync(string tenantId, IEnumerable<string> roles)
        {
            if (!roles.IsNullOrEmpty())
            {
                var nonTenantRoles = await _tenantService.GetNonTenantRolesAsync(Util.IsGlobalTenant(tenantId) ? null : tenantId, roles);
                if (nonTenantRoles.Any())
                {
                    var invalidRole = nonTenantRoles.First();
                    return new ErrorMessage
                    {
                        Code = "1007",
                        Message = _localizer["UC_ImportUser_RoleNotExist", invalidRole],
                        Context = new { Role = invalidRole }
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the caller may manage users, and a ready-to-return error otherwise.
        /// Holders of the administrator role always pass; everyone else needs a role claim whose
        /// value is manage-user. Claim types compare case-insensitively but values compare exactly.
        /// The userId argument only feeds the error text, so the decision depends solely on the
        /// caller.
        /// </summary>
        private JsonResult HasManageUserPermission(string userId)
        {
            var roles = HttpContext.User.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value);
            if (roles.Contains(RoleStorageConsts.RoleAdmin.Name))
            {
                return null;
            }
            if (!roles.Contains("manage-user"))
            {
                return NoPermissionErrorResult("manage user", userId);
            }
            return null;
        }

        /// <summary>
        /// Result of GetFullIdPath. It holds either a resolved organization path (null for the
        /// global tenant) or an error result that the action returns directly.
        /// </summary>
        public class OrganizationFixedModel
        {
            public string? OrganizationIdPath { get; set; }
            public JsonResult? ErrorMessage { get; set; }
        }

        /// <summary>
        /// Accepts a tenant id or a slash-separated id path and checks that the caller may act
        /// inside it. The global tenant is allowed only for administrators and yields a null path.
        /// Otherwise the last segment is taken as the tenant id (for example /root/dept/team gives
        /// team) and its full path is fetched. Administrators pass; anyone else needs that path to
        /// lie inside their own tenant$idpath claim.
        /// </summary>
        private async Task<OrganizationFixedModel> GetFullIdPath(string managerIdOrIdPath)
        {
            if (Util.IsGlobalTenant(managerIdOrIdPath))
            {
                var isSystemAdmin = HttpContext.User.Claims.Any(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)
                    && c.Value == RoleStorageConsts.RoleAdmin.Name);
                return new()
                {
                    OrganizationIdPath = null,
                    ErrorMessage = isSystemAdmin ? null : NoPermissionErrorResult("manage user", managerIdOrIdPath),
                };
            }

            // RemoveEmptyEntries tolerates leading, trailing and doubled slashes. An input made
            // only of slashes yields an empty id.
            var revisedManagerIdOrIdPath = managerIdOrIdPath.Split("/", StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
            var curTenantIdPath = HttpContext.User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$idpath", StringComparison.OrdinalIgnoreCase))?.Value;
            var curUserRoles = HttpContext.User.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value);
            var fullIdPath = await _tenantService.GetIdPathByIdAsync(revisedManagerIdOrIdPath);
            var orgFixedModel = new OrganizationFixedModel()
            {
                OrganizationIdPath = fullIdPath,
                ErrorMessage = null,
            };
            if (curUserRoles.Contains(RoleStorageConsts.RoleAdmin.Name))
            {
                // No need to check for system administrator.
                return orgFixedModel;
            }
            else
            {
                // A missing tenant path or a missing tenant$idpath claim makes IsWithinIdPath
                // return false, so non-administrators are refused in those cases.
                if (!IsWithinIdPath(fullIdPath, curTenantIdPath))
                {
                    orgFixedModel.ErrorMessage = NoPermissionErrorResult("manage user", managerIdOrIdPath);
                    return orgFixedModel;
                }
                return orgFixedModel;
            }
        }

        /// <summary>
        /// Compares paths by whole segments, so /a/bc is not treated as inside /a/b as a plain
        /// string prefix test would. Example: base /a/b and path /a/b/c give [a,b] and [a,b,c]; the
        /// first two segments match, so the result is true. Empty input on either side, or a base
        /// with no segments, gives false. The comparison is ordinal and case-sensitive.
        /// </summary>
        private static bool IsWithinIdPath(string? idPath, string? baseIdPath)
        {
            if (string.IsNullOrEmpty(idPath) || string.IsNullOrEmpty(baseIdPath)) return false;
            var baseSegments = baseIdPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var segments = idPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            return baseSegments.Length > 0 && segments.Length >= baseSegments.Length
                && baseSegments.SequenceEqual(segments.Take(baseSegments.Length), StringComparer.Ordinal);
        }

        /// <summary>
        /// Creates one user. Manage-user permission is checked first, then the organization scope
        /// of ManagerId, then CheckNewUserModelAsync. ManagerId, not any path sent in the body,
        /// decides the stored OrganizationIdPath.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpPost]
        public async Task<IActionResult> AddUser([FromBody] UserPostViewModel model)
        {
            if (model == null) return InvalidParameterErrorResult();

            var userModel = model.ToUserModel();
            var checkR = HasManageUserPermission(userModel.Id);
            if (checkR != null)
                return checkR;

            var orgFixedModel = await GetFullIdPath(model.ManagerId);
            if (orgFixedModel.ErrorMessage != null)
                return orgFixedModel.ErrorMessage;

            // Overwrites whatever path came from ToUserModel. The stored path is therefore the
            // resolved full path of ManagerId, or null for the global tenant.
            userModel.OrganizationIdPath = orgFixedModel.OrganizationIdPath;

            var v = await CheckNewUserModelAsync(userModel);
            if (v != null)
            {
                return ErrorResult(v);
            }
            try
            {
                var user = await _userService.AddUserAsync(userModel);
                // When the manager tenant is neither global nor the user's own TenantId, the new
                // user is also added as a member of the manager tenant.
                if (!Util.IsGlobalTenant(model.ManagerId) && model.ManagerId != userModel.TenantId)
                {
                    await _tenantService.AddTenantUsersAsync(model.ManagerId, new List<string> { userModel.Id });
                }

                return Ok(new SingleModelResponse<UserBizModel> { Model = await _userService.FindBizModelAsync(user.Id) });
            }
            catch
            {
                // Any failure while saving is reported as the same generic 1013 error, including a
                // failure in the membership step that follows the add.
                return ErrorResult("1013", "Save data to database failed.");
            }
        }

        /// <summary>
        /// Updates the user named by the route id, which must equal the body Id. With
        /// ignoreRoles=true, the tenant membership checks and role validation are skipped, and the
        /// UpdateUserAsync overload that takes no tenant and roles is called.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateUser(string id, [FromBody] UserPostViewModel model, [FromQuery] bool ignoreRoles = false)
        {
            if (model == null) return InvalidParameterErrorResult();

            var userModel = model.ToUserModel();
            if (string.IsNullOrEmpty(id) || userModel == null || userModel.Id != id)
                return InvalidParameterErrorResult();
            if (string.IsNullOrEmpty(userModel.Username))
            {
                return ErrorResult("1002", "User name can not be empty.");
            }
            if (string.IsNullOrEmpty(userModel.Email))
            {
                return ErrorResult("1003", "User email can not be empty.");
            }
            if (!Util.IsValidEmailAddress(userModel.Email))
            {
                return ErrorResult("1025", "Invalid email address.");
            }
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            // An empty password means keep the current hash. A non-empty one must satisfy the
            // policy and is hashed further down.
            if (!string.IsNullOrEmpty(userModel.Password) && !PasswordHasher.IsValidPassword(userModel.Password, securitySettings.PasswordPolicy))
            {
                return ErrorResult("1004", "The password should contain both letters and numbers, and the length should between 6 and 24.");
            }
            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);
            var checkR = HasManageUserPermission(userModel.Id);
            if (checkR != null)
                return checkR;

            // The caller must be allowed both in the user's current organization and in the target
            // ManagerId organization. A user can therefore be moved only between scopes the caller
            // passes.
            var currentOrgModel = await GetFullIdPath(user.OrganizationIdPath);
            if (currentOrgModel.ErrorMessage != null)
                return currentOrgModel.ErrorMessage;

            var orgFixedModel = await GetFullIdPath(model.ManagerId);
            if (orgFixedModel.ErrorMessage != null)
                return orgFixedModel.ErrorMessage;

            userModel.OrganizationIdPath = orgFixedModel.OrganizationIdPath;

            // A changed username is refused, but a case-only difference passes; the stored
            // username is not rewritten in that case.
            if (!user.Username.Equals(userModel.Username, StringComparison.OrdinalIgnoreCase))
            {
                return ErrorResult("1014", "User name can not be modified.");
            }
            if (user.Email != userModel.Email)
            {
                if (!string.IsNullOrEmpty(userModel.Email) && !string.Equals(user.Email, userModel.Email, StringComparison.OrdinalIgnoreCase)
                    && await _userService.FindByEmailAsync(userModel.Email, user.ProviderId) != null)
                {
                    return ErrorResult("1006", "User email already exists.");
                }
                user.Email = userModel.Email;
            }
            // Mobile follows the same rule as email. Setting it to empty clears it without a
            // lookup.
            if (user.Mobile != userModel.Mobile)
            {
                if (!string.IsNullOrEmpty(userModel.Mobile) && !string.Equals(user.Mobile, userModel.Mobile, StringComparison.OrdinalIgnoreCase)
                    && await _userService.FindByMobileAsync(userModel.Mobile, user.ProviderId) != null)
                {
                    return ErrorResult("1024", "User mobile already exists.");
                }
                user.Mobile = userModel.Mobile;
            }

            // These tenant checks run only when roles are being updated and a TenantId was given.
            // The user must exist in that tenant's membership for the request to continue.
            if (!ignoreRoles && !string.IsNullOrEmpty(userModel.TenantId))
            {
                if (!await _tenantService.ExistsAsync(userModel.TenantId))
                {
                    return ErrorResult("5006", "The specified tenant does not exist.", new { TenantId = userModel.TenantId });
                }

                if (!await _tenantService.HasTenantUserAsync(userModel.TenantId, id))
                {
                    return ErrorResult("5008", "The user does not belong to the specified tenant.", new { UserId = id, TenantId = userModel.TenantId });
                }
            }

            // Uses the roles from the request even when ignoreRoles is true, so the administrator
            // path rule is still enforced against them.
            var error = CheckUserModelOrganizationIdPath(userModel);
            if (error != null)
            {
                return ErrorResult(error);
            }

            error = await CheckCustomizePropertiesAsync(userModel.CustomizePropertyInfo);
            if (error != null)
            {
                return ErrorResult(error);
            }

            if (!ignoreRoles)
            {
                error = await CheckUserRolesAsync(userModel.TenantId, userModel.Roles);
                if (error != null)
                {
                    return ErrorResult(error);
                }
            }

            // Only these fields are copied onto the stored entity, along with the email, mobile
            // and optional password handled above. Username, ProviderId and Id are never changed
            // here.
            user.FirstName = userModel.FirstName;
            user.LastName = userModel.LastName;
            user.FullName = userModel.FullName;
            user.Enabled = userModel.Enabled;
            user.OrganizationIdPath = userModel.OrganizationIdPath;
            if (!string.IsNullOrEmpty(userModel.Password))
            {
                user.PasswordHash = PasswordHasher.HashPassword(userModel.Password);
            }

            try
            {
                if (!ignoreRoles)
                {
                    await _userService.UpdateUserAsync(user, userModel.TenantId, userModel.Roles, userModel.CustomizePropertyInfo);
                }
                else
                {
                    await _userService.UpdateUserAsync(user, userModel.CustomizePropertyInfo);
                }
                // 在org账号下修改本账号的organization时，本账号不再属于该org了，加回去。
                if (!string.IsNullOrEmpty(model.ManagerId))
                {
                    // The false argument is the sort flag; the list is only used to test whether
                    // ManagerId is among the user's tenants.
                    var tenants = await _tenantService.GetUserTenantsInfoAsync(user.Id, false);
                    if (!string.IsNullOrEmpty(model.ManagerId) && !tenants.Any(t => model.ManagerId == t.Id))
                    {
                        await _tenantService.AddTenantUsersAsync(model.ManagerId, new List<string> { user.Id });
                    }
                }

                return Ok(new SingleModelResponse<UserBizModel> { Model = await _userService.FindBizModelAsync(user.Id) });
            }
            catch
            {
                return ErrorResult("1013", "Save data to database failed.");
            }
        }

        /// <summary>
        /// Deletes one user after permission, the fixed admin id guard, existence and the scope of
        /// the user's current organization. The response carries the user as loaded before
        /// deletion.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteUser(string id)
        {
            if (string.IsNullOrEmpty(id)) return InvalidParameterErrorResult();

            var checkR = HasManageUserPermission(id);
            if (checkR != null)
                return checkR;

            // The built-in admin account is identified by this fixed id, and deleting it is
            // refused whatever the caller's roles.
            if (id == "user_id_for_admin") return ErrorResult("1028", "User 'admin' can not be deleted.");

            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            var orgFixedModel = await GetFullIdPath(user.OrganizationIdPath);
            if (orgFixedModel.ErrorMessage != null)
                return orgFixedModel.ErrorMessage;

            try
            {
                await _userService.DeleteAsync(user);
                return Ok(new SingleModelResponse<UserBizModel> { Model = user.ToBizModel() });
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Deletes many users with partial success. If any id is the built-in admin id, the whole
        /// request is refused before anything is loaded, and ids matching no user are ignored. Each
        /// found user goes into the deletable or refused list through the same checks as
        /// DeleteUser, and deletable ones are removed in one call. If any were refused, the
        /// response is error 1040 listing them, even though the others were deleted. Example: three
        /// ids with one outside the caller's scope gives two deletions and a 1040 naming one user.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpPost("batch-delete")]
        public async Task<IActionResult> BatchDeleteUsers([FromBody] BatchDeleteUsersModel model)
        {
            if (model == null || model.UserIds == null) return InvalidParameterErrorResult();

            if (model.UserIds.Any(id => id == "user_id_for_admin")) return ErrorResult("1028", "User 'admin' can not be deleted.");

            var allUsers = (await _userService.GetAllAsync(u => model.UserIds.Contains(u.Id))).ToList();
            var cannotDelUsers = new List<UserModel>();
            var toDelUsers = new List<UserModel>();
            foreach (var user in allUsers)
            {
                // The permission result depends only on the caller. A caller without manage-user
                // therefore puts every user in the refused list and deletes nothing.
                var checkR = HasManageUserPermission(user.Id);

                var orgFixedModel = await GetFullIdPath(user.OrganizationIdPath);
                if (checkR != null || orgFixedModel.ErrorMessage != null)
                {
                    cannotDelUsers.Add(user);
                    continue;
                }
                toDelUsers.Add(user);
            }

            try
            {
                await _userService.DeleteRangeAsync(toDelUsers);
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }

            return cannotDelUsers.Count == 0
                ? NoContent()
                : ErrorResult("1040", "You do not have enough permission to delete the users", new { cannotDeletedUserPermission = cannotDelUsers });
        }

        /// <summary>
        /// Returns the role names stored for the id without checking that the user exists.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("{id}/roles")]
        public async Task<IActionResult> GetUserRoles(string id)
        {
            if (string.IsNullOrEmpty(id)) return InvalidParameterErrorResult();

            var roles = (await _userRoleService.GetRoleNamesByUserIdAsync(id)).ToList();
            return Ok(new ModelListResponse<string> { Models = roles });
        }

        /// <summary>
        /// The body is a bare JSON boolean: true enables the user and false disables it. The same
        /// permission, existence and scope checks as DeleteUser apply first.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpPut("{id}/enable")]
        public async Task<IActionResult> EnableUser(string id, [FromBody] bool enable)
        {
            if (string.IsNullOrEmpty(id)) return InvalidParameterErrorResult();

            var checkR = HasManageUserPermission(id);
            if (checkR != null)
                return checkR;

            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            var orgFixedModel = await GetFullIdPath(user.OrganizationIdPath);
            if (orgFixedModel.ErrorMessage != null)
                return orgFixedModel.ErrorMessage;

            await _userService.EnableAsync(id, enable);
            return SuccessResult();
        }

        /// <summary>
        /// An administrator sets another user's password without knowing the old one. The password
        /// format is checked before permission. Only users whose ProviderId is local can be
        /// changed, and the user's current organization must be within the caller's scope.
        /// </summary>
        [Authorize(Policy = "OrgAdmin")]
        [HttpPut("{id}/password")]
        public async Task<IActionResult> ChangePassword(string id, [FromBody] string password)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password)) return InvalidParameterErrorResult();

            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            if (!PasswordHasher.IsValidPassword(password, securitySettings.PasswordPolicy))
            {
                return ErrorResult("1020", "Invalid password format.");
            }

            var checkR = HasManageUserPermission(id);
            if (checkR != null)
                return checkR;

            var localUser = await _userService.FindAsync(id);
            if (localUser == null) return ErrorResult(_userNotFound);

            if (localUser.ProviderId != "local")
            {
                return ErrorResult(new ErrorMessage { Code = "1026", Message = "Can not modify user's password." });
            }

            var orgFixedModel = await GetFullIdPath(localUser.OrganizationIdPath);
            if (orgFixedModel.ErrorMessage != null)
                return orgFixedModel.ErrorMessage;

            await _userService.ChangePasswordAsync(id, password);
            return Ok();
        }

        /// <summary>
        /// Self-service change for the signed-in user named by the userid claim. Checks run in
        /// order: all three fields present, new and confirm equal, policy satisfied, user exists
        /// and is local, old password verifies. Only then is the new password stored.
        /// </summary>
        [Authorize]
        [HttpPut("changepassword")]
        public async Task<IActionResult> ChangeUserPassword([FromBody] ChangePasswordModel changePasswordModel)
        {
            var id = HttpContext.User.Claims.FirstOrDefault(s => s.Type == "userid")?.Value;
            // 检查传入的参数
            if (changePasswordModel == null || string.IsNullOrEmpty(changePasswordModel.OldPassword) ||
                string.IsNullOrEmpty(changePasswordModel.NewPassword) || 
                string.IsNullOrEmpty(changePasswordModel.NewPasswordConfirm))
            {
                return InvalidParameterErrorResult();
            }
            if(changePasswordModel.NewPassword != changePasswordModel.NewPasswordConfirm)
            {
                return ErrorResult("1036", "The new password and password to confirm do not match.");
            }
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            if (!PasswordHasher.IsValidPassword(changePasswordModel.NewPassword, securitySettings.PasswordPolicy))
            {
                return ErrorResult("1020", "Invalid password format.");
            }

            var localUser = await _userService.FindAsync(id);
            if (localUser == null) return ErrorResult(_userNotFound);

            if (localUser.ProviderId != "local")
            {
                return ErrorResult(new ErrorMessage { Code = "1026", Message = "Can not modify external user's password." });
            }

            if (!PasswordHasher.VerifyPassword(changePasswordModel.OldPassword, localUser.PasswordHash))
            {
                return ErrorResult("1035", "Incorrect Old Password.");
            }

            await _userService.ChangePasswordAsync(id, changePasswordModel.NewPassword);
            return Ok(new { Model = true });
        }

        /// <summary>
        /// Reports whether the given password matches the user's stored one. The response is a
        /// boolean and nothing is changed.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpPost("{id}/password")]
        public async Task<IActionResult> CheckPassword(string id, [FromBody] string password)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password)) return InvalidParameterErrorResult();

            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            return Ok(new SingleModelResponse<bool> { Model = await _userService.VerifyPassword(id, password) });
        }

        /// <summary>
        /// Validates spreadsheet row rowIdx and returns errors keyed by column index (0 to 10 in
        /// TemplateColumns order), empty when the row is valid. The ids, usernames and emails lists
        /// are shared across all rows and seeded with existing users. Each accepted value is
        /// appended, so later rows are tested against both the store and earlier rows. A valid row
        /// is appended to users with its password hashed, and its roles go into userRoles keyed by
        /// the final id.
        /// </summary>
        private async Task<IDictionary<int, string>> CheckUserInfoAsync(IRange range, int rowIdx, List<string> ids, List<string> usernames, List<string> emails,
            List<UserModel> users, Dictionary<string, string[]> userRoles)
        {
            var errs = new Dictionary<int, string>();
            var colIdx = 0;
            var id = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var username = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var firstname = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var lastname = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var fullname = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var email = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var mobile = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var password = range[rowIdx, colIdx++].Value?.ToString().Trim();
            var provider = range[rowIdx, colIdx++].Value?.ToString().Trim();
            // The Roles cell is a comma-separated list; entries are trimmed and blanks dropped, so
            // "a, ,b" gives [a, b]. An empty cell leaves roles null.
            var roles = range[rowIdx, colIdx++].Value?.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Trim())
                .Where(r => !string.IsNullOrEmpty(r))
                .ToArray();
            var enabledStr = range[rowIdx, colIdx++].Value?.ToString();

            // colIdx is reset and walked again so each error is recorded under the column it
            // concerns. Columns without checks are stepped over with extra increments.
            colIdx = 0;
            provider = string.IsNullOrEmpty(provider) ? "local" : provider;
            // Local rows may omit Id and get a new GUID; other providers must supply it. A
            // supplied non-local id is stored with "_" and the lowercased provider appended, so u1
            // with provider Ext becomes u1_ext, which ExportAllUsers strips again.
            if (string.IsNullOrEmpty(id))
            {
                if (provider != "local")
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_EmptyExternalUserId"]);
                }
                else
                {
                    id = Guid.NewGuid().ToString();
                    ids.Add(id);
                }
            }
            else
            {
                var revisedId = provider == "local" ? id : id + "_" + provider.ToLower();
                // An id already taken, compared case-insensitively, is an error and is left
                // unrevised. Such a row is never added to users.
                if (ids.Any(i => i.Equals(revisedId, StringComparison.OrdinalIgnoreCase)))
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_UserIdAlreadyExists"]);
                }
                else
                {
                    id = revisedId;
                    ids.Add(id);
                }
            }
            colIdx++;

            if (string.IsNullOrEmpty(username))
            {
                errs.Add(colIdx, _localizer["UC_ImportUser_EmptyUserName"]);
            }
            else
            {
                // The uniqueness key is name + "_" + provider, matching how ImportUsers seeds the
                // list, so bob may exist once per provider. Keys are appended as soon as they
                // pass, even if another column of the same row fails. A later row repeating that
                // value is then reported as a duplicate.
                var revisedUsername = username + "_" + provider;
                if (usernames.Any(n => n.Equals(revisedUsername, StringComparison.OrdinalIgnoreCase)))
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_UserNameAlreadyExists"]);
                }
                else
                {
                    usernames.Add(revisedUsername);
                }
            }
            // Steps over FirstName, LastName and FullName (columns 2 to 4), which have no checks,
            // to reach Email at column 5.
            colIdx++;
            colIdx++;
            colIdx++;
            colIdx++;
            if (string.IsNullOrEmpty(email))
            {
                errs.Add(colIdx, _localizer["UC_ImportUser_EmptyUserEmail"]);
            }
            else if (!Util.IsValidEmailAddress(email))
            {
                errs.Add(colIdx, _localizer["UC_ImportUser_InvalidEmailAddress"]);
            }
            else
            {
                // Keyed as value + "_" + provider and compared case-insensitively, exactly like
                // usernames.
                var revisedEmail = email + "_" + provider;
                if (emails.Any(e => e.Equals(revisedEmail, StringComparison.OrdinalIgnoreCase)))
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_UserEmailAlreadyExists"]);
                }
                else
                {
                    emails.Add(revisedEmail);
                }
            }
            // Steps over Mobile (column 6) to reach Password at column 7.
            colIdx++;
            colIdx++;
            // Only local rows need a password, and it must satisfy the policy. For other providers
            // the password cell is discarded, so no hash is stored.
            if (provider == "local")
            {
                if (string.IsNullOrEmpty(password))
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_EmptyPassword"]);
                }
                else
                {
                    var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
                    if (!PasswordHasher.IsValidPassword(password, securitySettings.PasswordPolicy))
                    {
                        errs.Add(colIdx, _localizer["UC_ImportUser_InvalidPassword"]);
                    }
                }
            }
            else
            {
                password = null;
            }

            // Steps over Provider (column 8) to reach Roles at column 9.
            colIdx++;
            colIdx++;
            // Roles are checked against global roles only (null tenant). The failing role name is
            // read back out of the error's Context by its Role property to build this row's
            // message.
            var result = await CheckUserRolesAsync(null, roles);
            if (result != null)
            {
                var invalidRole = JObject.FromObject(result.Context)["Role"].Value<string>();
                errs.Add(colIdx, _localizer["UC_ImportUser_RoleNotExist", invalidRole]);
            }
            else if (!string.IsNullOrWhiteSpace(id) && !roles.IsNullOrEmpty())
            {
                // Roles are remembered only for rows with a non-blank id and at least one role.
                // TryAdd keeps the first entry if an id repeats.
                userRoles.TryAdd(id, roles);
            }
            colIdx++;

            var creationTime = DateTime.UtcNow;
            // An empty Enabled cell means enabled. Otherwise bool.TryParse accepts true or false
            // in any letter case, then the localized TrueStr and FalseStr texts are tried.
            // Anything else is an error on column 10.
            bool enabled = true;
            if (!string.IsNullOrEmpty(enabledStr))
            {
                if (bool.TryParse(enabledStr, out var parseEnabled))
                {
                    enabled = parseEnabled;
                }
                else if (enabledStr.Equals(_localizer["TrueStr"]))
                {
                    enabled = true;
                }
                else if (enabledStr.Equals(_localizer["FalseStr"]))
                {
                    enabled = false;
                }
                else
                {
                    errs.Add(colIdx, _localizer["UC_ImportUser_InvalidEnabledValue"]);
                }
            }
            // Only rows with no errors become UserModel instances. CreationTime is the UTC time at
            // which the row was checked.
            if (!errs.Any())
            {
                users.Add(new UserModel
                {
                    Id = id,
                    Username = username,
                    FirstName = firstname,
                    LastName = lastname,
                    FullName = fullname,
                    Email = email,
                    Mobile = mobile,
                    PasswordHash = string.IsNullOrEmpty(password) ? null : PasswordHasher.HashPassword(password),
                    ProviderId = provider,
                    CreationTime = creationTime,
                    Enabled = enabled
                });
            }

            return errs;
        }

        /// <summary>
        /// Copies one cell of source row oldRow into the error sheet at row, trimming the text.
        /// When the column has an error, the message is attached as a cell comment, so the
        /// downloaded file shows the problem next to the value.
        /// </summary>
        private void AddRowToUserTemplate(IWorksheet sheet, int row, int col, IRange oldRange, int oldRow, IDictionary<int, string> errs)
        {
            var value = oldRange[oldRow, col].Value?.ToString().Trim();
            sheet.Range[row, col].Value = value;
            if (errs.ContainsKey(col))
            {
                sheet.Range[row, col].AddComment(errs[col]);
            }
        }

        /// <summary>
        /// Imports users from the first uploaded workbook. The first visible sheet's used data
        /// range must begin with a header whose cells equal the localized TemplateColumns names in
        /// order (case-insensitive), and it must have at least one data row. Valid rows are saved
        /// together. Rejected rows are copied into a fresh workbook with the same header, which is
        /// stored and can be fetched with the returned DetailKey.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpPost("import")]
        public async Task<IActionResult> ImportUsers([FromServices] ITmpDataStore tmpDataStore)
        {
            var rst = new ImportUserResult();

            LicenseManager.SetLicense(SPREAD_LICENSE);
            var importWorkbook = new Workbook();
            importWorkbook.Open(Request.Form.Files[0].OpenReadStream());

            var visibleSheet = importWorkbook.Worksheets.FirstOrDefault(s => s.Visible == Visibility.Visible);
            if (visibleSheet == null)
            {
                rst.ErrorMsg = _localizer["UC_NoVisibleSpreadSheet"];
                return Ok(rst);
            }

            var range = visibleSheet.GetUsedRange(UsedRangeType.Data);

            // An empty range and a header that does not match are both reported as an invalid
            // template. They are returned as 200 with ErrorMsg set, not as an error status.
            if (range.Rows.Count == 0)
            {
                rst.ErrorMsg = _localizer["UC_InvalidUserTemplateFormat"];
                return Ok(rst);
            }

            for (int i = 0; i < TemplateColumns.Count; i++)
            {
                if (!_localizer[TemplateColumns[i]].Value.Equals(range[0, i].Value?.ToString().Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    rst.ErrorMsg = _localizer["UC_InvalidUserTemplateFormat"];
                    return Ok(rst);
                }
            }
            if (range.Rows.Count < 2)
            {
                rst.ErrorMsg = _localizer["UC_NoUserDetected"];
                return Ok(rst);
            }

            var newWb = new Workbook();
            var sheet = newWb.Worksheets.First();
            // The error workbook gets the same header and header comments as the download
            // template, so it can be corrected and imported again.
            for (int i = 0; i < TemplateColumns.Count; i++)
            {
                var col = TemplateColumns[i];
                sheet.Range[0, i].Value = _localizer[col].Value;
                sheet.Range[0, i].AddComment(_localizer[col + "Desp"]);
            }

            // Seeds the duplicate-check lists from all stored users, using the same value_provider
            // keys that CheckUserInfoAsync builds.
            var allUsers = await _userService.GetAllAsync();
            var ids = allUsers.Select(u => u.Id).ToList();
            var usernames = allUsers.Select(u => u.Username + "_" + u.ProviderId).ToList();
            var emails = allUsers.Select(u => u.Email + "_" + u.ProviderId).ToList();
            var users = new List<UserModel>();
            var userRoles = new Dictionary<string, string[]>();
            int notImported = 0;
            // Row 0 is the header. Each rejected row is written to the next free row of the error
            // sheet, so notImported doubles as its row index: the first rejected row goes to row
            // 1.
            for (int i = 1; i < range.Rows.Count; i++)
            {
                var errs = await CheckUserInfoAsync(range, i, ids, usernames, emails, users, userRoles);
                if (!errs.IsNullOrEmpty())
                {
                    notImported++;
                    for (int j = 0; j < TemplateColumns.Count; j++)
                    {
                        AddRowToUserTemplate(sheet, notImported, j, range, i, errs);
                    }
                }
            }

            // All valid users are added in one call. If anything in this block throws, the
            // exception result is returned and ImportedUserCount is not set.
            if (users.Any())
            {
                try
                {
                    await _userService.AddRangeAsync(users);
                    // 导入用户之后再去设置角色，否则设置system administrator角色时会报错。
                    foreach (var user in users)
                    {
                        if(userRoles.TryGetValue(user.Id,out var roles))
                        {
                            // Roles are applied by name as global roles, and only for users whose
                            // row listed any.
                            await _userRoleService.UpdateUserGlobalRolesByNameAsync(user.Id, roles);
                        }
                    }
                }
                catch (Exception e)
                {
                    return ExceptionErrorResult(e);
                }
                rst.ImportedUserCount = users.Count;
            }
            // The error workbook is serialized to memory and rewound before being wrapped, so the
            // stored entry is read from its start. The original file name and the session id are
            // kept with it, and it is stored with a one-hour time span.
            if (notImported > 0)
            {
                using var stream = new MemoryStream();
                newWb.Save(stream);
                stream.Position = 0;
                using var templateInfo = new UserTemplateInfo(Request.Form.Files[0].FileName, HttpContext.Session.Id, stream);
                await tmpDataStore.AddOrUpdateAsync(templateInfo.Id, templateInfo, TimeSpan.FromHours(1));
                rst.NotImportedUserCount = notImported;
                rst.DetailKey = templateInfo.Id;
            }
            return Ok(rst);
        }

        /// <summary>
        /// Writes every user to a workbook in TemplateColumns order, with the same localized header
        /// as the template, so an export can be edited and imported back.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("export")]
        public async Task<IActionResult> ExportAllUsers()
        {
            LicenseManager.SetLicense(SPREAD_LICENSE);
            var exportWorkbook = new Workbook();
            var ws = exportWorkbook.Worksheets.First();
            for (int i = 0; i < TemplateColumns.Count; i++)
            {
                var col = TemplateColumns[i];
                ws.Range[0, i].Value = _localizer[col].Value;
                ws.Range[0, i].AddComment(_localizer[col + "Desp"]);
            }

            var rowIdx = 1;
            var allUsers = (await _userService.GetAllAsync()).ToList();

            foreach (var user in allUsers)
            {
                var colIdx = 0;
                // Non-local ids carry an "_" + provider suffix. The slice removes as many trailing
                // characters as that suffix has. Example: Id u1_ext with ProviderId ext drops 4
                // characters and exports u1.
                ws.Range[rowIdx, colIdx++].Value = user.ProviderId == "local" ? user.Id
                    : user.Id[0..^("_" + user.ProviderId).Length];
                ws.Range[rowIdx, colIdx++].Value = user.Username;
                ws.Range[rowIdx, colIdx++].Value = user.FirstName;
                ws.Range[rowIdx, colIdx++].Value = user.LastName;
                ws.Range[rowIdx, colIdx++].Value = user.FullName;
                ws.Range[rowIdx, colIdx++].Value = user.Email;
                ws.Range[rowIdx, colIdx++].Value = user.Mobile;
                // The password column is always filled with a fixed mask; no password or hash is
                // exported.
                ws.Range[rowIdx, colIdx++].Value = "******";
                ws.Range[rowIdx, colIdx++].Value = user.ProviderId;
                // Only global role names are exported, comma-joined to match how import splits the
                // Roles cell. This runs one role query per user.
                ws.Range[rowIdx, colIdx++].Value = string.Join(',', await _userRoleService.GetGlobalRoleNamesByUserIdAsync(user.Id));
                ws.Range[rowIdx, colIdx++].Value = user.Enabled ? _localizer["TrueStr"] : _localizer["FlaseStr"];
                rowIdx++;
            }
            // The stream is rewound so the download starts at byte 0. The returned file result
            // takes the stream and disposes it after sending.
            MemoryStream ms = new ();
            exportWorkbook.Save(ms);
            ms.Position = 0;
            return File(ms, SPREAD_CONTENTTYPE, _localizer["ExportFileName"]);
        }

        /// <summary>
        /// Returns a workbook containing only the localized header row and its description
        /// comments.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("template")]
        public IActionResult UserTemplate()
        {
            LicenseManager.SetLicense(SPREAD_LICENSE);
            var exportWorkbook = new Workbook();
            var ws = exportWorkbook.Worksheets.First();
            for (int i = 0; i < TemplateColumns.Count; i++)
            {
                var col = TemplateColumns[i];
                ws.Range[0, i].Value = _localizer[col].Value;
                ws.Range[0, i].AddComment(_localizer[col + "Desp"]);
            }
            MemoryStream ms = new();
            exportWorkbook.Save(ms);
            ms.Position = 0;
            return File(ms, SPREAD_CONTENTTYPE, _localizer["TemplateFileName"]);
        }

        /// <summary>
        /// Returns an error workbook stored by ImportUsers under the given key, or a not-found
        /// error when the store has no entry. CopyTo reads from the current position, so the source
        /// is rewound after copying and the copy is rewound before it is returned.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("template/{key}")]
        public async Task<IActionResult> GetUserTemplate(string key, [FromServices] ITmpDataStore tmpDataStore)
        {
            if(string.IsNullOrEmpty(key))
            {
                return InvalidParameterErrorResult();
            }
            using (var templateInfo = await tmpDataStore.GetAsync<UserTemplateInfo>(key))
            {
                if (templateInfo != null)
                {
                    Stream resultStream = new MemoryStream();
                    templateInfo.Content.CopyTo(resultStream);
                    // 因异步返回文件流时会立即关闭stream且无法禁止，所以返回深拷贝之后的stream
                    templateInfo.Content.Seek(0, SeekOrigin.Begin);
                    resultStream.Seek(0, SeekOrigin.Begin);
                    return File(resultStream, SPREAD_CONTENTTYPE, templateInfo.FileName);
                }
                else
                {
                    return ResourceNotFoundErrorResult();
                }
            }
        }

        /// <summary>
        /// An empty key is ignored, and every call that completes answers 200.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpDelete("template/{key}")]
        public async Task<IActionResult> DeleteUserTemplate(string key, [FromServices] ITmpDataStore tmpDataStore)
        {
            if (!string.IsNullOrEmpty(key))
            {
                await tmpDataStore.DeleteAsync(key);
            }
            return Ok();
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpGet("locked")]
        public async Task<IActionResult> GetLockedUsers()
        {
            var llms = await _loginLogService.GetLockedUsersAsync();
            return Ok(new ModelListResponse<LockedUserModel> { Models = llms.ToList() });
        }

        /// <summary>
        /// The id is looked up in the login log service. The response is built from the entry as
        /// read before unlocking.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpPost("{id}/unlock")]
        public async Task<IActionResult> UnlockUser(string id)
        {
            var log = await _loginLogService.FindAsync(id);
            if (log == null)
            {
                return ErrorResult("1019", $"Locked user with id '{id}' does not exist.", new { Id = id });
            }
            await _loginLogService.UnlockUserByIdAsync(id);
            return Ok(new SingleModelResponse<LockedUserModel> { Model = new LockedUserModel(log) });
        }

        /// <summary>
        /// Anonymous reset of the built-in admin password. It needs a non-empty password (the
        /// password policy is not applied here) and a token accepted by the password-resetting
        /// token service. The remote address must also equal the server's local address or be a
        /// loopback address. On success the account with the fixed admin id gets the new password,
        /// and the lock for user name admin is cleared.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("reset-password")]
        public async Task<IActionResult> ResetPassword([FromBody] ResetAdminPasswordBizModel model)
        {
            if (model == null) return InvalidParameterErrorResult();

            if (string.IsNullOrEmpty(model.Password))
            {
                return ErrorResult("1004", "Password can not be empty.");
            }

            if (!_prsts.CheckToken(model.Token))
            {
                return ErrorResult("1021", "Invalid security token.");
            }
            if (!HttpContext.Connection.LocalIpAddress.Equals(HttpContext.Connection.RemoteIpAddress)
             && !System.Net.IPAddress.IsLoopback(HttpContext.Connection.RemoteIpAddress))
            {
                return ErrorResult("1022", $"Forbidden ip address: {HttpContext.Connection.RemoteIpAddress}.");
            }
            try
            {
                await _userService.ChangePasswordAsync("user_id_for_admin", model.Password);
                await _loginLogService.UnlockUserByNameAsync("admin");
                return Ok(new { Model = true });
            }
            catch (Exception e)
            {
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Lists the claim names that can serve as user context, each with built-in and multivalued
        /// flags. Claim mappings come first: a mapping is multivalued when it is the built-in role
        /// claim or its custom property is multivalued, since &amp;&amp; binds tighter than ||.
        /// Tenant properties follow with a tenant$ prefix, and each is built-in when its name
        /// appears in Consts.BuiltInTenantProps.
        /// </summary>
        [Authorize]
        [HttpGet("available-context")]
        public async Task<IActionResult> GetUserAvailableContext()
        {
            var claimMappings = (await _claimMappingService.GetAllAsync()).ToList();

            // Custom properties are fetched once for all mapped names and matched to each mapping
            // case-insensitively. A mapping without a matching property is single-valued unless it
            // is the built-in role.
            var customProps = (await _propService.FindByNamesAsync(claimMappings.Select(c => c.PropName))).ToList();
            var contexts = new List<UserContextItem>();
            foreach (var claimMapping in claimMappings)
            {
                var customProp = customProps.FirstOrDefault(cp => cp.Name.ToUpper() == claimMapping.PropName.ToUpper());
                contexts.Add(new UserContextItem(claimMapping.Name,
                    claimMapping.IsBuiltIn, claimMapping.IsBuiltIn && claimMapping.Name == "role" || (customProp != null && customProp.Multivalued)));
            }
            var tenantProps = (await _tenantService.GetAllTenantPropsAsync(true)).ToList();
            foreach (var tenantProp in tenantProps)
            {
                var bultIn = Consts.BuiltInTenantProps.Any(p => p.Name.ToUpper() == tenantProp.Name.ToUpper());
                contexts.Add(new UserContextItem("tenant$" + tenantProp.Name, bultIn, tenantProp.Multivalued));
            }
            return Ok(contexts);
        }

        [Authorize]
        [HttpGet("me")]
        public async Task<IActionResult> Me()
        {
            // Types in this list match case-insensitively. The list holds both the short name type
            // and its long URI form.
            string[] supportedClaimTypes = { "userid", "avatar", "full_name", "sub", "idp", "name", "email", "role", "phone_number", "given_name", "family_name", "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name" };
            var claimMappings = await _claimMappingService.GetAllAsync();

            // A claim is kept if its type is in the fixed list, is named by any claim mapping, or
            // starts with tenant$. Repeated claims, such as several role claims, are all kept as
            // separate type/value pairs.
            var claims = User.Claims.Where(c => supportedClaimTypes.Contains(c.Type, StringComparer.OrdinalIgnoreCase)
                || claimMappings.Any(cm => cm.Name.Equals(c.Type, StringComparison.OrdinalIgnoreCase))
                || c.Type.StartsWith("tenant$"))
                .Select(c => new { c.Type, c.Value });
            return Ok(claims.ToList());
        }

        /// <summary>
        /// Stores the raw request body as the avatar of the user named by the sub claim. Only local
        /// users may do this, and a Content-Length of 0 is refused. The length only sizes the
        /// initial buffer; the whole body is copied regardless.
        /// </summary>
        [Authorize]
        [HttpPut("avatar")]
        public async Task<IActionResult> AddOrUpdateUserAvatar()
        {
            var id = HttpContext.User.Claims.FirstOrDefault(s => s.Type == "sub")?.Value;
            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);
            if (user.ProviderId != "local")
            {
                return ErrorResult("1037", "Only the built-in user can change the avatar.");
            }
            var length = (int)HttpContext.Request.ContentLength;
            if (length == 0)
            {
                return ErrorResult("1034", "Avatar content can not be empty.");
            }
            try
            {
                using var ms = new MemoryStream(length);
                await HttpContext.Request.Body.CopyToAsync(ms);
                await _userAvatarService.AddOrUpdateAsync(id, ms.ToArray());
                return Ok(new { Model = true });
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// The caller is identified by the userid claim, and only name, contact and custom property
        /// fields are returned.
        /// </summary>
        [Authorize]
        [HttpGet("profile")]
        public async Task<IActionResult> GetCurrentUserProfile()
        {
            var id = HttpContext.User.Claims.FirstOrDefault(s => s.Type == "userid")?.Value;
            var user = await _userService.FindBizModelAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            return Ok(new SingleModelResponse<UserProfileResponseModel>
            {
                Model = new UserProfileResponseModel
                {
                    Id = user.Id,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    FullName = user.FullName,
                    Email = user.Email,
                    Mobile = user.Mobile,
                    CustomizePropertyInfo = user.CustomizeProperties
                }
            });
        }

        /// <summary>
        /// Lets the signed-in user change their own email, mobile, names and custom properties;
        /// roles, enabled state, organization and password are not touched. Email is required and
        /// follows the same case-only rule as UpdateUser. Custom properties are written only when
        /// the dictionary is non-empty, so sending none makes no property update call.
        /// </summary>
        [Authorize]
        [HttpPut("profile")]
        public async Task<IActionResult> UpdateCurrentUserProfile([FromBody] UserProfileRequestModel model)
        {
            var id = HttpContext.User.Claims.FirstOrDefault(s => s.Type == "userid")?.Value;
            if (model == null) return InvalidParameterErrorResult();
            if (string.IsNullOrEmpty(model.Email))
            {
                return ErrorResult("1003", "User email can not be empty.");
            }
            if (!Util.IsValidEmailAddress(model.Email))
            {
                return ErrorResult("1025", "Invalid email address.");
            }

            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult(_userNotFound);

            if (user.Email != model.Email)
            {
                if (!string.IsNullOrEmpty(model.Email) && !string.Equals(user.Email, model.Email, StringComparison.OrdinalIgnoreCase)
                    && await _userService.FindByEmailAsync(model.Email, user.ProviderId) != null)
                {
                    return ErrorResult("1006", "User email already exists.");
                }
                user.Email = model.Email;
            }
            if (user.Mobile != model.Mobile)
            {
                if (!string.IsNullOrEmpty(model.Mobile) && !string.Equals(user.Mobile, model.Mobile, StringComparison.OrdinalIgnoreCase)
                    && await _userService.FindByMobileAsync(model.Mobile, user.ProviderId) != null)
                {
                    return ErrorResult("1024", "User mobile already exists.");
                }
                user.Mobile = model.Mobile;
            }

            var error = await CheckCustomizePropertiesAsync(model.CustomizePropertyInfo);
            if (error != null)
            {
                return ErrorResult(error);
            }
            user.FirstName = model.FirstName;
            user.LastName = model.LastName;
            user.FullName = model.FullName;

            try
            {
                await _userService.UpdateAsync(user);
                if (!model.CustomizePropertyInfo.IsNullOrEmpty())
                {
                    await _userPropService.UpdateUserPropertiesByNameAsync(id, model.CustomizePropertyInfo);
                }
                return Ok(new { Model = true });
            }
            catch
            {
                return ErrorResult("1013", "Save data to database failed.");
            }
        }

        /// <summary>
        /// Builds the roles the caller may share with, from the tenant$Id claim and the role
        /// claims. In the global tenant, an administrator gets every role whose Id differs from its
        /// TenantId, and another user gets their own role names except Everyone. In an
        /// organization, the bare tenant id and names prefixed tenantId$ are organization roles,
        /// and the rest, minus Everyone, are global. An organization admin gets those global roles
        /// plus all the tenant's roles; a member gets the global roles plus only their own
        /// organization roles.
        /// </summary>
        [Authorize]
        [HttpGet("me/sharing-roles")]
        public async Task<IActionResult> GetTheRolesForSharing()
        {
            var tenantId = User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;
            try
            {
                var roles = Enumerable.Empty<RoleBizModel>();
                if (Util.IsGlobalTenant(tenantId))
                {
                    if (User.Claims.Any(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase) && c.Value.Equals(RoleStorageConsts.RoleAdmin.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        // system admin
                        roles = await _roleService.GetAllBizModelsAsync(r => r.Id != r.TenantId);
                    }
                    else
                    {
                        // global user
                        var globalRoleNames = User.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)).Select(c => c.Value);
                        roles = await _roleService.FindByNamesAsync(globalRoleNames
                            .Where(n => !n.Equals(RoleStorageConsts.RoleEveryone.Name, StringComparison.OrdinalIgnoreCase)), null, true);
                    }
                }
                else
                {
                    IEnumerable<RoleBizModel> globalRoles;
                    if (User.Claims.Any(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)
                        && c.Value.Equals(tenantId + "$" + RoleStorageConsts.RoleOrgAdminName, StringComparison.OrdinalIgnoreCase)))
                    {
                        // org admin
                        var allRoleNames = User.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)).Select(c => c.Value);
                        var globalRoleNames = allRoleNames.Where(n => !n.Equals(RoleStorageConsts.RoleEveryone.Name, StringComparison.OrdinalIgnoreCase) && n != tenantId && !n.StartsWith(tenantId + "$"));
                        globalRoles = await _roleService.FindByNamesAsync(globalRoleNames, null, true);
                        var orgRoles = await _tenantService.GetTenantRolesAsync(tenantId, true);
                        roles = globalRoles.Concat(orgRoles);
                    }
                    else
                    {
                        // org user
                        var roleNames = User.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)).Select(c => c.Value);
                        // common global roles
                        var globalRoleNames = roleNames.Where(n => !n.Equals(RoleStorageConsts.RoleEveryone.Name, StringComparison.OrdinalIgnoreCase) && n != tenantId && !n.StartsWith(tenantId + "$"));
                        // Example with tenant t1 and role claims t1, t1$editor and viewer: the
                        // global names are [viewer], and the organization names are [editor] after
                        // the t1$ prefix is removed for the lookup inside t1.
                        globalRoles = await _roleService.FindByNamesAsync(globalRoleNames, null, true);
                        // org private roles
                        var orgRoleNames = roleNames.Where(n => n.StartsWith(tenantId + "$")).Select(n => n.Substring((tenantId + "$").Length));
                        IEnumerable<RoleBizModel> orgRoles;
                        orgRoles = await _roleService.FindByNamesAsync(orgRoleNames, tenantId, true);
                        roles = globalRoles.Concat(orgRoles);
                    }
                }
                // Only the id, name, tenant, built-in flag and permissions of each role are
                // returned.
                return Ok(roles.Select(r => new { r.Id, r.Name, r.TenantId, r.IsBuiltin, r.Permissions }).ToList())
;
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Returns the permissions of the user with the given id. A missing user yields 1009 with
        /// the id in the context.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("{id}/permissions")]
        public async Task<IActionResult> GetUserPermissions(string id)
        {
            if (string.IsNullOrEmpty(id)) return InvalidParameterErrorResult();

            var user = await _userService.FindAsync(id);
            if (user == null) return ErrorResult("1009", "The user with id '" + id + "' does not exist.", new { Id = id });

            try
            {
                var permissions = await _userService.GetUserPermissionsAsync(id);
                return Ok(new ModelListResponse<string> { Models = permissions.ToList() });
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Looks the name up among local users only, then returns that user's permissions as
        /// GetUserPermissions does.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [HttpGet("{name}/permissions-by-name")]
        public async Task<IActionResult> GetUserPermissionsByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return InvalidParameterErrorResult();

            var user = await _userService.FindByNameAsync(name, "local");
            if (user == null) return ErrorResult("1009", "The user with name '" + name + "' does not exist.", new { UserName = name });

            try
            {
                var permissions = await _userService.GetUserPermissionsAsync(user.Id);
                return Ok(new ModelListResponse<string> { Models = permissions.ToList() });
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Tenants come from the external user service when the provider is a security provider.
        /// For local users or an unrecognized provider (providerType null), they come from the
        /// tenant service. Each entry is marked against the user's default tenant. The global
        /// tenant is put first when the user is a system admin or the ShowGlobalTenant preference
        /// is on.
        /// </summary>
        private async Task<IEnumerable<UserTenantBizModel>> GetUserTenantsAsync(string userId, string providerName, UserProviderTypes? providerType, bool sort)
        {
            // get user tenants from admin control and external provider
            IEnumerable<TenantBizModel> tenants = Enumerable.Empty<TenantBizModel>();
            if (providerType == UserProviderTypes.SecurityProvider)
            {
                // user tenants in external provider
                tenants = await _extUserService.GetExternalUserOrganizationsAsync(userId, providerName);
            }
            else
            {
                // user tenants in admin control
                tenants = await _tenantService.GetUserTenantsInfoAsync(userId, sort);
            }
            var defaultTenant = await _userService.GetDefaultTenantAsync(userId, providerName);
            var userTenants = tenants.Select(t => new UserTenantBizModel(t, defaultTenant)).ToList();

            var isSysAdmin = await _userService.IsSystemAdminAsync(userId);
            if (isSysAdmin || (await _sysConfigService.GetPreferencesAsync()).ShowGlobalTenant)
            {
                userTenants.Insert(0, new UserTenantBizModel(Consts.GlobalTenant, defaultTenant));
            }
            return userTenants;
        }

        /// <summary>
        /// Lists the signed-in user's tenants, taking the user from the sub claim and the provider
        /// from idp. If either claim is missing, the answer is an empty list with status 200, not
        /// an error.
        /// </summary>
        [Authorize]
        [Route("/api/v1/users/organizations")]
        [Route("/api/v1/users/tenants")]
        [HttpGet]
        public async Task<IActionResult> GetUserOrganizations()
        {
            if (!User.Identity.IsAuthenticated)
            {
                return NoPermissionErrorResult("GetUserOrganizations", string.Empty);
            }

            var userId = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("sub"))?.Value;
            var providerName = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("idp"))?.Value;
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(providerName))
            {
                _logger?.LogInformation("Invalid user id or identity provider name.");
                return Ok(Array.Empty<TenantBizModel>());
            }

            // idp local means a local user, and a name the security provider loader resolves means
            // an external one. Anything else leaves providerType null, which GetUserTenantsAsync
            // treats like local.
            UserProviderTypes? providerType = null;
            if (providerName.IgnoreCaseEquals("local"))
            {
                providerType = UserProviderTypes.Local;
            }
            else if (await _splService.GetProviderAsync(providerName) is not null)
            {
                providerType = UserProviderTypes.SecurityProvider;
            }

            try
            {
                var userTenants = await GetUserTenantsAsync(userId, providerName, providerType, true);
                return Ok(userTenants.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Lets an administrator list another user's tenants by posting that user's credentials.
        /// Enabled providers are tried in Ordinal order, and the first that accepts the credentials
        /// decides the user. Local users are checked by name lookup and password hash; other
        /// providers by generating and validating a token and reading the user's organization
        /// paths. A provider that throws is logged at debug level and the next is tried. Unlike
        /// GetUserTenantsAsync, the global tenant is always listed first here.
        /// </summary>
        [Authorize(Policy = "AdminOnly")]
        [Route("/api/v1/users/organizations")]
        [Route("/api/v1/users/tenants")]
        [HttpPost]
        public async Task<IActionResult> GetSpecifyUserOrganizations([FromBody] GetUserTenantModel model,
            [FromServices] ISecurityProviderManagementService spmService)
        {
            if (model == null) return InvalidParameterErrorResult();

            if (string.IsNullOrEmpty(model.UserName)) return ErrorResult("1002", "User name is required.");
            if (string.IsNullOrEmpty(model.Password)) return ErrorResult("1004", "Password is required.");

            var validUser = false;
            string? userId = null;
            string? providerName = null;
            IEnumerable<TenantBizModel> tenants = Enumerable.Empty<TenantBizModel>();
            var providers = await spmService.FindEnabledAsync();
            providers = providers.OrderBy(sp => sp.Ordinal);
            foreach (var provider in providers)
            {
                if (provider.ProviderName == "local")
                {
                    var suser = await _userService.FindByNameAsync(model.UserName, "local");
                    if (suser == null || !PasswordHasher.VerifyPassword(model.Password, suser.PasswordHash))
                    {
                        // A local miss skips the security-provider block and moves on to the next
                        // provider.
                        continue;
                    }

                    userId = suser.Id;
                    providerName = "local";
                    tenants = await _tenantService.GetUserTenantsInfoAsync(suser.Id, true);
                    validUser = true;
                    break;
                }

                try
                {
                    var sp = await _splService.GetProviderAsync(provider.ProviderName);
                    var token = await sp.GenerateTokenAsync(model.UserName, model.Password);
                    if (!string.IsNullOrEmpty(token) && await sp.ValidateTokenAsync(token))
                    {
                        userId = (await sp.GetUserDescriptorAsync(token)).ExternalUserId;
                        providerName = provider.ProviderName;
                        // get organizations
                        string[] paths = await sp.GetUserOrganizationsAsync(token);
                        // Organization paths reported by the provider pass through
                        // Util.ReviseTenantPaths before being matched to stored tenants.
                        var revisedPaths = Util.ReviseTenantPaths(paths);
                        tenants = await _tenantService.FindBizModelsByPathsAsync(revisedPaths, true);
                        validUser = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogDebug(e, "Get user organizations of security provider '" + provider.ProviderName + "' failed.");
                }
            }

            if (validUser)
            {
                var defaultTenant = await _userService.GetDefaultTenantAsync(userId, providerName);
                var userTenants = tenants.Select(t => new UserTenantBizModel(t, defaultTenant)).ToList();
                userTenants.Insert(0, new UserTenantBizModel(Consts.GlobalTenant, defaultTenant));
                return Ok(userTenants);
            }
            else
            {
                return ErrorResult("1038", "Invalid user name or password.");
            }
        }

        [Authorize(Policy = "AdminOnly")]
        [Route("/api/v1/users/non-org-users")]
        [Route("/api/v1/users/non-tenant-users")]
        [HttpGet]
        public async Task<IActionResult> GetNonTenantUsers()
        {
            try
            {
                var users = await _userService.GetAllNonTenantUsersAsync();
                return Ok(users.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Sets the caller's default tenant. An empty TenantId skips all checks and is passed
        /// straight to the service. Otherwise the tenant must exist and the caller must belong to
        /// it. Local users are checked by tenant membership; others through GetUserTenantsAsync,
        /// with the same provider resolution as GetUserOrganizations.
        /// </summary>
        [Authorize]
        [Route("/api/v1/users/default-org")]
        [Route("/api/v1/users/default-tenant")]
        [HttpPost]
        public async Task<IActionResult> SetDefaultTenant([FromBody] SwitchTenantModel model)
        {
            if (model == null) return InvalidParameterErrorResult();

            var userId = User.GetClaimValue("sub");
            var provider = User.GetClaimValue("idp");
            try
            {
                if (!string.IsNullOrEmpty(model.TenantId))
                {
                    // 检查organization是否存在
                    if (!await _tenantService.ExistsAsync(model.TenantId))
                    {
                        return ErrorResult("5006", "The specified tenant does not exist.", new { TenantId = model.TenantId });
                    }
                    // 检查user是否属于organization
                    if ("local".IgnoreCaseEquals(provider))
                    {
                        // local user
                        if (!await _tenantService.HasTenantUserAsync(model.TenantId, userId))
                        {
                            return ErrorResult("5008", "Current user does not belong to the specified organization.",
                                new { UserId = userId, TenantId = model.TenantId, Provider = provider });
                        }
                    }
                    else
                    {
                        // external user
                        UserProviderTypes? providerType =
                            (await _splService.GetProviderAsync(provider)) != null ? UserProviderTypes.SecurityProvider : null;
                        var tenants = await GetUserTenantsAsync(userId, provider, providerType, false);
                        if (!tenants.Any(t => t.Id == model.TenantId))
                        {
                            return ErrorResult("5008", "Current user does not belong to the specified organization.",
                                new { UserId = userId, TenantId = model.TenantId, Provider = provider });
                        }
                    }
                }
                await _userService.SetDefaultTenantAsync(userId, model.TenantId, provider);
                return SuccessResult();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Clears the default tenant for the user and provider taken from the sub and idp claims.
        /// </summary>
        [Authorize]
        [Route("/api/v1/users/default-org")]
        [Route("/api/v1/users/default-tenant")]
        [HttpDelete]
        public async Task<IActionResult> RemoveDefaultTenant()
        {
            var userId = User.GetClaimValue("sub");
            var provider = User.GetClaimValue("idp");
            try
            {
                await _userService.RemoveDefaultTenantAsync(userId, provider);
                return SuccessResult();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        /// <summary>
        /// Re-signs the cookie session into another tenant. An empty TenantId means the global
        /// tenant (null), and switching to the tenant already in tenant$Id returns at once,
        /// including global to global. The request must carry a bearer token, which stands in for a
        /// password in the new sign-in. A non-null destination must be one of the caller's tenants.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Cookies")]
        [Route("/api/v1/users/switch-organization")]
        [Route("/api/v1/users/switch-tenant")]
        [HttpPost]
        public async Task<IActionResult> SwitchOrganization([FromBody] SwitchTenantModel model,
            [FromServices] IConfiguration configuration, [FromServices] IHttpClientFactory httpClientFactory,
            [FromServices] IExternalLoginProviderLoadService elplService)
        {
            if (model == null) return InvalidParameterErrorResult();

            string? dstTenantId = string.IsNullOrEmpty(model.TenantId) ? null : model.TenantId.Trim();

            string? srcTenantId = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("tenant$Id"))?.Value;
            if (srcTenantId == dstTenantId)
            {
                return Ok();
            }

            // 外部用户，获取当前token来认证外部provider中的user
            string? jwtToken = null;
            if (HttpContext.Request.Headers.TryGetValue("Authorization", out var authToken))
            {
                // Only the first Authorization value is used, and the text "Bearer " is removed to
                // leave the raw token.
                jwtToken = authToken.First()?.Replace("Bearer ", "");
            }
            if (string.IsNullOrEmpty(jwtToken))
            {
                var msg = "No valid access token found in the request headers.";
                _logger?.LogWarning(msg);
                return BadRequest(new { message = msg });
            }
            var userId = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("sub"))?.Value;
            var userName = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("name"))?.Value;
            var providerName = User.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("idp"))?.Value;
            UserProviderTypes? providerType;
            if (providerName.IgnoreCaseEquals("local"))
            {
                providerType = UserProviderTypes.Local;
            }
            else
            {
                // The is { } pattern is true for any non-null provider, so a name the loader
                // cannot resolve leaves providerType null.
                providerType = await _splService.GetProviderAsync(providerName) is { } ? UserProviderTypes.SecurityProvider : null;
            }

            if (dstTenantId != null)
            {
                var tenants = await GetUserTenantsAsync(userId, providerName, providerType, false);
                if (!tenants.Any(t => t.Id == dstTenantId))
                {
                    var msg = "Current logged in user does not belong to the specified organization.";
                    _logger?.LogInformation(msg);
                    return BadRequest(new { message = msg });
                }
            }

            // The cookie session's session_id is read before signing out so the new sign-in can
            // reuse it. Remember-login is taken as true when the bearer authentication result
            // carries an expiry.
            var result = await HttpContext.AuthenticateAsync("Cookies");
            var sid = result.Properties.GetString("session_id");
            try
            {
                var jwtResult = await HttpContext.AuthenticateAsync("Bearer");
                var rememberLogin = jwtResult?.Properties?.ExpiresUtc != null;

                await HttpContext.SignOutAsync();

                // AccountHelper is built here from this controller's services. It signs in with
                // the existing JWT and the destination tenant, with Password left null, after the
                // current session has been signed out.
                var accountHelper = new AccountHelper(_userService, _tenantService, _extUserService, _eutmService,
                    _splService, elplService, _licenseService, configuration, httpClientFactory, _sysConfigService, _logger);
                await accountHelper.SignInAsync(
                    HttpContext,
                    new UserSignInContext
                    {
                        Context = new TokenGenerationContext
                        {
                            ProviderType = providerType,
                            ProviderName = providerName,
                            UserName = userName,
                            Password = null,
                            JwtToken = jwtToken,
                            TenantId = dstTenantId
                        },
                        RememberLogin = rememberLogin,
                        SessionId = sid
                    }
                );

                return Ok();
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }
    }
}
