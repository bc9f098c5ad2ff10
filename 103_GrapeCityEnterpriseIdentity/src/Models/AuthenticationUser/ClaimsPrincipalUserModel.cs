/*
 * Turns an authenticated ClaimsPrincipal into the platform's user model for one tenant. Identity
 * fields come from claims, while roles, permissions and properties come from the database.
 * IsValidUserAsync has to run first: it fills the user id, the name and the resolved tenant, and
 * the role, tenant-property and tenant-id methods all read that tenant. Each derived value is
 * computed once and cached in a field, so later calls return the same result even if the database
 * changes. Role claims without a '$' select global roles, and claims shaped as tenant path, '$',
 * role name select roles of the current tenant.
 */
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Database.Services;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;

namespace GrapeCity.Enterprise.Identity.Models.AuthenticationUser
{
    public class ClaimsPrincipalUserModel : AuthenticationUserModel
    {
        /// <summary>
        /// Tenant the user is signing in to; a blank constructor argument becomes the global tenant
        /// id.
        /// </summary>
        private readonly string _tenantId;
        private readonly ITenantManagementService _tenantService;
        private readonly string _provider;
        private readonly ClaimsPrincipal _principal;
        private readonly Dictionary<string, string> _claimMappings;
        /// <summary>
        /// Null until IsValidUserAsync runs; afterwards it holds the cached outcome, which stays
        /// false after a check threw.
        /// </summary>
        private bool? _valid;
        /// <summary>
        /// UserId, UserName and _tenant are filled by IsValidUserAsync and stay null before it.
        /// </summary>
        private string _userId;
        private string _userName;
        private TenantBizModel _tenant;
        private IEnumerable<string> _roles;
        private IDictionary<string, IEnumerable<string>> _customProps;
        private IDictionary<string, IEnumerable<string>> _tenantProps;
        private IEnumerable<string> _tenantIds;

        public override string Provider => _provider;

        public override string UserId => _userId;

        public override string UserName => _userName;

        /// <summary>
        /// Profile properties read the claims on every access and match the claim type
        /// case-insensitively. They take the first match and yield an empty string when none
        /// exists.
        /// </summary>
        public override string FirstName => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("given_name"))?.Value ?? string.Empty;

