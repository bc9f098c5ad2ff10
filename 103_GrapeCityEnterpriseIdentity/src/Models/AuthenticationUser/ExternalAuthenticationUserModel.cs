/*
 * Authenticates a user from an externally issued token and exposes the user's identity, roles and
 * tenant data. IsValidUserAsync has to run first: it validates the token, loads the user
 * descriptor, context and profile claims, records the user's organization and role paths, and
 * resolves and checks the requested tenant. GetRolesAsync, GetCustomPropsAsync and
 * GetTenantPropsAsync read the fields it fills, such as _tenant and _userContext. Each caches its
 * result in a field, so it is computed once per instance. Roles merge global roles, tenant roles
 * matched from "path$name" strings, and enabled permission names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Exceptions;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Utility;
using UtilCollectionExtensions = GrapeCity.Enterprise.Identity.Extensions.CollectionExtensions;

namespace GrapeCity.Enterprise.Identity.Models.AuthenticationUser
{
    public class ExternalAuthenticationUserModel : AuthenticationUserModel
    {
        readonly ISecurityProvider _securityProvider;
        readonly IExternalUserManagementService _extUserService;
        readonly ITenantManagementService _tenantService;
        readonly string _token;
        readonly string _tenantId;

        /// <summary>
        /// These fields stay null until IsValidUserAsync fills them.
        /// </summary>
        IExternalUserDescriptor _userDescriptor;
        IExternalUserContext _userContext;
        string _firstName;
        string _lastName;
        string _fullName;
        string _email;
        string _mobile;
        string _avatar;
        /// <summary>
        /// Null means not yet checked; false means the check failed or is still running; true means
        /// every check passed.
        /// </summary>
        bool?  _valid;
        TenantBizModel  _tenant;
        IEnumerable<string> _roles;
        IDictionary<string, IEnumerable<string>> _customProps;
        IDictionary<string, IEnumerable<string>> _tenantProps;
        /// <summary>
        /// Cached ancestor-to-self tenant id chain built by GetTenantIds.
        /// </summary>
        IEnumerable<string> _tenantIds;

        public ExternalAuthenticationUserModel(ISDbContext dbContext, ISecurityProvider securityProvider,
                IExternalUserManagementService extUserService, ITenantManagementService tenantService,
                string externalToken, string tenantId) : base(dbContext)
        {
            _securityProvider = securityProvider;
            _extUserService   = extUserService;
            _tenantService    = tenantService;
            _token            = externalToken;
            // A null or empty tenant id falls back to the global tenant id.
            _tenantId         = string.IsNullOrEmpty(tenantId) ? Consts.GlobalTenant.Id : tenantId;
        }

        /// <summary>
        /// These read _userDescriptor, so reading them before IsValidUserAsync has set it throws a
        /// NullReferenceException.
        /// </summary>
        public override string Provider => _userDescriptor.ExternalProvider;
        public override string UserId   => _userDescriptor.ExternalUserId;
        public override string UserName => _userDescriptor.ExternalUserName;

        public override string FirstName => _firstName;
        public override string LastName  => _lastName;
        public override string FullName  => _fullName;
        public override string Email     => _email;
        public override string Mobile    => _mobile;
        public override string Avatar    => _avatar;

        public string  Token => _token;

        /// <summary>
        /// Builds the chain of tenant ids from the root down to _tenant. For the path "/a/b/c", the
        /// loop collects "/a/b" and then "/a", and it stops when the only slash left is at index 0.
        /// A path with no inner slash yields just [_tenant.Id].
        /// </summary>
        IEnumerable<string> GetTenantIds()
        {
            if (_tenantIds == null)
            {
                if (_tenant == null)
                {
                    _tenantIds = Enumerable.Empty<string>();
                }
                else
                {
                    var paths = new List<string>();
                    var orgPath = _tenant.Path;
                    var index = orgPath.LastIndexOf('/');
                    while (index > 0)
                    {
                        orgPath = orgPath.Substring(0, index);
                        paths.Add(orgPath);
                        index = orgPath.LastIndexOf('/');
                    }
                    // Each ancestor path is a prefix of the next, so ordering by length gives
                    // root-first order. Ancestor paths that have no tenant row are skipped.
                    var tenantIds = paths.Any() ?
                        _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t => t.Path.Length).Select(t => t.Id).ToList() :
                        new List<string>();
                    tenantIds.Add(_tenant.Id);
                    _tenantIds = tenantIds;
                }
            }
            return _tenantIds;
        }

        /// <summary>
        /// Keeps the roles that the provider scoped to the current tenant with the "path$name"
        /// form, plus the tenant's everyone role.
        /// </summary>
        List<RoleBizModel> ExtractTenantRoles(IEnumerable<string> roles)
        {
            // Returns an empty list when there is no tenant or the tenant is global, because
            // tenant-scoped roles do not apply there.
            if (_tenant == null || _tenant.Id == Consts.GlobalTenant.Id)
                return new List<RoleBizModel>();

            // Scoped role strings get a leading slash so they can be compared with tenant paths.
            // For example, "a/b$Editor" becomes "/a/b$Editor". Strings without '$' pass through
            // unchanged.
            var binder = roles.Where(r => !string.IsNullOrWhiteSpace(r))
                              .Select(r => r.Contains('$') ? r.StartsWith('/') ? r : "/" + r : r);
            // The prefix must be the tenant path followed by '$', compared case-insensitively. The
            // text after the last '$' is the role name. For tenant path "/a/b", "/a/b$Editor"
            // gives "Editor".
            var tenantRoleNames = binder.Where( r => !string.IsNullOrEmpty(r) && 
                            r.StartsWith(_tenant.Path+'$', StringComparison.OrdinalIgnoreCase))
                                .Select( r =>r.Substring(r.LastIndexOf('$')+1)).ToList();

            // Adds the org everyone role so that every member of the tenant receives it, if the
            // tenant defines it.
            tenantRoleNames.Add(RoleStorageConsts.RoleOrgEveryoneName);

            // query rolemodel for this tenant
            var tenantRoles = _dbContext.Roles.Include(r => r.Permissions).Where(r => r.TenantId == _tenant.Id)
                                        .Select(r => r.ToBizModel()).ToList();

            // Loads all roles of the tenant, then keeps those whose names are in the list,
            // ignoring case.
            return   tenantRoles.Where(r => tenantRoleNames.Contains(r.Name, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Global roles are tenant-less roles whose names match unscoped role strings, ignoring
        /// case. The everyone role is always included by its id.
        /// </summary>
        List<RoleBizModel> ExtractGlobalRoles(IEnumerable<string> roles)
        {
            var upperRoles  = roles.Where(r => !r.Contains('$')).Select( r=> r.ToUpper());
            return  _dbContext.Roles.Include(r=>r.Permissions).Where(r => r.Id == RoleStorageConsts.RoleEveryone.Id ||
                    (r.TenantId == null && upperRoles.Contains(r.Name.ToUpper()))).Select(r => r.ToBizModel()).ToList();
        }

        /// <summary>
        /// Returns the cached result when one exists. Each failure throws an exception instead of
        /// returning false.
        /// </summary>
        public override async Task<bool> IsValidUserAsync()
        {
            if (_valid != null)
            {
                // After a thrown failure, _valid stays false, so later calls return false without
                // throwing.
                return (bool)_valid;
            }

            // Set before the awaits so a call during or after a failed validation sees false; it
            // becomes true only after every check passes.
            _valid = false;

            // The token is checked before any user data is fetched with it.
            bool valid = await _securityProvider.ValidateTokenAsync(_token);
            if (!valid)
            {
                _valid = false;
                throw new Exception($"Invalid token detected for security provider '{_securityProvider.ProviderName}'.");
            }

            // Get info from security provider
            _userDescriptor  = await _securityProvider.GetUserDescriptorAsync(_token);
            _userContext     = await _securityProvider.GetUserContextAsync(_token);
            _firstName       = await _userContext.GetValueAsync("given_name");
            _lastName        = await _userContext.GetValueAsync("family_name");
            _fullName        = await _userContext.GetValueAsync("full_name");
            _email           = await _userContext.GetValueAsync("email");
            _mobile          = await _userContext.GetValueAsync("phone_number");
            _avatar          = await _userContext.GetValueAsync("avatar");

            // Get organizations from security provider
            var orgPaths     = await _securityProvider.GetUserOrganizationsAsync(_token);
            // The revised organization paths are used both for recording and for the tenant
            // membership check below.
            var revisedOrgPaths = Util.ReviseTenantPaths(orgPaths);

            // Record external user's organization path(s)
            await _extUserService.AddOrUpdateExternalUserOrganizationsAsync(_userDescriptor.ExternalUserId,
                                                           _userDescriptor.ExternalProvider, revisedOrgPaths);

            // Get roles from security provider
            var roles        = await _securityProvider.GetUserRolesAsync(_token);
            var revisedRoles = Util.ReviseRolePaths(roles);

            // Record external user's role path(s)
            await _extUserService.AddOrUpdateExternalUserRolesAsync(_userDescriptor.ExternalUserId,
                                                           _userDescriptor.ExternalProvider, revisedRoles);

            // Without a tenant service, _tenant stays null, and the tenant roles and tenant props
            // come out empty or null.
            if (!string.IsNullOrWhiteSpace(_tenantId) && _tenantService != null)
            {
                _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                if (_tenant == null)
                {
                    _valid = false;
                    throw new TenantDoesNotExistException(_tenantId, null);
                }

                // The global tenant skips the membership check, so any user with a valid token
                // belongs to it.
                if (_tenantId != Consts.GlobalTenant.Id)
                {
                    // The requested tenant's id has to appear among the tenants found for the
                    // user's revised organization paths.
                    var splits = await _tenantService.FindBizModelsByPathsAsync(revisedOrgPaths, false);
                    var tenants = splits;
                    // check if org paths contains tenant's
                    if (!tenants.Any(t => t.Id == _tenantId))
                    {
                        _valid = false;
                        throw new UserDoesNotBelongToTenantException(_userDescriptor.ExternalUserId, _tenantId,
                                        _userDescriptor.ExternalUserName, _tenant.Path);
                    }
                }
            }
            else
            {
                _tenant = null;
            }

            // Set to true only after the token, tenant and membership checks have all passed.
            _valid = true;
            return (bool) _valid;
        }

        /// <summary>
        /// Roles are fetched again from the provider in raw form; the revised list from
        /// IsValidUserAsync is not used. The result contains role names, permission names and, for
        /// a non-global tenant, the tenant id.
        /// </summary>
        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles == null)
            {
                // Get roles from security provider
                var uperRoles = await _securityProvider.GetUserRolesAsync(_token);
                var globalRoles = ExtractGlobalRoles(uperRoles);
                var tenantRoles = ExtractTenantRoles(uperRoles);
                // check if it's tenant administrator
                if (_tenant != null && Consts.GlobalTenant.Id != _tenantId)
                {
                    var adminRole = globalRoles.FirstOrDefault(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                    if (adminRole != null)
                    {
                        globalRoles.Remove(adminRole);
                        var isOrgAdmin = tenantRoles.Any(r => r.Name.ToUpper() ==
                                            RoleStorageConsts.RoleOrgAdminName.ToUpper());
                        if (!isOrgAdmin)
                        {
                            var orgAdminRoleBizModel = _dbContext.Roles.Include(r => r.Permissions)
                                             .FirstOrDefault( r => r.TenantId == _tenant.Id &&
                                                    r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper())
                                             ?.ToBizModel();
                            if (orgAdminRoleBizModel != null)
                            {
                                tenantRoles.Add(orgAdminRoleBizModel);
                            }
                        }
                    }
                }
                var allRoles = globalRoles.Concat(tenantRoles);
                // The enabled permissions are loaded once. Each role's permission names are then
                // filtered to that list, ignoring case, so disabled or unknown permissions drop
                // out.
                var permissions = await _dbContext.Permissions.AsNoTracking()
                                        .Where(p => p.Enabled).ToListAsync();
                foreach (var role in allRoles)
                {
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 =>
                                    string.Equals(p1, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }
                // Global roles appear by bare name and tenant roles as "tenantId$name". For
                // example, role "Editor" in tenant "t1" gives "t1$Editor". Roles whose id equals
                // their tenant id are left out.
                var allRoleNames = allRoles.Where(r => r.Id != r.TenantId).Select(
                                            r => string.IsNullOrEmpty(r.TenantId) ? r.Name : (r.TenantId + '$' + r.Name));
                var permissionNames = allRoles.SelectMany(rp => rp.Permissions);
                // In a non-global tenant, the tenant's own id is added to the output list as well.
                var globalTenantId = (_tenant!=null && !string.Equals(_tenantId,Consts.GlobalTenant.Id)) ?
                                    new[] { _tenant.Id } : new string[]{};
                // Names that match regardless of case appear only once.
                _roles = allRoleNames.Concat(permissionNames).Concat(globalTenantId).Distinct(StringComparer.OrdinalIgnoreCase);
            }
            return _roles;
        }

        /// <summary>
        /// Reads custom claims for the non-built-in claim mappings whose property name matches a
        /// customize property, ignoring case. It needs _userContext from IsValidUserAsync.
        /// </summary>
        protected override async Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            if (_customProps == null)
            {
                _customProps = new Dictionary<string, IEnumerable<string>>();
                // Load (not builtin) claims mapping from database
                var claimsMapping = _dbContext.ClaimMappings.Where(cm => !cm.IsBuiltIn)
                    .Join(_dbContext.CustomizeProperties, cm => cm.PropName.ToUpper(), cp => cp.Name.ToUpper(),
                        (cm, cp) => new
                        {
                            cm.Name, cm.PropName, cp.Multivalued
                        }).ToList();

                // Multivalued properties take every value of the claim. Others wrap the single
                // value in a one-element array. TryAdd keeps the first entry when a claim name
                // repeats.
                foreach (var claim in claimsMapping)
                {
                    if (claim.Multivalued)
                    {
                        var values = await _userContext.GetValuesAsync(claim.Name);
                        _customProps.TryAdd(claim.Name, values);
                    }
                    else
                    {
                        var value = await _userContext.GetValueAsync(claim.Name);
                        _customProps.TryAdd(claim.Name, new[] { value });
                    }
                }
            }
            return _customProps;
        }

        /// <summary>
        /// Returns null when there is no tenant. Otherwise the tenant's own props are joined by
        /// lowercase "id", "name" and "path" entries. Add throws if a tenant prop already uses one
        /// of those keys.
        /// </summary>
        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            if (_tenantProps == null && _tenant != null)
            {
                _tenantProps = _tenant.Props.ToDictionary(p => p.Name, p => p.Values.AsEnumerable());
                _tenantProps.Add("Id".ToLower(), new[] { _tenant.Id });
                _tenantProps.Add("Name".ToLower(), new[] { _tenant.Name });
                _tenantProps.Add("Path".ToLower(), new[] { _tenant.Path });
                if (!string.Equals(_tenantId, Consts.GlobalTenant.Id))
                {
                    var ids = GetTenantIds();
                    if (!UtilCollectionExtensions.IsNullOrEmpty(ids))
                    {
                        // Joins the root-first chain into a path of ids. For example,
                        // ["r","m","t"] becomes "/r/m/t".
                        var idPath = string.Join('/', ids);
                        _tenantProps.Add("IdPath".ToLower(), new[] { $"/{idPath}" });
                    }
                }
            }
            return Task.FromResult(_tenantProps);
        }
    }
}
