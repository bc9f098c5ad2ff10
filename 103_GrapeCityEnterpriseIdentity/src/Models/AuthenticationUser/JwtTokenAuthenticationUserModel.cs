/*
 * Builds an authenticated user from a JWT string. It fills the user's identity from token claims,
 * checks membership in the requested tenant, and derives roles, permissions, custom properties and
 * tenant properties from the database. IsValidUserAsync must run first, because it parses the
 * token and sets the provider, user id and tenant that GetRolesAsync, GetCustomPropsAsync and
 * GetTenantPropsAsync read. Each result is computed once and cached in a field, so later calls
 * return the same value.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Models.AuthenticationUser
{
    public class JwtTokenAuthenticationUserModel : AuthenticationUserModel
    {
        private readonly Database.Interfaces.IExternalUserManagementService _extUserService;
        private readonly Database.Interfaces.ITenantManagementService _tenantService;

        private readonly string _token;
        private readonly string _tenantId;
        private JwtSecurityToken _jwtToken;
        private string _provider;
        private string _userId;
        private string _userName;
        private string _firstName;
        private string _lastName;
        private string _fullName;
        private string _email;
        private string _mobile;
        private string _avatar;
        /// <summary>
        /// Three states: null means not yet checked, false means a check failed or threw, and true
        /// means the token and tenant membership passed.
        /// </summary>
        private bool? _valid;
        private TenantBizModel _tenant;
        private IEnumerable<string> _roles;
        private IDictionary<string, IEnumerable<string>> _customProps = null;
        private IDictionary<string, IEnumerable<string>> _tenantProps = null;
        private IEnumerable<string> _tenantIds = null;

        public JwtTokenAuthenticationUserModel(
            ISDbContext dbContext,
            Database.Interfaces.IExternalUserManagementService extUserService,
            Database.Interfaces.ITenantManagementService tenantService,
            string jwtToken,
            string tenantId)
            : base(dbContext)
        {
            _extUserService = extUserService;
            _tenantService = tenantService;
            _token = jwtToken;

            // A null or empty tenant id becomes the global tenant id, so later comparisons against
            // Consts.GlobalTenant.Id treat it as the global context.
            _tenantId = string.IsNullOrEmpty(tenantId) ? Consts.GlobalTenant.Id : tenantId;
        }

       public override string Provider => _provider;

        public override string UserId => _userId;

        public override string UserName => _userName;

        public override string FirstName => _firstName;

        public override string LastName => _lastName;

        public override string FullName => _fullName;

        public override string Email => _email;

        public override string Mobile => _mobile;

        public override string Avatar => _avatar;

        public string Token => _token;

        /// <summary>
        /// Returns the ids of the current tenant's ancestors, root first, followed by the tenant's
        /// own id. With path "/a/b/c" the loop collects "/a/b" and then "/a" and stops when the
        /// slash is at index 0. The query orders matches by path length, so "/a" comes before
        /// "/a/b". Ancestor paths with no tenant row are left out.
        /// </summary>
        private IEnumerable<string> GetTenantIds()
        {
            if (_tenantIds is null)
            {
                if (_tenant is null)
                {
                    _tenantIds = Enumerable.Empty<string>();
                }
                else
                {
                    var paths = new List<string>();
                    var v = _tenant.Path;
                    var j = v.LastIndexOf('/');
                    while (j > 0)
                    {
                        v = v.Substring(0, j);
                        paths.Add(v);
                        j = v.LastIndexOf('/');
                    }

                    // With a single-segment path such as "/a", no ancestor paths are collected and
                    // the database is not queried.
                    var parents = paths.Any() ? _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t => t.Path.Length).Select(t => t.Id).ToList() : new List<string>();
                    parents.Add(_tenant.Id);
                    _tenantIds = parents;
                }
            }
            return _tenantIds;
        }

        /// <summary>
        /// Returns the current tenant's roles named in the token, plus its everyone role. Role
        /// strings containing '$' get a leading '/' so "a/b$Editor" matches the tenant path "/a/b"
        /// and yields "Editor". The tenant's roles are loaded and then filtered in memory by name,
        /// ignoring case.
        /// </summary>
        private List<RoleBizModel> ExtractTenantRoles(IEnumerable<string> roles)
        {
            if (_tenant is null || _tenant.Id == Consts.GlobalTenant.Id) return new List<RoleBizModel>();
            var filterRoles = roles.Where(r => !string.IsNullOrWhiteSpace(r))
                .Select(r => r.Contains('$') ? (r.StartsWith('/') ? r : '/' + r) : r);

            var tenantRoleNames = filterRoles.Where(r => !String.IsNullOrEmpty(r) && r.StartsWith(_tenant.Path+"$", StringComparison.OrdinalIgnoreCase)).Select(r =>
            {
                // Everything after the last '$' is the role name.
                var pos = r.LastIndexOf('$');
                return r.Substring(pos + 1);
            }).ToList();
            tenantRoleNames.Add(RoleStorageConsts.RoleOrgEveryoneName);


            var tenantRoles = _dbContext.Roles
                .Include(r => r.Permissions)
                .Where(r => r.TenantId == _tenant.Id)
                .Select(r => r.ToBizModel()).ToList();

            var res = tenantRoles.Where(r => tenantRoleNames.Contains(r.Name,StringComparer.OrdinalIgnoreCase)).ToList();

            return res;
        }


        /// <summary>
        /// Only role strings without '$' count here. Names are compared upper-cased, and the
        /// everyone role is always included whatever the token says.
        /// </summary>
        private List<RoleBizModel> ExtractGlobalRoles(IEnumerable<string> roles)
        {
            var upperRoles = roles.Where(r => !r.Contains('$')).Select(r => r.ToUpper());

            var globalRoles = _dbContext.Roles
                .Include(r => r.Permissions)
                .Where(r => r.Id == RoleStorageConsts.RoleEveryone.Id || (r.TenantId == null && upperRoles.Contains(r.Name.ToUpper())))
                .Select(r => r.ToBizModel()).ToList();
            return globalRoles;
        }

        public override async Task<bool> IsValidUserAsync()
        {
            if (_valid != null)
            {
                return _valid.Value;
            }

            // The flag is set to false before any work, so if a step below throws, later calls
            // return false from the cache instead of throwing again.
            _valid = false;

            var handler = new JwtSecurityTokenHandler();
            try
            {
                _jwtToken = handler.ReadJwtToken(_token);
            }
            catch (Exception ex)
            {
                _valid = false;
                throw new Exception("Invalid JWT token detected.", ex);
            }

            _provider = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("idp"))?.Value;
            _userId = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("sub"))?.Value;
            _userName = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("name"))?.Value;

            // Provider, subject and name are required, because role and membership lookups are
            // keyed on provider and user id. The other claims may be absent and then stay null.
            if (string.IsNullOrEmpty(_provider) || string.IsNullOrEmpty(_userId) || string.IsNullOrEmpty(_userName))
            {
                _valid = false;
                throw new Exception("No necessary user information found in the JWT token");
            }

            _firstName = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("given_name"))?.Value;
            _lastName = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("family_name"))?.Value;
            _fullName = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("full_name"))?.Value;
            _email = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("email"))?.Value;
            _mobile = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("phone_number"))?.Value;
            _avatar = _jwtToken.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("avatar"))?.Value;

            // 验证用户是否属于指定租户
            if (!Util.IsGlobalTenant(_tenantId))
            {
                // The tenant is only loaded outside the global context. In the global context
                // _tenant stays null, which the role and property methods use to skip
                // tenant-specific work.
                _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                if (_tenant == null)
                {
                    _valid = false;
                    throw new TenantDoesNotExistException(_tenantId, null);
                }
                // 用户是否属于某个指定的租户
                var isInOrg = await _extUserService.IsExternalUserInOrganizationAsync(_userId, _provider, _tenantId);
                if (!isInOrg)
                {
                    _valid = false;
                    throw new UserDoesNotBelongToTenantException(_userId, _tenantId, _userName, _tenant.Path);
                }
            }
            else
            {
                _tenant = null;
            }

            _valid = true;
            return _valid.Value;
        }

        /// <summary>
        /// Depends on _userId, _provider and _tenant having been set by IsValidUserAsync. The
        /// result mixes role names, enabled permission names and the tenant id into one
        /// case-insensitive distinct list.
        /// </summary>
        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles is null)
            {
                var roles = await _extUserService.GetExternalUserRolesAsync(_userId, _provider, _tenantId);

                var globalRoles = ExtractGlobalRoles(roles);
                var tenantRoles = ExtractTenantRoles(roles);

                if (_tenant != null && Consts.GlobalTenant.Id != _tenantId)
                {
                    // 检查当前用户的角色是否为【系统管理员】，
                    // 如果是，则不管其在当前租户中的角色是否为【租户管理员】，都为其添加【租户管理员】角色

                    var sysAdmin = globalRoles.FirstOrDefault(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                    if (sysAdmin != null)
                    {
                        // Inside a tenant, a system administrator loses the global admin role and
                        // instead gets that tenant's admin role. The tenant admin role is added
                        // only if the user lacks it and the role exists.
                        globalRoles.Remove(sysAdmin);

                        var isOrgAdmin = tenantRoles.Any(r => r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                        if (!isOrgAdmin)
                        {
                            var sysOrgAdmin = _dbContext.Roles.Include(r => r.Permissions).Where(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper()).FirstOrDefault()?.ToBizModel();
                            if (sysOrgAdmin != null)
                            {
                                tenantRoles.Add(sysOrgAdmin);
                            }
                        }
                    }
                }

                // This concatenation is lazy. The loop below changes the Permissions of the role
                // objects held in the two lists, so later enumerations see the filtered
                // permissions.
                var allRoles = globalRoles.Concat(tenantRoles);

                var p = await _dbContext.Permissions.AsNoTracking().Where(p => p.Enabled).ToListAsync();
                var permissions = p.ToList();
                foreach (var role in allRoles)
                {
                    // A role keeps only the permission names that match an enabled permission,
                    // ignoring case.
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => String.Equals(p1, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }

                // A global role is emitted as its bare name, and a tenant role as tenantId$name,
                // for example "t1$Editor". Roles whose Id equals their TenantId are left out.
                var globalRolesStr = allRoles.Where(r => r.Id != r.TenantId).Select(r => string.IsNullOrEmpty(r.TenantId) ? r.Name : (r.TenantId + '$' + r.Name));
                var tenantRolesStr = allRoles.SelectMany(rp => rp.Permissions);
                var tenantIdStr = _tenant is null || String.Equals(_tenantId, Consts.GlobalTenant.Id) ? new string[] { } : new[] { _tenant.Id };
                // The stored sequence is deferred, so each enumeration recomputes the strings from
                // the same cached role objects.
                _roles = globalRolesStr.Concat(tenantRolesStr).Concat(tenantIdStr).Distinct(StringComparer.OrdinalIgnoreCase);
            }
            return _roles;
        }

        /// <summary>
        /// Reads _jwtToken, so IsValidUserAsync must have parsed the token first. Only non-built-in
        /// claim mappings whose property name matches a custom property, ignoring case, are used.
        /// </summary>
        protected override async Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            if (_customProps is null)
            {
                _customProps = new Dictionary<string, IEnumerable<string>>();
                var tmpQuery =
                    from cm in _dbContext.ClaimMappings.Where(cm => cm.IsBuiltIn == false)
                    join cp in _dbContext.CustomizeProperties
                        on cm.PropName.ToUpper() equals cp.Name.ToUpper()
                    select new { cm.Name, cm.PropName, cp.Multivalued };
                var properties = await tmpQuery.AsNoTracking().ToListAsync();
                foreach (var property in properties)
                {
                    var propValues = _jwtToken.Claims.Where(c => c.Type.IgnoreCaseEquals(property.Name))
                        .Select(c => c.Value ?? string.Empty).ToList();
                    // A mapped claim that is missing from the token yields one empty string, so
                    // every mapped property gets an entry.
                    if (!propValues.Any())
                    {
                        propValues.Add(string.Empty);
                    }

                    // A property that is not multivalued keeps only the first claim value. If two
                    // mappings target the same property, TryAdd keeps the first one and ignores
                    // the rest.
                    _customProps.TryAdd(property.PropName, property.Multivalued ? propValues : new[] { propValues.First() });
                }
            }
            return _customProps;
        }


        /// <summary>
        /// Returns null in the global context, because no tenant was loaded. The dictionary starts
        /// from the tenant's own properties and adds lowercase keys "id", "name" and "path". Add
        /// throws if a tenant property already uses one of those keys.
        /// </summary>
        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            if (_tenantProps is null && _tenant != null)
            {
                _tenantProps = _tenant.Props.ToDictionary(p => p.Name, p => p.Values.AsEnumerable());
                _tenantProps.Add(nameof(_tenant.Id).ToLower(), new[] { _tenant.Id });
                _tenantProps.Add(nameof(_tenant.Name).ToLower(), new[] { _tenant.Name });
                _tenantProps.Add(nameof(_tenant.Path).ToLower(), new[] { _tenant.Path });
                if (!String.Equals(_tenantId, Consts.GlobalTenant.Id))
                {
                    var idPath = GetTenantIds();
                    if (!idPath.IsNullOrEmpty())
                    {
                        // Ids ["r", "m", "t1"] give the idpath value "/r/m/t1".
                        var p = string.Join('/', idPath);
                        _tenantProps.Add("IdPath".ToLower(), new[] { '/' + p });
                    }
                }
            }
            return Task.FromResult(_tenantProps);
        }
    }
}