        public override string LastName => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("family_name"))?.Value ?? string.Empty;

        public override string FullName => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("full_name"))?.Value ?? string.Empty;

        public override string Email => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("email"))?.Value ?? string.Empty;

        public override string Mobile => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("phone_number"))?.Value ?? string.Empty;

        public override string Avatar => _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("avatar"))?.Value ?? string.Empty;

        public ClaimsPrincipalUserModel(ISDbContext dbContext, string tenantId, string provider, ClaimsPrincipal principal, Dictionary<string, string> claimMappings) : base(dbContext)
        {
            _tenantId = string.IsNullOrWhiteSpace(tenantId) ? Consts.GlobalTenant.Id : tenantId;
            _tenantService = new TenantManagementService(dbContext, null);
            _provider = provider;
            _principal = principal;
            _claimMappings = claimMappings;
        }

        public override async Task<bool> IsValidUserAsync()
        {
            // Once set, the cached result is returned without rechecking. A failed check leaves
            // false behind, so a second call after an exception returns false instead of throwing
            // again.
            if (_valid != null) return _valid.Value;

            // _valid starts as false and is set to true only after every check passes, so the
            // cached value never stays true after an error.
            _valid = false;

            if (_principal?.Identity == null || !_principal.Identity.IsAuthenticated)
            {
                _valid = false;
                throw new Exception("The claims principal is not authenticated.");
            }

            // Either claim type is accepted; whichever matching claim comes first in the principal
            // wins.
            _userId = _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("sub") || c.Type.IgnoreCaseEquals("userid"))?.Value;
            if (string.IsNullOrWhiteSpace(_userId))
            {
                _valid = false;
                throw new Exception("The claim 'sub' or 'userid' is required.");
            }

            _userName = _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals("name"))?.Value;
            if (string.IsNullOrWhiteSpace(_userName))
            {
                _valid = false;
                throw new Exception("Claim 'name' is required.");
            }

            if (!string.IsNullOrWhiteSpace(_tenantId) && _tenantService != null)
            {
                _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                if (_tenant == null)
                {
                    _valid = false;
                    throw new TenantDoesNotExistException(_tenantId, null);
                }

                // The global tenant accepts any authenticated user. Other tenants require
                // membership shown by 'organization' claims: their path values are revised and
                // resolved to tenants before the tenant id is compared.
                if (_tenantId != Consts.GlobalTenant.Id)
                {
                    var paths = _principal.Claims.Where(c => c.Type.IgnoreCaseEquals("organization")).Select(c => c.Value).ToList();
                    var fullPaths = Util.ReviseTenantPaths(paths);
                    var userTenants = await _tenantService.FindBizModelsByPathsAsync(fullPaths, false);
                    if (!userTenants.Any(t => t.Id == _tenantId))
                    {
                        _valid = false;
                        throw new UserDoesNotBelongToTenantException(_userId, _tenantId, _userName, _tenant.Path);
                    }
                }
            }
            else
            {
                _tenant = null;
            }

            _valid = true;
            return _valid.Value;
        }

        protected override Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            // We don't follow the user's directory organization path chain to add the attributes of those organizations.
            // Which may cause some consistency problems.
            // The first problem is that it includes the built-in attribute values of the user's organizational structure.
            // For example, the organizational name '/everyone' conflicts with the 'everyone' attribute value representing the user.
            if (_customProps == null)
            {
                _customProps = new Dictionary<string, IEnumerable<string>>();

                var claimMapping = _dbContext.ClaimMappings.Where(cm => !cm.IsBuiltIn);
                if (claimMapping != null)
                {
                    var customPropMappings = (from cm in claimMapping
                                              join cp in _dbContext.CustomizeProperties on cm.PropName.ToUpper() equals cp.Name.ToUpper()
                                              select new { cm.Name, cm.PropName, cp.Multivalued }).ToList();
                    foreach (var cm in customPropMappings)
                    {
                        // A multivalued property takes every claim of the mapped type. A
                        // single-valued one takes only the first, giving a one-element array that
                        // holds null when the claim is missing.
                        IEnumerable<string> values = cm.Multivalued
                            ? _principal.Claims?.Where(c => c.Type.IgnoreCaseEquals(cm.Name)).Select(c => c.Value).ToList()
                            : new[] { _principal.Claims?.FirstOrDefault(c => c.Type.IgnoreCaseEquals(cm.Name))?.Value };
                        // Keyed by claim name, not property name; TryAdd keeps the first mapping
                        // when two share a name.
                        _customProps.TryAdd(cm.Name, values);
                    }
                }
            }

            return Task.FromResult(_customProps);
        }

        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles == null)
            {
                var roles = _principal.Claims?.Where(c => c.Type.IgnoreCaseEquals("role")).Select(c => c.Value).ToList();
                // Both lists are materialised as List objects so the admin adjustment below can
                // remove and add roles.
                var globalRoles = ExtractGlobalRoles(roles);
                var tenantRoles = ExtractTenantRoles(roles);
                if (_tenant != null && Consts.GlobalTenant.Id != _tenantId)
                {
                    //组织管理员不能具备平台等级的系统管理员角色
                    var globalAdminRole = globalRoles.FirstOrDefault(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                    if (globalAdminRole != null)
                    {
                        globalRoles.Remove(globalAdminRole);

                        //尝试添加组织默认管理员角色
                        var hasOrgAdminRole = tenantRoles.Any(r => r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                        if (!hasOrgAdminRole)
                        {
                            // The org admin role is looked up by name within the current tenant;
                            // if none is stored, the user just loses the global admin role.
                            var orgAdminRole = _dbContext.Roles
                                .Include(r => r.Permissions)
                                .Where(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper())
                                .FirstOrDefault()
                                ?.ToBizModel();
                            if (orgAdminRole != null)
                            {
                                tenantRoles.Add(orgAdminRole);
                            }
                        }
                    }
                }

                var allRoles = globalRoles.Concat(tenantRoles);

                //必须要判断权限点的是否是有效的,剔除无效的权限
                var permissions = await _dbContext.Permissions.AsNoTracking().Where(p => p.Enabled).ToListAsync();
                // The filter assigns new lists to the role objects held in globalRoles and
                // tenantRoles, so the lazy allRoles sequence sees the trimmed permissions when it
                // is enumerated again below.
                foreach (var pv in allRoles)
                {
                    pv.Permissions = pv.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }

                // The result mixes role names, permission names and the tenant id into one
                // case-insensitively distinct sequence. Roles whose Id equals their TenantId are
                // left out. Tenant roles get a prefix: tenant 't1' with role 'Editor' gives
                // 't1$Editor'.
                _roles = allRoles
                    .Where(r => r.Id != r.TenantId)
                    .Select(r => string.IsNullOrEmpty(r.TenantId) ? r.Name : $"{r.TenantId}${r.Name}")
                    .Concat(allRoles.SelectMany(rp => rp.Permissions))
                    .Concat(_tenant == null || string.Equals(_tenantId, Consts.GlobalTenant.Id) ? Array.Empty<string>() : new[] { _tenant.Id })
                    .Distinct(StringComparer.OrdinalIgnoreCase);
            }

            return _roles;
        }

        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            // Stays null when no tenant was resolved.
            if (_tenantProps == null && _tenant != null)
            {
                _tenantProps = _tenant.Props.ToDictionary(p => p.Name, p => p.Values.AsEnumerable());

                // Dictionary.Add throws if a tenant property already uses one of these lower-case
                // keys.
                _tenantProps.Add("Id".ToLower(), new string[] { _tenant.Id });
                _tenantProps.Add("Name".ToLower(), new string[] { _tenant.Name });
                _tenantProps.Add("Path".ToLower(), new string[] { _tenant.Path });

                if (!string.Equals(_tenantId, Consts.GlobalTenant.Id))
                {
                    var ids = GetTenantIds();

                    if (!ids.IsNullOrEmpty())
                    {
                        // For ids ['a','b','c'], ordered from top level down to the current
                        // tenant, this stores '/a/b/c'.
                        var idPath = string.Join('/', ids);
                        _tenantProps.Add("IdPath".ToLower(), new string[] { $"/{idPath}" });
                    }
                }
            }

            return Task.FromResult(_tenantProps);
        }

        private List<RoleBizModel> ExtractTenantRoles(IEnumerable<string> roles)
        {
            // No tenant roles are extracted for the global tenant or when no tenant was resolved.
            if (_tenant == null || _tenant.Id == Consts.GlobalTenant.Id)
                return new List<RoleBizModel>();

            // Names containing '$' are given a leading '/', so 'org/dev$Editor' becomes
            // '/org/dev$Editor' and can match a tenant path such as '/org/dev'.
            var r1 = roles.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.Contains('$') ? (r.StartsWith('/') ? r : "/" + r) : r);

            // Keeps names whose prefix is this tenant's path plus '$', compared
            // case-insensitively, and takes the part after the last '$' as the role name.
            var tenantRoleNames = r1.Where(r => !string.IsNullOrEmpty(r) &&
                    r.StartsWith(_tenant.Path + '$', StringComparison.OrdinalIgnoreCase))
                .Select(r => r.Substring(r.LastIndexOf('$') + 1)).ToList();

            // Every user of a non-global tenant also gets the tenant's everyone role, if that role
            // is stored.
            tenantRoleNames.Add(RoleStorageConsts.RoleOrgEveryoneName);

            var tenantRoles = _dbContext.Roles
                .Include(r => r.Permissions)
                .Where(r => r.TenantId == _tenant.Id)
                .Select(r => r.ToBizModel())
                .ToList();
            // All the tenant's roles are loaded first and then filtered in memory by
            // case-insensitive name.
            return tenantRoles.Where(r => tenantRoleNames.Contains(r.Name, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        private List<RoleBizModel> ExtractGlobalRoles(IEnumerable<string> roles)
        {
            // Claims containing '$' name tenant roles and are excluded here.
            var upperRoles = roles.Where(r => !r.Contains('$')).Select(r => r.ToUpper());

            // The everyone role is included whenever it is stored. Other global roles need a null
            // TenantId and a case-insensitive name match.
            return _dbContext.Roles
                .Include(r => r.Permissions)
                .Where(r =>
                    r.Id == RoleStorageConsts.RoleEveryone.Id ||
                    (r.TenantId == null && upperRoles.Contains(r.Name.ToUpper())))
                .Select(r => r.ToBizModel())
                .ToList();
        }

        /// <summary>
        /// 返回当前Tenant及所有父级Tenant的Id
        /// </summary>
        /// <remarks>按森林树模式</remarks>
        /// <returns>从顶级到当前Tenant的Id列表</returns>
        private IEnumerable<string> GetTenantIds()
        {
            if (_tenantIds == null)
            {
                if (_tenant == null)
                {
                    _tenantIds = Enumerable.Empty<string>();
                    return _tenantIds;
                }

                //一次取回路径包含在当前组织路径中的所有组织
                var paths = new List<string>();
                // Walks the path upward: '/a/b/c' yields '/a/b' and then '/a'. The loop stops at
                // index 0, so a top-level path such as '/a' adds nothing.
                var path = _tenant.Path;
                var index = path.LastIndexOf('/');
                while (index > 0)
                {
                    path = path[..index];
                    paths.Add(path);
                    index = path.LastIndexOf('/');
                }

                //按组织层级由顶级到当前组织排序，取出组织编码
                var list = paths.Any() ? _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t => t.Path.Length).Select(t => t.Id)
                    .ToList() : new List<string>();

                // Ancestor paths grow strictly longer toward the current tenant, so ordering by
                // length gives top-down order, and the current id goes last.
                list.Add(_tenant.Id);
                _tenantIds = list;
            }

            return _tenantIds;
        }
    }
}
