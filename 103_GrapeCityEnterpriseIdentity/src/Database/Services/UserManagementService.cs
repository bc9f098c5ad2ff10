/*
 * Stores and queries user accounts through the database context inherited from the base class, and
 * keeps related rows consistent. Deletes also stage removal of the user's default-tenant record
 * and tokens through the token service, then commit everything with one SaveChangesAsync. Reads
 * either track entities for later updates, or use AsNoTracking with eager loading of tenants,
 * roles, groups, properties and extra claims before mapping to business models. Both search
 * methods share one pipeline: optional predicate, case-insensitive text filter, ordering,
 * counting, then paging. Other members handle passwords, enablement, role and custom-property
 * assignment, external-user upserts, permissions and each user's default tenant per provider.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
  /// <summary>
  /// Keys are string ids. UserModel is the tracked entity, and UserBizModel is the mapped form
  /// returned by the Biz methods.
  /// </summary>
  public class UserManagementService : ModelManagementServiceBase<string, UserModel, UserBizModel>, IUserManagementService
  {
    /// <summary>
    /// Receives the "UserDeleted" event, which the model-based DeleteAsync raises after its save
    /// succeeds.
    /// </summary>
    private IIdentityNotifyCenter _identityNotifyCenter { get; }
    /// <summary>
    /// Token removal is staged on the same DbContext, so the tokens are removed in the same save as
    /// the user.
    /// </summary>
    private ITokenModelService _tokenModelService { get; }

    public UserManagementService(ISDbContext dbContext, IIdentityNotifyCenter identityNotifyCenter, ITokenModelService tokenModelService) : base(dbContext)
    {
      _identityNotifyCenter = identityNotifyCenter;
      _tokenModelService = tokenModelService;
    }

    #region 覆盖的基础方法

    /// <summary>
    /// Loads the tracked entity by primary key, and an unknown key does nothing. Only the
    /// default-tenant row for the "local" provider is removed, matched case-insensitively. The
    /// user, that row and the tokens are all staged, so one SaveChangesAsync commits them together.
    /// </summary>
    public async override Task DeleteAsync(string key)
    {
      var user = await DbContext.Users.FindAsync(key);
      if (user != null)
      {
        DbContext.Users.Remove(user);
        var defaultTenantData = await DbContext.UserDefaultTenants.FirstOrDefaultAsync(d => d.UserId == key && d.UserProvider.ToUpper() == "local".ToUpper());
        if (defaultTenantData != null)
        {
          DbContext.UserDefaultTenants.Remove(defaultTenantData);
        }
        await _tokenModelService.RemoveTokenWithoutSaveAsync(user.Username, user.ProviderId, DbContext);
        await DbContext.SaveChangesAsync();
      }
    }

    /// <summary>
    /// Stages the same removals as the key overload, but from the passed model. After the save, it
    /// raises "UserDeleted" with the model serialized through JObject.FromObject. A null model is
    /// ignored.
    /// </summary>
    public override async Task DeleteAsync(UserModel model)
    {
      if (model is not null)
      {
        DbContext.Users.Remove(model);
        var defaultTenantData = await DbContext.UserDefaultTenants.FirstOrDefaultAsync(d => d.UserId == model.Id && d.UserProvider.ToUpper() == "local".ToUpper());
        if (defaultTenantData != null)
        {
          DbContext.UserDefaultTenants.Remove(defaultTenantData);
        }
        await _tokenModelService.RemoveTokenWithoutSaveAsync(model.Username, model.ProviderId, DbContext);
        await DbContext.SaveChangesAsync();
        _identityNotifyCenter.Trigger("UserDeleted", JObject.FromObject(model));
      }
    }

    /// <summary>
    /// keys becomes a Contains filter in the query. Any() runs it once, so nothing is staged when
    /// no user matches. The username/provider pairs are read before the save, while the rows still
    /// exist: they are projected to an anonymous type in the query and then to tuples in memory.
    /// </summary>
    public async override Task DeleteRangeAsync(IEnumerable<string> keys)
    {
      var data = DbContext.Users.Where(u => keys.Contains(u.Id));
      if (data.Any())
      {
        DbContext.Users.RemoveRange(data);
        var defaultTenantData = DbContext.UserDefaultTenants.Where(d => keys.Contains(d.UserId) && d.UserProvider.ToUpper() == "local".ToUpper());
        if (defaultTenantData.Any())
        {
          DbContext.UserDefaultTenants.RemoveRange(defaultTenantData);
        }
        await _tokenModelService.RemoveTokenWithoutSaveAsync(data.Select(u => new { u.Username, u.ProviderId }).ToList().Select(u => (u.Username, u.ProviderId)).ToList(), DbContext);
        await DbContext.SaveChangesAsync();
      }
    }

    /// <summary>
    /// Default-tenant rows here are matched against the models' own provider ids, not just "local".
    /// With ids [a,b] and providers [local,ext], every row pairing one of those ids with one of
    /// those providers is removed. models is enumerated several times, so a lazily built sequence
    /// is evaluated again on each pass.
    /// </summary>
    public async override Task DeleteRangeAsync(IEnumerable<UserModel> models)
    {
      if (models.Any())
      {
        DbContext.Users.RemoveRange(models);
        var userIds = models.Select(m => m.Id);
        var providers = models.Select(m => m.ProviderId).Distinct();
        var defaultTenantData = DbContext.UserDefaultTenants.Where(d => userIds.Contains(d.UserId) && providers.Contains(d.UserProvider));
        if (defaultTenantData.Any())
        {
          DbContext.UserDefaultTenants.RemoveRange(defaultTenantData);
        }
        await _tokenModelService.RemoveTokenWithoutSaveAsync(models.Select(u => new { u.Username, u.ProviderId }).ToList().Select(u => (u.Username, u.ProviderId)).ToList(), DbContext);
        await DbContext.SaveChangesAsync();
      }
    }

    #endregion 覆盖的基础方法

    #region 业务模型相关

    /// <summary>
    /// Runs the synchronous query on the thread pool. AsNoTracking plus eager loading of each
    /// relation gives a detached graph that ToBizModel can read. Returns null when no user has the
    /// key.
    /// </summary>
    public override Task<UserBizModel> FindBizModelAsync(string key)
    {
      return Task.Run(() =>
      {
        return DbContext.Users.AsNoTracking().Include(u => u.UserTenants).ThenInclude(ut => ut.Tenant)
           .Include(u => u.UserRoles).ThenInclude(ur => ur.Role)
           .Include(u => u.UserGroups).ThenInclude(ug => ug.Group)
           .Include(u => u.UserProperties).ThenInclude(up => up.Property)
           .Include(u => u.ExtraClaims)
           .FirstOrDefault(u => u.Id == key)?.ToBizModel();
      });
    }

    /// <summary>
    /// The predicate is a Func, not an expression, so filtering runs in memory over the loaded
    /// users. The returned Select is lazy, so the query and the mapping run when the caller
    /// enumerates the result, after the task has completed.
    /// </summary>
    public override Task<IEnumerable<UserBizModel>> GetAllBizModelsAsync(Func<UserModel, bool> predicate = null)
    {
      return Task.Run(() =>
      {
        IEnumerable<UserModel> users = DbContext.Users.AsNoTracking().Include(u => u.UserTenants).ThenInclude(ut => ut.Tenant)
            .Include(u => u.UserRoles).ThenInclude(ur => ur.Role)
            .Include(u => u.UserGroups).ThenInclude(ug => ug.Group)
            .Include(u => u.UserProperties).ThenInclude(up => up.Property)
            .Include(u => u.ExtraClaims);
        
        if (predicate != null)
        {
          return users.Where(predicate).Select(u => u.ToBizModel());
        }
        else
        {
          return users.Select(u => u.ToBizModel());
        }
      });
    }

    #endregion 业务模型相关

    /// <summary>
    /// Expects an existing id. FindAsync returns null for an unknown id, and the PasswordHash
    /// assignment then throws. The stored value is the hash, never the plain password.
    /// </summary>
    public async Task ChangePasswordAsync(string id, string password)
    {
      var user = await DbContext.Users.FindAsync(id);
      user.PasswordHash = PasswordHasher.HashPassword(password);
      DbContext.Users.Update(user);
      await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Has the same existing-id precondition as ChangePasswordAsync. CheckPasswordAsync is the
    /// variant that returns false for an unknown id.
    /// </summary>
    public async Task<bool> VerifyPassword(string id, string password)
    {
      var user = await DbContext.Users.FindAsync(id);
      return PasswordHasher.VerifyPassword(password, user.PasswordHash);
    }

    /// <summary>
    /// Writes only when the flag actually changes, so passing the current value issues no save.
    /// </summary>
    public async Task EnableAsync(string id, bool enable)
    {
      var user = await DbContext.Users.FindAsync(id);
      if (user.Enabled != enable)
      {
        user.Enabled = enable;
        DbContext.Users.Update(user);
        await DbContext.SaveChangesAsync();
      }
    }

    /// <summary>
    /// Email and provider are compared case-insensitively, and users without an email never match.
    /// provider defaults to "local".
    /// </summary>
    public Task<UserModel> FindByEmailAsync(string email, string provider = "local")
    {
      return Task.Run(() =>
      {
        return DbContext.Users.FirstOrDefault(u => u.Email != null && u.Email.ToUpper() == email.ToUpper() && u.ProviderId.ToUpper() == provider.ToUpper());
      });
    }

    /// <summary>
    /// Same matching rules as FindByEmailAsync, applied to the mobile number.
    /// </summary>
    public Task<UserModel> FindByMobileAsync(string mobile, string provider = "local")
    {
      return Task.Run(() =>
      {
        return DbContext.Users.FirstOrDefault(u => u.Mobile != null && u.Mobile.ToUpper() == mobile.ToUpper() && u.ProviderId.ToUpper() == provider.ToUpper());
      });
    }

    /// <summary>
    /// Upper-cases both inputs once, before building the query. Unlike the two lookups above, it
    /// returns the EF async call directly instead of wrapping it in Task.Run.
    /// </summary>
    public Task<UserModel> FindByNameAsync(string name, string provider = "local")
    {
      var upperName = name.ToUpper();
      var upperProvider = provider.ToUpper();
      return DbContext.Users.FirstOrDefaultAsync(u => u.Username != null && u.Username.ToUpper() == upperName && u.ProviderId.ToUpper() == upperProvider);
    }

    /// <summary>
    /// result is typed as IEnumerable, so every later step uses LINQ to Objects. The users that
    /// pass the optional predicate are loaded, then filtered, sorted and paged in memory.
    /// </summary>
    public override Task<ModelSearchResponse<UserModel>> SearchAsync(SearchModel search, Func<UserModel, bool> predicate = null)
    {
      return Task.Run(() =>
      {
        IEnumerable<UserModel> result = predicate == null ? DbContext.Users.AsNoTracking() : DbContext.Users.AsNoTracking().Where(predicate);
        
        // Does a case-insensitive substring match across six text fields, and a user matches if
        // any non-null field contains the text. For example, "SMI" matches FullName "John Smith".
        if (!string.IsNullOrWhiteSpace(search.SearchText))
        {
          var upperSearchText = search.SearchText.ToUpper();
          result = result.Where(u => (u.Username is not null && u.Username.ToUpper().Contains(upperSearchText)) ||
                                      (u.Email is not null && u.Email.ToUpper().Contains(upperSearchText)) ||
                                      (u.FirstName is not null && u.FirstName.ToUpper().Contains(upperSearchText)) ||
                                      (u.LastName is not null && u.LastName.ToUpper().Contains(upperSearchText)) ||
                                      (u.FullName is not null && u.FullName.ToUpper().Contains(upperSearchText)) ||
                                      (u.ProviderId is not null && u.ProviderId.ToUpper().Contains(upperSearchText)));
        }

        if (!string.IsNullOrWhiteSpace(search.OrderBy))
        {
          // Builds a property getter from the OrderBy name. If no getter can be built, the
          // sequence keeps its current order. Any OrderType other than ASC sorts descending.
          var orderFunction = FunctionBuilderService.BuildGetPropertyFunc<UserModel>(search.OrderBy);
          if (orderFunction is not null)
          {
            result = search.OrderType == OrderType.ASC ? result.OrderBy(orderFunction) : result.OrderByDescending(orderFunction);
          }
        }
        else
        {
          // With no OrderBy given, the default order is by username.
          result = result.OrderBy(u => u.Username);
        }

        // Counted after filtering but before paging, so the response carries the full match count
        // rather than the page size.
        var totalRecords = result.Count();

        // Paging applies only when Paging is true and both PageNumber and PageSize are positive;
        // otherwise every match is returned. PageNumber is 1-based: page 3 with size 20 skips 40
        // rows and takes 20.
        if (search.Paging.HasValue && search.Paging.Value)
        {
          if (search.PageNumber.HasValue && search.PageNumber.Value > 0)
          {
            if (search.PageSize.HasValue && search.PageSize.Value > 0)
            {
              result = result.Skip((search.PageNumber.Value - 1) * search.PageSize.Value).Take(search.PageSize.Value);
            }
          }
        }

        return new ModelSearchResponse<UserModel>(search, totalRecords, result.ToList());
      });
    }

    /// <summary>
    /// Same pipeline as SearchAsync, but it starts from the eagerly loaded graph so ToBizModel has
    /// the related data. The two branches differ only in whether the predicate is applied. Mapping
    /// happens after paging, so only the returned page is converted.
    /// </summary>
    public override Task<ModelSearchResponse<UserBizModel>> SearchBizModelsAsync(SearchModel search, Func<UserModel, bool> predicate = null)
    {
      return Task.Run(() =>
      {
        IEnumerable<UserModel> result = predicate is null ? DbContext.Users.AsNoTracking()
                                                                            .Include(u => u.UserTenants).ThenInclude(ut => ut.Tenant)
                                                                            .Include(u => u.UserRoles).ThenInclude(ur => ur.Role)
                                                                            .Include(u => u.UserGroups).ThenInclude(ug => ug.Group)
                                                                            .Include(u => u.UserProperties).ThenInclude(up => up.Property)
                                                                            .Include(u => u.ExtraClaims).AsEnumerable()
                                                                        : DbContext.Users.AsNoTracking()
                                                                            .Include(u => u.UserTenants).ThenInclude(ut => ut.Tenant)
                                                                            .Include(u => u.UserRoles).ThenInclude(ur => ur.Role)
                                                                            .Include(u => u.UserGroups).ThenInclude(ug => ug.Group)
                                                                            .Include(u => u.UserProperties).ThenInclude(up => up.Property)
                                                                            .Include(u => u.ExtraClaims).Where(predicate);

        if (!string.IsNullOrWhiteSpace(search.SearchText))
        {
          var upperSearchText = search.SearchText.ToUpper();
          result = result.Where(u => (u.Username is not null && u.Username.ToUpper().Contains(upperSearchText)) ||
                                      (u.Email is not null && u.Email.ToUpper().Contains(upperSearchText)) ||
                                      (u.FirstName is not null && u.FirstName.ToUpper().Contains(upperSearchText)) ||
                                      (u.LastName is not null && u.LastName.ToUpper().Contains(upperSearchText)) ||
                                      (u.FullName is not null && u.FullName.ToUpper().Contains(upperSearchText)) ||
                                      (u.ProviderId is not null && u.ProviderId.ToUpper().Contains(upperSearchText)));
        }

        if (!string.IsNullOrWhiteSpace(search.OrderBy))
        {
          var orderFunction = FunctionBuilderService.BuildGetPropertyFunc<UserModel>(search.OrderBy);
          if (orderFunction is not null)
          {
            result = search.OrderType == OrderType.ASC ? result.OrderBy(orderFunction) : result.OrderByDescending(orderFunction);
          }
        }
        else
        {
          result = result.OrderBy(u => u.Username);
        }

        var totalRecords = result.Count();

        if (search.Paging.HasValue && search.Paging.Value)
        {
          if (search.PageNumber.HasValue && search.PageNumber.Value > 0)
          {
            if (search.PageSize.HasValue && search.PageSize.Value > 0)
            {
              result = result.Skip((search.PageNumber.Value - 1) * search.PageSize.Value).Take(search.PageSize.Value);
            }
          }
        }

        // Converts only the rows that remain after paging, then materializes them into the
        // response.
        return new ModelSearchResponse<UserBizModel>(search, totalRecords, result.Select(u => u.ToBizModel()).ToList());
      });
    }

    /// <summary>
    /// Returns false instead of throwing when the id is unknown.
    /// </summary>
    public async Task<bool> CheckPasswordAsync(string id, string password)
    {
      var user = await DbContext.Users.FindAsync(id);
      return user is not null && PasswordHasher.VerifyPassword(password, user.PasswordHash);
    }

    /// <summary>
    /// Builds the entity from the view model and stages it with its tenant link, role links and
    /// property values, so all of them commit in one save. No tenant link is written for the global
    /// tenant.
    /// </summary>
    public async Task<UserModel> AddUserAsync(UserViewModel model)
    {
      var user = model.ToUserModel();
      await DbContext.Users.AddAsync(user);
      if (!Util.IsGlobalTenant(model.TenantId))
      {
        await DbContext.UserTenants.AddAsync(new UserTenantModel(user.Id, model.TenantId));
      }
      if (!model.Roles.IsNullOrEmpty())
      {
        // Role names match case-insensitively, and only among roles of the same tenant; for the
        // global tenant that means roles with a null TenantId. Names with no matching role are
        // skipped without error.
        var upperRoles = model.Roles.Select(r => r.ToUpper());
        var tenantId = Util.IsGlobalTenant(model.TenantId) ? null : model.TenantId;
        var roleEntities = DbContext.Roles.Where(r => r.TenantId == tenantId && upperRoles.Contains(r.Name.ToUpper()));
        if (roleEntities.Any())
        {
          await DbContext.UserRoles.AddRangeAsync(roleEntities.Select(r => new UserRoleModel(user.Id, r.Id)));
        }
      }
      if (!model.CustomizePropertyInfo.IsNullOrEmpty())
      {
        // Loads every custom property definition once. Each key is resolved by case-insensitive
        // name, and each value in its list becomes one row, so {"Dept": ["A","B"]} yields two
        // rows. First throws InvalidOperationException for a key with no definition.
        var customProps = await DbContext.CustomizeProperties.ToListAsync();
        var properties = model.CustomizePropertyInfo.SelectMany(p => p.Value.Select(v => new UserPropertyModel(user.Id, customProps.First(cp => cp.Name.ToUpper() == p.Key.ToUpper()).Id, v)));
        await DbContext.UserProperties.AddRangeAsync(properties);
      }
      await DbContext.SaveChangesAsync();
      return user;
    }

    /// <summary>
    /// Replaces the user's custom properties wholesale: every existing row is removed and the given
    /// ones are added, so an empty dictionary clears them. customProperties must not be null,
    /// because Any() is called on it.
    /// </summary>
    public async Task UpdateUserAsync(UserModel user, IDictionary<string, IEnumerable<string>> customProperties)
    {
      DbContext.Users.Update(user);
      var oldProperties = DbContext.UserProperties.Where(up => up.UserId == user.Id);
      DbContext.UserProperties.RemoveRange(oldProperties);
      if (customProperties.Any())
      {
        var customProps = await DbContext.CustomizeProperties.ToListAsync();
        var properties = customProperties.SelectMany(p => p.Value.Select(v => new UserPropertyModel(user.Id, customProps.First(cp => cp.Name.ToUpper() == p.Key.ToUpper()).Id, v)));
        await DbContext.UserProperties.AddRangeAsync(properties);
      }
      await DbContext.SaveChangesAsync();
    }

    public async Task UpdateUserAsync(UserModel user, string tenantId, IEnumerable<string> roles, IDictionary<string, IEnumerable<string>> customProperties)
    {
      DbContext.Users.Update(user);
      // Removes only links to roles of tenantId, so the user's roles in other tenants survive.
      // tenantRoleIds stays a query and is composed into the removal filter.
      var tenantRoleIds = DbContext.Roles.Where(r => r.TenantId == tenantId).Select(r => r.Id);
      var oldRoles = DbContext.UserRoles.Where(ur => ur.UserId == user.Id && tenantRoleIds.Contains(ur.RoleId));
      DbContext.UserRoles.RemoveRange(oldRoles);
      // A null or empty roles list leaves the user with no roles in this tenant. Matching is
      // case-insensitive, so "admin" selects role "Admin".
      var upperRoleNames = roles.IsNullOrEmpty() ? Enumerable.Empty<string>() : roles.Select(r => r.ToUpper());
      var roleIds = DbContext.Roles.Where(r => r.TenantId == tenantId && upperRoleNames.Contains(r.Name.ToUpper())).Select(r => r.Id);
      if (roleIds.Any())
      {
        await DbContext.UserRoles.AddRangeAsync(roleIds.Select(rid => new UserRoleModel(user.Id, rid)));
      }
      // Custom properties are replaced as in the two-argument overload, and everything is
      // committed in the single save below.
      var oldProperties = DbContext.UserProperties.Where(up => up.UserId == user.Id);
      DbContext.UserProperties.RemoveRange(oldProperties);
      if (customProperties.Any())
      {
        var customProps = await DbContext.CustomizeProperties.ToListAsync();
        var properties = customProperties.SelectMany(p => p.Value.Select(v => new UserPropertyModel(user.Id, customProps.First(cp => cp.Name.ToUpper() == p.Key.ToUpper()).Id, v)));
        await DbContext.UserProperties.AddRangeAsync(properties);
      }
      await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Upserts a user by id, with the provider compared case-insensitively. A new user is created
    /// with the given name. An existing user is saved only when the name differs, so an unchanged
    /// name causes no write.
    /// </summary>
    public async Task<UserModel> AddOrUpdateAsync(string id, string name, string provider)
    {
      var user = DbContext.Users.FirstOrDefault(u => u.Id == id && u.ProviderId.ToUpper() == provider.ToUpper());
      if (user is null)
      {
        user = new UserModel(id, name, provider);
        await DbContext.Users.AddAsync(user);
        await DbContext.SaveChangesAsync();
      }
      else if (user.Username != name)
      {
        user.Username = name;
        DbContext.Users.Update(user);
        await DbContext.SaveChangesAsync();
      }
      return user;
    }

    /// <summary>
    /// Maps the descriptor's external id, name and provider onto the upsert above.
    /// </summary>
    public Task<UserModel> AddOrUpdateAsync(IExternalUserDescriptor userDescriptor)
    {
      return AddOrUpdateAsync(userDescriptor.ExternalUserId, userDescriptor.ExternalUserName, userDescriptor.ExternalProvider);
    }

    /// <summary>
    /// Returns the ids that have no matching user, keeping input order and duplicates. The query is
    /// deferred, so one existence check per id runs against the database when the caller enumerates
    /// it.
    /// </summary>
    public Task<IEnumerable<string>> GetInvalidUserIdsAsync(IEnumerable<string> userIds)
    {
      return Task.Run<IEnumerable<string>>(() =>
      {
        if (userIds.IsNullOrEmpty())
        {
          return Enumerable.Empty<string>();
        }
        else
        {
          return from i in userIds where !DbContext.Users.Any(u => u.Id == i) select i;
        }
      });
    }

    /// <summary>
    /// Collects permission names from every role the user holds, plus those of the Everyone role,
    /// which is added for every user whether or not they are assigned to it. Both lists are
    /// materialized, then merged and de-duplicated ignoring case, so "Read" and "READ" appear once.
    /// </summary>
    public Task<IEnumerable<string>> GetUserPermissionsAsync(string id)
    {
      return Task.Run(() =>
      {
        var userPermissions = DbContext.UserRoles.AsNoTracking().Where(ur => ur.UserId == id)
          .Include(ur => ur.Role).ThenInclude(r => r.Permissions)
          .SelectMany(ur => ur.Role.Permissions.Select(p => p.PermissionName)).ToList();
        var everyonePermissions = DbContext.Roles.AsNoTracking().Where(r => r.Id == Initializer.RoleStorageConsts.RoleEveryone.Id)
          .Include(r => r.Permissions).SelectMany(r => r.Permissions.Select(p => p.PermissionName)).ToList();
        return userPermissions.Concat(everyonePermissions).Distinct(StringComparer.OrdinalIgnoreCase);
      });
    }
    /// <summary>
    /// A user counts as non-tenant when no UserTenants row references them. No related collections
    /// are included, and the sequence is deferred until the caller enumerates it.
    /// </summary>
    public Task<IEnumerable<UserBizModel>> GetAllNonTenantUsersAsync()
    {
      return Task.Run(() =>
      {
        var tenantUserIds = DbContext.UserTenants.AsNoTracking().Select(ut => ut.UserId).Distinct();
        return DbContext.Users.AsNoTracking().Where(u => !tenantUserIds.Contains(u.Id)).Select(u => u.ToBizModel()).AsEnumerable();
      });
    }

    #region 缺省租户相关

    /// <summary>
    /// Returns null when the user has no default for this provider. A row with a null or empty
    /// TenantId stands for the global tenant and yields Consts.GlobalTenant. Otherwise the tenant
    /// is looked up by key, and the result is null if no such tenant exists.
    /// </summary>
    public async Task<TenantModel> GetDefaultTenantAsync(string userId, string userProvider = "local")
    {
      var defaultTenantData = await DbContext.UserDefaultTenants.FirstOrDefaultAsync(ut => ut.UserId == userId && ut.UserProvider.ToUpper() == userProvider.ToUpper());
      if (defaultTenantData is not null)
      {
        if (string.IsNullOrEmpty(defaultTenantData.TenantId))
        {
          return Consts.GlobalTenant;
        }
        var tenant = await DbContext.Tenants.FindAsync(defaultTenantData.TenantId);
        return tenant;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Keeps at most one row per user and provider by removing the existing row before adding the
    /// new one. If the stored TenantId equals the argument, it returns without writing. An empty
    /// tenantId is stored as null, which GetDefaultTenantAsync reads as the global tenant.
    /// </summary>
    public async Task SetDefaultTenantAsync(string userId, string tenantId, string userProvider = "local")
    {
      var upperProvider = userProvider.ToUpper();
      var existedData = DbContext.UserDefaultTenants.FirstOrDefault(r => r.UserId == userId && r.UserProvider != null && r.UserProvider.ToUpper() == upperProvider);
      if (existedData is not null)
      {
        if (existedData.TenantId == tenantId)
        {
          return;
        }
        DbContext.UserDefaultTenants.Remove(existedData);
      }
      await DbContext.UserDefaultTenants.AddAsync(new UserDefaultTenantModel(userId, string.IsNullOrEmpty(tenantId) ? null : tenantId, userProvider));
      await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Saves only when a matching row exists; otherwise nothing is written.
    /// </summary>
    public async Task RemoveDefaultTenantAsync(string userId, string userProvider = "local")
    {
      var defaultTenantData = DbContext.UserDefaultTenants.FirstOrDefault(r => r.UserId == userId && r.UserProvider.ToUpper() == userProvider.ToUpper());
      if (defaultTenantData is not null)
      {
        DbContext.UserDefaultTenants.Remove(defaultTenantData);
        await DbContext.SaveChangesAsync();
      }
    }

    #endregion 缺省租户相关

    /// <summary>
    /// True only when a UserRoles row links the user to the admin role id taken from the
    /// initializer constants.
    /// </summary>
    public Task<bool> IsSystemAdminAsync(string userId)
    {
      return DbContext.UserRoles.AnyAsync(ur => ur.UserId == userId && ur.RoleId == Initializer.RoleStorageConsts.RoleAdmin.Id);
    }
  }
}
