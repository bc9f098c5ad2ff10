/*
 * Builds a signed-in user from a token issued by an external security provider, on top of the base
 * user model and the database context it holds. IsValidUserAsync must run first: it checks the
 * token, loads the user descriptor, claim context and profile values, and, when a tenant id was
 * given, loads that tenant and checks that the user belongs to it. The role, custom-property and
 * tenant-property methods then read that state, combining provider role names and claims with
 * roles, permissions, claim mappings and tenant ancestors from the database. Each result is
 * computed once and cached in a field for the life of the instance.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    using GrapeCity.Enterprise.Identity.Database;
    using GrapeCity.Enterprise.Identity.Database.Initializer;
    using GrapeCity.Enterprise.Identity.Database.Interfaces;
    using GrapeCity.Enterprise.Identity.Database.Models;
    using GrapeCity.Enterprise.Identity.Exceptions;
    using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
    using GrapeCity.Enterprise.Identity.Extensions;
    using GrapeCity.Enterprise.Identity.SecurityProvider;
    using GrapeCity.Enterprise.Identity.Utility;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ExternalAuthenticationUserModel : AuthenticationUserModel
    {
        private readonly ISecurityProvider _securityProvider;
        private readonly ITenantManagementService _tenantService;
        /// <summary>
        /// The raw external token; every provider call in this class receives it unchanged.
        /// </summary>
        private readonly string _token;
        private readonly string _tenantId;

        private IExternalUserDescriptor _userDescriptor;
        private IExternalUserContext _userContext;
        private string _firstName;
        private string _lastName;
        private string _fullName;
        private string _email;
        private string _mobile;
        private string _avatar;
        /// <summary>
        /// Null means not yet checked; false records a failed check, so a later call returns false
        /// without calling the provider or throwing again.
        /// </summary>
        private bool? _valid;
        /// <summary>
        /// Stays null when no tenant id or no tenant service was supplied, which turns off tenant
        /// roles, the tenant id role entry and tenant props.
        /// </summary>
        private TenantBizModel _tenant;
        private IEnumerable<string> _roles;
        private IDictionary<string, IEnumerable<string>> _customProps;
        private IDictionary<string, IEnumerable<string>> _tenantProps;

        private IEnumerable<string> _tenantIds;

        /// <summary>
        /// No provider or database work happens here; it is all deferred to IsValidUserAsync and
        /// the cached getters.
        /// </summary>
        public ExternalAuthenticationUserModel(ISDbContext dbContext, ISecurityProvider securityProvider,
            ITenantManagementService tenantService, string externalToken, string tenantId)
            : base(dbContext)
        {
            _securityProvider = securityProvider;
            _tenantService = tenantService;
            _token = externalToken;
            _tenantId = tenantId;
        }

        /// <summary>
        /// These three read the descriptor that IsValidUserAsync sets, so reading them before a
        /// successful validation throws NullReferenceException.
        /// </summary>
        public override string Provider => _userDescriptor.ExternalProvider;

        public override string UserId => _userDescriptor.ExternalUserId;

        public override string UserName => _userDescriptor.ExternalUserName;

        public override string FirstName => _firstName;

        public override string LastName => _lastName;

        public override string FullName => _fullName;

        public override string Email => _email;

        public override string Mobile => _mobile;

        public override string Avatar => _avatar;

        /// <summary>
        /// Builds ancestor ids root-first, then the selected tenant's id. For path "/a/b/c" the
        /// loop yields "/a/b" then "/a", and the query returns the ids of "/a" and "/a/b" in that
        /// order.
        /// </summary>
        private IEnumerable<string> GetTenantIds()
        {
            if (_tenantIds == null)
            {
                if (_tenant == null)
                {
                    _tenantIds = Enumerable.Empty<string>();
                }
                else
                {
                    List<string> paths = new List<string>();
                    string p = _tenant.Path;
                    int c = p.LastIndexOf('/');
                    // The check c > 0 stops at the leading slash, so "/" itself is never added; a
                    // path like "/a" produces no ancestors and only the tenant's own id is
                    // returned.
                    while (c > 0)
                    {
                        p = p.Substring(0, c);
                        paths.Add(p);
                        c = p.LastIndexOf('/');
                    }

                    // Ancestor paths with no matching tenant row are simply absent from the
                    // result, and the query is skipped entirely when there are no ancestors.
                    List<string> ids = paths.Any() ? _dbContext.Tenants.Where(t => paths.Contains(t.Path))
                        .OrderBy(t => t.Path.Length).Select(t => t.Id).ToList() : new List<string>();
                    ids.Add(_tenant.Id);
                    _tenantIds = ids;
                }
            }

            return _tenantIds;
        }

        private List<RoleBizModel> ExtractTenantRoles(IEnumerable<string> roles)
        {
            if (_tenant == null)
            {
                return new List<RoleBizModel>();
            }
            else
            {
                // Names containing '$' get a leading '/', so "a/b$Editor" becomes "/a/b$Editor"
                // and matches a tenant whose path is "/a/b", yielding the role name "Editor".
                IEnumerable<string> r = roles.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r =>
                    r.Contains('$') ? (r.StartsWith('/') ? r : "/" + r) : r);
                // The '$' after the path stops "/a/b/c$X" from matching tenant "/a/b"; only the
                // text after the last '$' is kept as the role name.
                List<string> tenantRoleNames = r.Where(r => !string.IsNullOrEmpty(r) &&
                    r.StartsWith(_tenant.Path + "$", StringComparison.OrdinalIgnoreCase))
                    .Select(r => r.Substring(r.LastIndexOf('$') + 1)).ToList();
                // The org Everyone name is always added, so each tenant user receives that role
                // whenever the tenant defines it.
                tenantRoleNames.Add(RoleStorageConsts.RoleOrgEveryoneName);

                // All roles of the tenant are loaded with their permissions and then matched by
                // name ignoring case.
                List<RoleBizModel> tenantRoles = _dbContext.Roles.Include(r => r.Permissions)
                    .Where(r => r.TenantId == _tenant.Id).Select(r => r.ToBizModel()).ToList();
                return tenantRoles.Where(r => tenantRoleNames.Contains(r.Name,
                    StringComparer.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>
        /// With a tenant selected, a global Admin name from the provider is kept here;
        /// GetRolesAsync then removes it and maps it to the org admin role.
        /// </summary>
        private List<RoleBizModel> ExtractGlobalRoles(IEnumerable<string> roles)
        {
            // No invalid globle role names contained
            IEnumerable<string> upperRoles = _tenant == null ?
                roles.Where(r => !r.Contains('$')).Select(r => r.ToUpper()) :
                roles.Where(r => !r.Contains('$')).Select(r => r.ToUpper());

            // With no global names from the provider the result is empty, so even the Everyone
            // role is not returned in that case.
            if (upperRoles.IsNullOrEmpty())
            {
                return new List<RoleBizModel>();
            }

            // Returns the Everyone role plus global roles, those with no tenant id, whose names
            // match ignoring case.
            return _dbContext.Roles.Include(r => r.Permissions)
                .Where(r => (r.Id == RoleStorageConsts.RoleEveryone.Id) ||
                (r.TenantId == null && upperRoles.Contains(r.Name.ToUpper())))
                .Select(r => r.ToBizModel()).ToList();
        }

        public override async Task<bool> IsValidUserAsync()
        {
            if (_valid == null)
            {

                // Validation runs only on the first call; a false result is cached before the
                // exception is thrown.
                bool b = await _securityProvider.ValidateTokenAsync(_token);
                if (!b)
                {
                    _valid = false;
                    throw new Exception("Invalid token detected for security provider "
                        + $"'{_securityProvider.ProviderName}'.");
                }

                _userDescriptor = await _securityProvider.GetUserDescriptorAsync(_token);
                _userContext = await _securityProvider.GetUserContextAsync(_token);
                // Profile values come from standard claim names in the provider's user context.
                _firstName = await _userContext.GetValueAsync("given_name");
                _lastName = await _userContext.GetValueAsync("family_name");
                _fullName = await _userContext.GetValueAsync("full_name");
                _email = await _userContext.GetValueAsync("email");
                _mobile = await _userContext.GetValueAsync("phone_number");
                _avatar = await _userContext.GetValueAsync("avatar");

                // A tenant is selected only when both a non-blank tenant id and a tenant service
                // are present; otherwise the user is treated as global.
                if (!string.IsNullOrWhiteSpace(_tenantId) && _tenantService != null)
                {
                    _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                    if (_tenant == null)
                    {
                        _valid = false;
                        throw new TenantDoesNotExistException(_tenantId, null);
                    }

                    // Membership is proved by resolving the user's organizations to tenants and
                    // requiring the requested tenant's id among them.
                    string[] orgs = await _securityProvider.GetUserOrganizationsAsync(_token);
                    IEnumerable<string> paths = Util.ReviseTenantPaths(orgs);
                    IEnumerable<TenantBizModel> tenants = await _tenantService.FindBizModelsByPathsAsync(paths, false);
                    if (!tenants.Any(t => t.Id == _tenantId))
                    {
                        _valid = false;
                        throw new UserDoesNotBelongToTenantException(
                            _userDescriptor.ExternalUserId, _tenantId,
                            _userDescriptor.ExternalUserName, _tenant.Path);
                    }
                }
                else
                {
                    _tenant = null;
                }

                _valid = true;
            }

            return _valid.Value;
        }

        /// <summary>
        /// Produces role names, permission strings and the tenant id as one case-insensitive
        /// distinct list of claims.
        /// </summary>
        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles == null)
            {
                // Admin and Everyone are global roles
                // Tenant roles does not support Admin and Everyone
                string[] r = await _securityProvider.GetUserRolesAsync(_token);
                List<RoleBizModel> globalRoles = ExtractGlobalRoles(r);
                List<RoleBizModel> tenantRoles = ExtractTenantRoles(r);
                // For a tenant user, the global Admin role is swapped for the tenant's org admin
                // role, which is looked up only when the provider did not already grant it.
                if (_tenant != null)
                {
                    // Remove global Admin for tenant users
                    RoleBizModel admin = globalRoles.FirstOrDefault(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                    if (admin != null)
                    {
                        globalRoles.Remove(admin);

                        bool exist = tenantRoles.Any(r => r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());

                        // Add org admin for tenant users when missing
                        if (!exist)
                        {
                            RoleBizModel orgAdmin = _dbContext.Roles.Include(r => r.Permissions)
                                .Where(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper())
                                .FirstOrDefault()?.ToBizModel();
                            if (orgAdmin != null)
                            {
                                tenantRoles.Add(orgAdmin);
                            }
                        }
                    }
                }

                // Example: global role "Reader" with permission "p1" and tenant "T1" role "Editor"
                // give "Reader", "T1$Editor", "p1" and "T1".
                List<RoleBizModel> roles = globalRoles.Concat(tenantRoles).ToList();
                // Names of tenant exclusive roles contain separator '$'
                IEnumerable<string> roleNames = roles.Where(r => r.Id != r.TenantId).Select(
                    r => string.IsNullOrEmpty(r.TenantId) ? r.Name : $"{r.TenantId}${r.Name}");
                IEnumerable<string> permissions = roles.SelectMany(rp => rp.Permissions);
                string[] tenantId = _tenant == null ? Array.Empty<string>() : new[] { _tenant.Id };
                // The query is deferred, so it is enumerated when callers iterate, over lists
                // already built here.
                _roles = roleNames.Concat(permissions).Concat(tenantId).Distinct(StringComparer.OrdinalIgnoreCase);
            }

            return _roles;
        }

        /// <summary>
        /// Requires the user context set by IsValidUserAsync; values are read per claim mapping
        /// rather than from a fixed list.
        /// </summary>
        protected override async Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            if (_customProps == null)
            {
                // Start loading _customProps
                _customProps = new Dictionary<string, IEnumerable<string>>();

                // Query the customize properties
                var query = from cm in _dbContext.ClaimMappings.Where(cm => !cm.IsBuiltIn)
                            join cp in _dbContext.CustomizeProperties
                            on cm.PropName.ToUpper() equals cp.Name.ToUpper()
                            select new
                            {
                                cm.Name,
                                cm.PropName,
                                cp.Multivalued,
                            };
                var results = query.ToList();

                foreach (var result in results)
                {
                    IEnumerable<string> values;
                    if (result.Multivalued)
                    {
                        values = await _userContext.GetValuesAsync(result.Name);
                    }
                    else
                    {
                        // A single-valued claim is wrapped in a one-element array, which holds
                        // whatever the context returned, including null.
                        string value = await _userContext.GetValueAsync(result.Name);
                        values = new[] { value };
                    }
                    // Keys are the claim names; when two mappings share a name, the first one
                    // loaded is kept.
                    _customProps.TryAdd(result.Name, values);
                }
            }

            return _customProps;
        }

        /// <summary>
        /// With no tenant selected the task yields null rather than an empty dictionary.
        /// </summary>
        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            return Task.Run(() =>
            {
                if (_tenantProps == null && _tenant != null)
                {
                    // The tenant's own props come first; id, name, path and idpath are then added
                    // under lowercase keys.
                    _tenantProps = _tenant.Props.ToDictionary(p => p.Name, p => p.Values.AsEnumerable());
                    _tenantProps.Add("Id".ToLower(), new[] { _tenant.Id });
                    _tenantProps.Add("Name".ToLower(), new[] { _tenant.Name });
                    _tenantProps.Add("Path".ToLower(), new[] { _tenant.Path });
                    IEnumerable<string> ids = GetTenantIds();
                    if (!ids.IsNullOrEmpty())
                    {
                        // Ancestor ids "A" and "B" with tenant id "C" give the idpath "/A/B/C".
                        string path = string.Join('/', ids);
                        _tenantProps.Add("IdPath".ToLower(), new[] { $"/{path}" });
                    }
                }

                return _tenantProps;
            });
        }
    }
}
