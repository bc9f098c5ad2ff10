/*
 * Presents a locally stored user to the authentication layer: it checks that the user belongs to
 * the requested tenant, then builds role claims, custom claim values and tenant properties from
 * the database. IsValidUserAsync is the only method that loads _tenant, which GetRolesAsync,
 * GetTenantPropsAsync and GetTenantIds read, so validation must run first; otherwise they act as
 * if no tenant applies. Each loader caches its result in a field on first call, so an instance
 * reflects the database as it was when each value was first requested.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Models.AuthenticationUser
{

    public class InternalAuthenticationUserModel : AuthenticationUserModel
    {
        public InternalAuthenticationUserModel(ISDbContext dbContext, UserModel user, string tenantId, ITenantManagementService tenantService) : base(dbContext)
        {
            _user = user;
            // A null or empty tenant id is replaced by the global tenant id, so later code
            // compares against that id instead of testing for emptiness.
            _tenantId = string.IsNullOrEmpty(tenantId) ? Consts.GlobalTenant.Id : tenantId;
            _tenantService = tenantService;
        }


        private readonly UserModel _user;
        private readonly string _tenantId;
        private readonly ITenantManagementService _tenantService;

        /// <summary>
        /// Null means validation has not run yet; after the first call it holds the cached answer.
        /// </summary>
        private bool? _valid;


        /// <summary>
        /// Assigned only in IsValidUserAsync; stays null when no tenant check ran, and the role and
        /// tenant-property logic then takes its no-tenant branches.
        /// </summary>
        private TenantBizModel _tenant;
        private IEnumerable<string> _roles;
        private IDictionary<string, IEnumerable<string>> _customProps;
        private IDictionary<string, IEnumerable<string>> _tenantProps;
        private IEnumerable<string> _tenantIds;

        public override string Provider => _user.ProviderId;

        public override string UserId => _user.Id;


        public override string UserName => _user.Username;

        public override string FirstName => _user.FirstName;

        public override string LastName => _user.LastName;

        public override string FullName => _user.FullName;

        public override string Email => _user.Email;

        public override string Mobile => _user.Mobile;

        public override string Avatar => _user.Avatar;

        /// <summary>
        /// Builds the ancestor chain of the current tenant, root first, ending with its own id. For
        /// path "/a/b/c" the loop collects "/a/b" then "/a" and stops when the next slash is at
        /// index 0.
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
                    var paths = new List<string>();
                    var tmp = _tenant.Path;
                    var deeper = tmp.LastIndexOf('/');
                    while (deeper > 0)
                    {
                        tmp = tmp.Substring(0, deeper);
                        paths.Add(tmp);

                        deeper = tmp.LastIndexOf('/');
                    }

                    // Ordering by path length puts shorter ancestor paths first, giving
                    // root-to-leaf order; when there are no ancestor paths the database is not
                    // queried.
                    var result = paths.Any()
                        ? _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t => t.Path.Length).Select(t => t.Id).ToList()
                        : new List<string>();
                    result.Add(_tenant.Id);
                    _tenantIds = result;
                }
            }

            return _tenantIds;
        }

        public override async Task<bool> IsValidUserAsync()
        {
            if (_valid.HasValue)
            {
                return _valid.Value;
            }

            // Starts as false and caches the result, so later calls return the same answer
            // without querying again. The membership checks below throw instead of returning
            // false, and a failed check or error leaves _valid set to false.
            _valid = false;
            // With no tenant service, validation is skipped and the user counts as valid with no
            // tenant.
            if (!string.IsNullOrEmpty(_tenantId) && _tenantService != null)
            {
                // validate for org
                _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                if (_tenant == null)
                {
                    _valid = false;
                    // Because _valid is already false, a second call returns false instead of
                    // throwing this exception again.
                    throw new TenantDoesNotExistException(_tenantId);
                }

                var hasTenantUser = await _tenantService.HasTenantUserAsync(_tenantId, _user.Id);
                if (!hasTenantUser)
                {
                    _valid = false;
                    throw new UserDoesNotBelongToTenantException(_user.Id, _tenantId, _user.Username, _tenant.Path);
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
        /// Combines the user's role names, the enabled permissions of those roles and the tenant id
        /// into one case-insensitive distinct list of claim strings.
        /// </summary>
        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles == null)
            {
                #region Load Roles
                var roles = await _dbContext.UserRoles.Where(ur => ur.UserId == _user.Id)
                    .Join(_dbContext.Roles, ur => ur.RoleId, r => r.Id, (ur, r) => r)
                    .Include(r => r.Permissions)
                    .AsNoTracking()
                    .Select(r => r.ToBizModel())
                    .ToListAsync();
                // Computed before filtering because the filter below removes the global admin
                // role, and that fact is still needed to grant the tenant's admin role.
                var admin = roles.Any(r => r.Id == RoleStorageConsts.RoleAdmin.Id);
                if (_tenant != null && Consts.GlobalTenant.Id != _tenantId)
                {
                    // Inside a non-global tenant, keep global roles other than admin plus roles
                    // owned by this tenant; roles of other tenants are dropped.
                    roles = roles.Where(r => (r.TenantId == null && r.Id != RoleStorageConsts.RoleAdmin.Id) || r.TenantId == _tenant.Id).ToList();
                    // must add admin if not exist
                    var exist = roles.Any(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                    if (admin && !exist)
                    {
                        // not loading from user-role
                        var orgAdmin = await _dbContext.Roles.Include(r => r.Permissions).FirstOrDefaultAsync(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                        if (orgAdmin != null)
                            roles.Add(orgAdmin.ToBizModel());
                    }

                    // Looks up the role whose id equals the tenant id; unlike the roles above, it
                    // is added without checking the user's role assignments.
                    var org = _dbContext.Roles.Include(r => r.Permissions).FirstOrDefault(r => r.Id == _tenant.Id); // The one who uses this org's name is the member of this org.
                    if (org != null)
                        roles.Add(org.ToBizModel());
                }
                else
                {
                    // With no tenant, or the global tenant, only roles that belong to no tenant
                    // are kept.
                    roles = roles.Where(r => r.TenantId == null).ToList();
                }

                // FirstAsync throws if the Everyone role is missing, so every successful call
                // includes it.
                var everyone = await _dbContext.Roles.Include(r => r.Permissions).FirstAsync(r => r.Id == RoleStorageConsts.RoleEveryone.Id);
                roles.Add(everyone.ToBizModel());
                var validPermissions = await _dbContext.Permissions.AsNoTracking().Where(p => p.Enabled).ToListAsync();
                foreach (var role in roles)
                {
                    // Keeps only permission names that match an enabled permission, ignoring case;
                    // disabled or unknown names are removed.
                    role.Permissions = role.Permissions.Where(p1 => validPermissions.Any(p2 => string.Equals(p1, p2.Name, System.StringComparison.OrdinalIgnoreCase))).ToList();
                }

                // Global role "Reader" becomes "Reader"; role "Editor" of tenant "t1" becomes
                // "t1$Editor". Roles whose id equals their tenant id are left out here.
                var data1 = roles.Where(r => r.Id != r.TenantId).Select(r => string.IsNullOrEmpty(r.TenantId) ? r.Name : $"{r.TenantId}${r.Name}");

                var data2 = roles.Where(r => r.Permissions != null).SelectMany(r => r.Permissions).ToList();
                // The tenant id itself is added as a claim only for a loaded, non-global tenant.
                var data3 = _tenant == null || string.Equals(_tenantId, Consts.GlobalTenant.Id) ? new string[0] : new[]
                {
                    // it is the great thing that this org user could get own tenant automatically even though the tenant name being the same as other role.
                    _tenant.Id
                };

                _roles = data1.Concat(data2).Concat(data3).Distinct(System.StringComparer.OrdinalIgnoreCase);

                #endregion
            }

            return _roles;
        }

        /// <summary>
        /// Produces one entry per non-built-in claim mapping, keyed by mapping name; the query runs
        /// synchronously and the result is wrapped in a completed task.
        /// </summary>
        protected override Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            if (_customProps == null)
            {
                #region Load Custom Props
                var claimMappings = _dbContext.ClaimMappings.ToList();
                // Groups rows by property name so a property with several stored values yields all
                // of them.
                var userPropsWithValue = _dbContext.UserProperties.Where(up => up.UserId == _user.Id).Select(up => new
                {
                    PropName = up.Property.Name,
                    PropValue = up.PropertyValue
                }).ToList().GroupBy(o => o.PropName).ToDictionary(o => o.Key, o => o.Select(e => e.PropValue));

                // ToDictionary throws if two non-built-in mappings share a name.
                _customProps = claimMappings.Where(cm => !cm.IsBuiltIn)
                    .ToDictionary(cm => cm.Name,
                        cm =>
                        {
                            // A user with no value for the mapped property gets a single empty
                            // string rather than a missing key.
                            return userPropsWithValue.ContainsKey(cm.PropName) ? userPropsWithValue[cm.PropName] : new[] { string.Empty };
                        });
                #endregion
            }

            return Task.FromResult(_customProps);
        }

        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            // Remains null when no tenant was loaded, so callers can receive a null dictionary.
            if (_tenantProps == null)
            {
                if (_tenant != null)
                {
                    _tenantProps = _tenant.Props.ToDictionary(p => p.Name, p => p.Values.AsEnumerable());
                    // Add throws if the tenant's own properties already use the key "id", "name"
                    // or "path".
                    _tenantProps.Add("Id".ToLower(), new[] { _tenant.Id });
                    _tenantProps.Add("Name".ToLower(), new[] { _tenant.Name });
                    _tenantProps.Add("Path".ToLower(), new[] { _tenant.Path });
                    if (!string.Equals(_tenantId, Consts.GlobalTenant.Id))
                    {
                        var ids = GetTenantIds();
                        if (!ids.IsNullOrEmpty())
                        {
                            // Ids ["a","b","c"] give the value "/a/b/c", root tenant first.
                            var idPath = string.Join('/', ids);
                            _tenantProps.Add("IdPath".ToLower(), new[] { $"/{idPath}" });
                        }
                    }
                }
            }

            return Task.FromResult(_tenantProps);
        }
    }

}
