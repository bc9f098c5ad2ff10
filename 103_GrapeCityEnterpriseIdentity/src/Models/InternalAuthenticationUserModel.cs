/*
 * Presents a stored user as an authenticated user, optionally scoped to one tenant. It computes
 * validity, roles, custom claims and tenant properties from the database context only when asked,
 * and caches each result in a field. IsValidUserAsync loads the tenant and checks that the user
 * belongs to it. The role and tenant-property methods read the tenant it sets and treat a null
 * tenant as no tenant scope, so it has to run before them. Roles combine global and tenant roles,
 * permission names and the tenant id, and the tenant properties include a path of ancestor tenant
 * ids built by GetTenantIds.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Interfaces;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;

namespace GrapeCity.Enterprise.Identity.Models
{
    public class InternalAuthenticationUserModel : AuthenticationUserModel
    {
        private readonly UserModel _user;

        private readonly string _tenantId;

        private readonly ITenantManagementService _tenantService;

        // 以下属性都为计算所得，使用时再进行计算
        private bool? _valid;

        private TenantBizModel _tenant;

        private IEnumerable<string> _roles;

        private IDictionary<string, IEnumerable<string>> _customProps;

        private IDictionary<string, IEnumerable<string>> _tenantProps;

        /// <summary>
        /// Holds the ids of the tenant's ancestors ordered from the root down, followed by the
        /// tenant's own id.
        /// </summary>
        private IEnumerable<string> _tenantIds;

        public InternalAuthenticationUserModel(ISDbContext dbContext, UserModel user, string tenantId,
            ITenantManagementService tenantService) : base(dbContext)
        {
            _user = user;
            _tenantId = tenantId;
            _tenantService = tenantService;
        }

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
        /// Walks the tenant's slash-separated Path upward to collect its ancestor paths. For
        /// "/a/b/c" it adds "/a/b" and then "/a", and stops when the last slash sits at index 0. It
        /// then looks up those tenants and appends the tenant's own id.
        /// </summary>
        private IEnumerable<string> GetTenantIds()
        {
            if (_tenantIds == null)
            {
                if (_tenant == null)
                {
                    // With no tenant set, an empty result is cached, and it stays cached even if a
                    // tenant is loaded later.
                    _tenantIds = Enumerable.Empty<string>();
                }
                else
                {
                    List<string> paths = new List<string>();
                    string path = _tenant.Path;
                    int p = path.LastIndexOf('/');
                    while (p > 0)
                    {
                        path = path.Substring(0, p);
                        paths.Add(path);
                        p = path.LastIndexOf('/');
                    }
                    
                    // Ordering by path length puts the root first, since each ancestor's path is a
                    // prefix of its child's. A top-level path such as "/a" has no ancestors, so
                    // the query is skipped.
                    List<string> tenantIds = paths.Any()
                        ? _dbContext.Tenants.Where(t => paths.Contains(t.Path)).OrderBy(t=>t.Path.Length).Select(t => t.Id).ToList()
                        : new List<string>();
                    tenantIds.Add(_tenant.Id);
                    _tenantIds = tenantIds;
                }
            }
            return _tenantIds;
        }


        /// <summary>
        /// _valid is set to false before the checks. If an exception is thrown, later calls
        /// therefore return false instead of throwing again.
        /// </summary>
        public override async Task<bool> IsValidUserAsync()
        {
            if (_valid.HasValue)
            {
                return _valid.Value;
            }

            _valid = false;
            // Without a tenant id or a tenant service, the user counts as valid and no tenant
            // scope applies.
            if (!string.IsNullOrWhiteSpace(_tenantId) && _tenantService != null)
            {
                _tenant = await _tenantService.FindBizModelAsync(_tenantId);
                if (_tenant == null)
                {
                    _valid = false;
                    throw new TenantDoesNotExistException(_tenantId, null);
                }

                bool belongTenant = await _tenantService.HasTenantUserAsync(_tenantId, _user.Id);
                if (!belongTenant)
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
        

        protected override async Task<IEnumerable<string>> GetRolesAsync()
        {
            if (_roles == null)
            {
                // Loads all of the user's roles together with their permissions, then narrows them
                // to the current scope.
                List<RoleModel> roles = _dbContext.UserRoles.Where(ur => ur.UserId == _user.Id)
                    .Join(_dbContext.Roles, ur => ur.RoleId, r => r.Id, (ur, r) => r).Include(r => r.Permissions)
                    .ToList();

                // Administrator membership is recorded before filtering, because the tenant branch
                // removes the global admin role from the list.
                bool isAdministrator = roles.Any(r=>r.Id == RoleStorageConsts.RoleAdmin.Id);
                if (_tenant!=null)
                {
                    roles = roles.Where(r => (r.TenantId == null && r.Id != RoleStorageConsts.RoleAdmin.Id) ||  r.TenantId == _tenant.Id).ToList();
                    bool hasOrgAdmin = roles.Any(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                    // A global administrator who lacks the tenant's org-admin role gets that role
                    // added, if the tenant has one. The role is matched by name, ignoring case.
                    if ( isAdministrator && !hasOrgAdmin)
                    {
                        RoleModel orgAdmin = await _dbContext.Roles.Include(r => r.Permissions)
                            .FirstOrDefaultAsync(r => r.TenantId == _tenant.Id && r.Name.ToUpper() == RoleStorageConsts.RoleOrgAdminName.ToUpper());
                        if (orgAdmin != null)
                        {
                            roles.Add(orgAdmin);
                        }
                    }

                    // A role whose Id equals the tenant's id is also added, which brings in its
                    // permissions.
                    RoleModel role = _dbContext.Roles.Include(r => r.Permissions).FirstOrDefault(r=>r.Id == _tenant.Id);
                    if (role != null)
                    {
                        roles.Add(role);
                    }
                }
                else
                {
                    roles = roles.Where(r => r.TenantId == null ).ToList();
                }
                // Every user gets the everyone role. FirstAsync throws if that role is missing
                // from the database.
                RoleModel everyone = await _dbContext.Roles.Include(r => r.Permissions).FirstAsync(r => r.Id == RoleStorageConsts.RoleEveryone.Id);
                roles.Add(everyone);

                // Roles whose Id equals their TenantId add no name. Tenant roles are named
                // "tenantId$name", so tenant "t1" with role "Editor" yields "t1$Editor", and
                // global roles keep their plain name.
                IEnumerable<string> customRoles = roles.Where(r => r.Id != r.TenantId)
                    .Select(r => string.IsNullOrEmpty(r.TenantId) ? r.Name : $"{r.TenantId}${r.Name}");
                List<string> perms = roles.Where(r => r.Permissions != null).SelectMany(r => r.Permissions)
                    .Select(p => p.PermissionName).ToList();
                string[] roleIds = _tenant==null ? Array.Empty<string>() : new[] { _tenant.Id };

                // Role names, permission names and the tenant id are merged, and duplicates that
                // differ only in case appear once.
                _roles = customRoles.Concat(perms).Concat(roleIds).Distinct(StringComparer.OrdinalIgnoreCase);
            }

            return _roles;
        }

        /// <summary>
        /// Runs on a thread-pool task and maps each non-built-in claim mapping's name to the user's
        /// values for the mapped property.
        /// </summary>
        protected override Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync()
        {
            return Task.Run(() =>
            {
                if (_customProps == null)
                {
                    List<ClaimMappingModel> claimMappings = _dbContext.ClaimMappings.ToList();
                    var props = _dbContext.UserProperties.Where(up => up.UserId == _user.Id).Select(up => new { PropName = up.Property.Name, PropValue = up.PropertyValue }).ToList();
                    // Grouping by property name lets a multi-valued property give all of its
                    // values under one key.
                    Dictionary<string, IEnumerable<string>> userPropsWithValue = props.GroupBy(o => o.PropName).ToDictionary(o=>o.Key, o=>o.Select(e=>e.PropValue));
                    _customProps = claimMappings.Where(cm => !cm.IsBuiltIn).ToDictionary(cm => cm.Name, cm =>
                    {
                        if (!userPropsWithValue.ContainsKey(cm.PropName))
                        {
                            // A mapped property the user has no value for still yields the claim,
                            // with a single empty string as its value.
                            IEnumerable<string> emptyValue = new []{string.Empty};
                            return emptyValue;
                        }
                        else
                        {
                            return userPropsWithValue[cm.PropName];
                        }
                    });
                }

                return _customProps;
            });
        }

        protected override Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync()
        {
            // Returns null when no tenant is set. Otherwise it copies the tenant's own props and
            // adds the lowercase keys id, name and path.
            return Task.Run<IDictionary<string, IEnumerable<string>>>(() =>
            {
                if (_tenantProps == null && _tenant!=null)
                {
                    _tenantProps = _tenant.Props.ToDictionary(p=>p.Name, p=>p.Values.AsEnumerable());
                    _tenantProps.Add(nameof(TenantModel.Id).ToLower(), new[]{_tenant.Id});
                    _tenantProps.Add(nameof(TenantModel.Name).ToLower(), new[]{_tenant.Name});
                    _tenantProps.Add(nameof(TenantModel.Path).ToLower(), new[]{_tenant.Path});

                    IEnumerable<string> tenantIds = GetTenantIds();
                    if (!tenantIds.IsNullOrEmpty())
                    {
                        string idPath = string.Join('/', tenantIds);
                        // Stored under the key "idpath". For tenant ids root, mid and t, the value
                        // is "/root/mid/t".
                        _tenantProps.Add($"{nameof(TenantModel.Id)}Path".ToLower(), new[]{"/" + idPath});
                    }
                }

                return _tenantProps;
            });
        }
    }
}
