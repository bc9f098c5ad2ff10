/*
 * Supplies IdentityServer with profile claims and active status, treating users found by the user
 * management service as local and all others as users of an external security provider. Local
 * users are checked and their claims built by an authentication-user model. External users keep
 * their incoming claims except role and tenant ones, which are rebuilt from their organization,
 * its ancestor organizations and the roles the external user service reports. Valid users then get
 * license claims; invalid ones have the subject and issued claims cleared.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Models.AuthenticationUser;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Services.License;
using GrapeCity.Enterprise.Identity.Utility;
using IdentityModel;
using IdentityServer4;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class UserProfileService : IProfileService
    {
        /// <summary>
        /// Queried directly for tenants, roles and permissions; local-user claim extraction uses
        /// the user service's own context instead.
        /// </summary>
        private readonly ISDbContext _dbContext;
        private readonly IUserManagementService _userService;
        private readonly ILicenseInfoService _licenseInfoService;
        private readonly IExternalUserManagementService _extUserService;
        private readonly IExternalUserTokenManagementService _eutmService;
        private readonly ITenantManagementService _tenantService;
        private readonly ISecurityProviderLoadService _splService;
        private readonly ILogger<UserProfileService> _logger;

        public UserProfileService(
            ISDbContext dbContext,
            IUserManagementService userService,
            ILicenseInfoService licenseInfoService,
            IExternalUserManagementService extUserService,
            IExternalUserTokenManagementService eutmService,
            ITenantManagementService tenantService,
            ISecurityProviderLoadService splService,
            ILogger<UserProfileService> logger)
        {
            _dbContext = dbContext;
            _userService = userService;
            _licenseInfoService = licenseInfoService;
            _extUserService = extUserService;
            _eutmService = eutmService;
            _tenantService = tenantService;
            _splService = splService;
            _logger = logger;
        }

        /// <summary>
        /// The extractor is built over the list before existing license and pluginLicense claims
        /// (matched case-insensitively) are removed, so it sees the claims as issued; its output
        /// then replaces them.
        /// </summary>
        private async Task AddLicenseClaimsAsync(List<Claim> claims, ILicenseInfoService licenseInfoService)
        {
            var licenseInfoExtractor = new LicenseInfoClaimsExtractor(licenseInfoService, claims);
            var newClaims = await licenseInfoExtractor.ExtractClaimsAsync();

            claims.RemoveAll(c =>
                c.Type.Equals("license", StringComparison.OrdinalIgnoreCase) ||
                c.Type.Equals("pluginLicense", StringComparison.OrdinalIgnoreCase));

            claims.AddRange(newClaims);
        }

        /// <summary>
        /// Returns ancestor tenant ids ordered root-first, followed by the tenant's own id, or
        /// nothing for a null or global tenant. For path "/a/b/c" the loop collects "/a/b" then
        /// "/a". These are looked up and ordered by path length, giving [id of /a, id of /a/b, own
        /// id]. Ancestor paths with no tenant row are left out.
        /// </summary>
        private IEnumerable<string> GetTenantIds(TenantBizModel tenant)
        {
            if (tenant is null || tenant.Id.IsGlobalTenant()) return Enumerable.Empty<string>();

            var paths = new List<string>();
            var tempPath = tenant.Path;
            int pos = tempPath.LastIndexOf('/');
            // Stops when the only '/' left is at index 0, so the bare root "/" is never looked up.
            while (pos > 0)
            {
                tempPath = tempPath.Substring(0, pos);
                paths.Add(tempPath);
                pos = tempPath.LastIndexOf('/');
            }

            // A top-level tenant yields no ancestor paths, so the query is skipped and only its
            // own id is returned.
            var result = paths.Any() switch
            {
                true => _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t => t.Path.Length)
                    .Select(t => t.Id).ToList(),
                _ => new List<string>()
            };
            result.Add(tenant.Id);

            return result;
        }

        /// <summary>
        /// Builds claims from the tenant's custom properties plus id, name and path. ToDictionary
        /// throws on duplicate property names, and Add throws if a property is already keyed
        /// exactly "id", "name", "path" or "idpath".
        /// </summary>
        private IEnumerable<Claim> RetrieveTenantClaims(TenantBizModel tenant)
        {
            var claimsDict = tenant.Props.ToDictionary(p => p.Name,
                p => p.Values.AsEnumerable<string>());

            claimsDict.Add(nameof(tenant.Id).ToLower(), new[] { tenant.Id });
            claimsDict.Add(nameof(tenant.Name).ToLower(), new[] { tenant.Name });
            claimsDict.Add(nameof(tenant.Path).ToLower(), new[] { tenant.Path });

            if (!tenant.Id.IsGlobalTenant())
            {
                var tenantIds = GetTenantIds(tenant);

                if (tenantIds.Any())
                {
                    // With ids A, B and C this gives the claim tenant$idpath with value "/A/B/C".
                    var tenantIdPath = string.Join('/', tenantIds);

                    claimsDict.Add($"{nameof(tenant.Id)}Path".ToLower(),
                        new[] { "/" + tenantIdPath });
                }
            }

            // Each key becomes claim type "tenant$key". Values are deduplicated case-insensitively
            // and null values become empty strings.
            if (!claimsDict.IsNullOrEmpty())
                return claimsDict.SelectMany(p =>
                    p.Value.Distinct(StringComparer.OrdinalIgnoreCase).Select(v => new Claim($"tenant${p.Key}", v ?? "")));
            else
                return Enumerable.Empty<Claim>();
        }

        /// <summary>
        /// Role strings without '$' name global roles and match tenantless database roles by
        /// case-insensitive name. The Everyone role is included by id whatever the input.
        /// Permissions are loaded with each role.
        /// </summary>
        private async Task<List<RoleBizModel>> ExtractGlobalRolesAsync(IEnumerable<string> roles)
        {
            var upperRoles = roles.Where(r => !r.Contains('$')).Select(r => r.ToUpper());
            return await _dbContext.Roles.Include(r => r.Permissions)
                .Where(r => r.Id == RoleStorageConsts.RoleEveryone.Id ||
                            r.TenantId == null && upperRoles.Contains(r.Name.ToUpper()))
                .Select(r => r.ToBizModel()).ToListAsync();
        }

        /// <summary>
        /// Tenant role strings take the form tenant path, '$', role name. For path "/a/b",
        /// "/A/B$Editor" matches case-insensitively and yields "Editor" in its original case. The
        /// organization-everyone name is always added. All of the tenant's roles are then loaded
        /// and filtered by name in memory. A global tenant gets none.
        /// </summary>
        private async Task<List<RoleBizModel>> ExtractTenantRolesAsync(IEnumerable<string> roles, TenantBizModel tenant)
        {
            if (tenant.Id.IsGlobalTenant())
            {
                return new List<RoleBizModel>();
            }

            var upperPath = (tenant.Path + "$").ToUpper();
            var tenantRoleNames = roles.Where(r => r.ToUpper().StartsWith(upperPath))
                .Select(r => r.Substring(upperPath.Length))
                .ToList();
            tenantRoleNames.Add(RoleStorageConsts.RoleOrgEveryoneName);

            var tenantRoles = await _dbContext.Roles.Include(r => r.Permissions)
                .Where(r => r.TenantId == tenant.Id)
                .Select(r => r.ToBizModel()).ToListAsync();

            return tenantRoles.Where(r =>
                tenantRoleNames.Contains(r.Name, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// An empty result here makes the caller skip role claims.
        /// </summary>
        private async Task<IEnumerable<Claim>> RetrieveExternalUserTenantClaimsAsync(string userId,
            string provider, TenantBizModel tenant)
        {
            var userInOrg = await _extUserService.IsExternalUserInOrganizationAsync(userId, provider, tenant.Id);
            if (!userInOrg)
            {
                _logger.LogWarning(
                    $"The external user '{userId}' of provider '{provider}' does not exist in the organization '{tenant.Id ?? string.Empty}'.");

                return Enumerable.Empty<Claim>();
            }

            return RetrieveTenantClaims(tenant);
        }

        /// <summary>
        /// Merges global and tenant roles and flattens them, with their permissions and the tenant
        /// id, into "role" claims.
        /// </summary>
        private async Task<IEnumerable<Claim>> RetrieveExternalUserRoleClaimsAsync(string userId,
            string provider, TenantBizModel tenant)
        {
            var roles = await _extUserService.GetExternalUserRolesAsync(userId, provider, tenant.Id);

            var globalRoles = await ExtractGlobalRolesAsync(roles);
            var tenantRoles = await ExtractTenantRolesAsync(roles, tenant);

            // In a non-global organization a global admin role is not carried over. It is swapped
            // for that organization's admin role, which is loaded only when the user does not
            // already hold it.
            if (!tenant.Id.IsGlobalTenant())
            {
                var roleAdmin = globalRoles.FirstOrDefault(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                if (roleAdmin != null)
                {
                    globalRoles.Remove(roleAdmin);
                    var hasAdmin = tenantRoles.Any(r =>
                        r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                    if (!hasAdmin)
                    {
                        var role = _dbContext.Roles.Include(r => r.Permissions)
                            .FirstOrDefault(r => r.TenantId == tenant.Id &&
                                                 r.Name.ToUpper() ==
                                                 RoleStorageConsts.RoleOrgAdminName.ToUpper())?.ToBizModel();
                        if (role != null) tenantRoles.Add(role);
                    }
                }
            }

            var allRoles = globalRoles.Concat(tenantRoles);
            // Each role's permission names are narrowed to enabled permissions, compared
            // case-insensitively. The role models are changed in place, and later passes over
            // allRoles see those changes because both source lists are already materialized.
            var permissions = await _dbContext.Permissions.AsNoTracking().Where(p => p.Enabled).ToListAsync();
            foreach (var role in allRoles)
            {
                role.Permissions = role.Permissions
                    .Where(p1 => permissions.Any(p2 => String.Equals(p1, p2.Name, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }

            // Global roles are emitted by name and tenant roles as "tenantId$name", so Editor in
            // tenant T1 gives "T1$Editor". Roles whose id equals their tenant id are skipped.
            var roleIds = allRoles.Where(r => r.Id != r.TenantId).Select(r =>
                string.IsNullOrEmpty(r.TenantId)
                    ? r.Name
                    : r.TenantId + "$" + r.Name);

            var permissionIds = allRoles.SelectMany(rp => rp.Permissions);
            var tenantIds = tenant.Id.IsGlobalTenant() ? new string[] { } : new[] { tenant.Id };

            // Role ids, permission names and the tenant id are all emitted with claim type "role",
            // deduplicated case-insensitively.
            var allIds = roleIds.Concat(permissionIds).Concat(tenantIds).Distinct(StringComparer.OrdinalIgnoreCase);

            return allIds.Select(r => new Claim("role", r));
        }

        /// <summary>
        /// Returns empty when the principal has no claims, the idp claim is missing or "local", the
        /// provider cannot be loaded or the tenant does not exist. GetProfileDataAsync treats an
        /// empty result as an invalid user. Otherwise the kept claims are returned even if tenant
        /// and role claims are empty.
        /// </summary>
        private async Task<IEnumerable<Claim>> RetrieveExternalUserClaimsAsync(ClaimsPrincipal principal)
        {
            if (principal is null || principal.Claims is null || !principal.Claims.Any())
                return Enumerable.Empty<Claim>();

            var providerName = principal.Claims.FirstOrDefault(c => c.Type.Equals("idp"))?.Value;

            if (string.IsNullOrEmpty(providerName) || providerName.Equals("local"))
            {
                _logger?.LogError($"Invalid external security provider '{providerName}' detected.");
                return Enumerable.Empty<Claim>();
            }

            var provider = await _splService.GetProviderAsync(providerName, null);
            if (provider is null)
            {
                _logger?.LogError($"Required security provider '{providerName}' is not available now.");
                return Enumerable.Empty<Claim>();
            }

            var claims = principal.Claims.ToList();

            // Incoming role and tenant$ claims are dropped so that only values recomputed below
            // are issued.
            var newClaims = claims.Where(c => !c.Type.IgnoreCaseEquals("role") &&
                                              !c.Type.StartsWith(
                                                  "tenant$",
                                                  StringComparison.OrdinalIgnoreCase)).ToList();

            var userId = claims.FirstOrDefault(c => c.Type == JwtClaimTypes.Subject)?.Value;
            var providerStr = claims.FirstOrDefault(c => c.Type == JwtClaimTypes.IdentityProvider)?.Value;

            // Without a tenant$Id claim the global tenant is used, which yields no tenant claims
            // beyond id, name and path and no organization roles.
            var tenantId = claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("tenant$Id"))?.Value ??
                           Consts.GlobalTenant.Id;

            var tenant = await _tenantService.FindBizModelAsync(tenantId);

            if (tenant == null)
            {
                _logger?.LogError($"The organization with id '{tenantId}' does not exist.");
                return Enumerable.Empty<Claim>();
            }

            // An external user who is not in the organisation gets no organisation claims and
            // no role claims.
            var tenantClaims = await RetrieveExternalUserTenantClaimsAsync(userId, providerStr, tenant);

            IEnumerable<Claim> roleClaims;
            roleClaims = tenantClaims.Any()
                ? await RetrieveExternalUserRoleClaimsAsync(userId, providerStr, tenant)
                : Enumerable.Empty<Claim>();

            return newClaims.Concat(tenantClaims).Concat(roleClaims);
        }

        /// <summary>
        /// Users found by the user service are local; any other subject id is resolved as an
        /// external user. A disabled, invalid or unresolvable user sets invalidUser, which clears
        /// the subject and issued claims. Only valid users receive license claims. An empty subject
        /// id is only logged and leaves the context unchanged.
        /// </summary>
        public async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            var userId = context.Subject.GetSubjectId();

            if (!string.IsNullOrEmpty(userId))
            {
                bool invalidUser = false;

                var user = await _userService.FindAsync(userId);
                if (user is not null)
                {
                    if (!user.Enabled)
                    {
                        invalidUser = true;
                        _logger.LogWarning("User '" + context.Subject.Identity.Name + "' has been disabled.");
                    }
                    else
                    {
                        // The tenant$id claim, matched case-insensitively and possibly null,
                        // selects the organization the internal model validates against.
                        var tenantId = context.Subject.Claims.FirstOrDefault(c =>
                            c.Type.IgnoreCaseEquals("tenant$id"))?.Value;

                        var authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantId,
                            _tenantService);
                        var isValid = await authUser.IsValidUserAsync();
                        if (isValid)
                        {
                            context.IssuedClaims.AddRange(await authUser.ExtractClaimsAsync());
                        }
                        else
                        {
                            invalidUser = true;
                            _logger?.LogWarning($"Invalid user with id '{userId}' detected.");
                        }
                    }
                }
                else
                {
                    // Exceptions while resolving an external user are logged and treated as an
                    // invalid user rather than propagated.
                    try
                    {
                        var externalUserClaims = await RetrieveExternalUserClaimsAsync(context.Subject);
                        if (externalUserClaims is null || !externalUserClaims.Any())
                        {
                            invalidUser = true;
                        }
                        else
                        {
                            context.IssuedClaims.AddRange(externalUserClaims);
                        }
                    }
                    catch (Exception ex)
                    {
                        invalidUser = true;
                        _logger.LogWarning(ex, ex.Message);
                    }
                }

                if (invalidUser)
                {
                    context.Subject = null;
                    context.IssuedClaims = null;
                    _logger.LogWarning("Invalid user detected when issuing user claims.");
                }
                else
                {
                    await AddLicenseClaimsAsync(context.IssuedClaims, _licenseInfoService);
                }
            }
            else
            {
                _logger.LogWarning("Invalid user detected when issuing user claims, no valid user id.");
            }
        }

        /// <summary>
        /// Local users are active only while enabled. Subject ids unknown to the user service, such
        /// as external users, are always reported active. An empty subject id leaves IsActive
        /// unchanged.
        /// </summary>
        public async Task IsActiveAsync(IsActiveContext context)
        {
            var userId = context.Subject.GetSubjectId();

            if (!string.IsNullOrEmpty(userId))
            {
                var user = await _userService.FindAsync(userId);
                if (user is not null)
                {
                    context.IsActive = user.Enabled;
                }
                else
                {
                    context.IsActive = true;
                }
            }
        }
    }
}
