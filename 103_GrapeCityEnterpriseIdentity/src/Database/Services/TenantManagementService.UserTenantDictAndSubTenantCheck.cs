/*
 * Answers two tenant questions from the database: which role names a user holds, grouped by tenant
 * path, and whether one tenant lies below another in the path hierarchy.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services;

/// <summary>
/// 租户管理服务
/// </summary>
public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
{
  #region GetDictByUserAsync 方法
  /// <summary>
  /// 获取租户字典
  /// </summary>
  /// <param name="userId"></param>
  /// <returns></returns>
  public async Task<Dictionary<string, IEnumerable<string>>> GetDictByUserAsync(string userId)
  {
    // Follows the user's role links to roles, joins each role to its tenant, then groups role
    // names by tenant path, so keys are paths rather than tenant ids; a user with no roles gets an
    // empty dictionary.
    Dictionary<string, IEnumerable<string>> tnameTenantsByTid = await this.DbContext.UserRoles.AsNoTracking()
      .Where(ur => ur.UserId == userId).Include(ur => ur.Role).Select(ur => ur.Role)
      .Join(this.DbContext.Tenants, r => r.TenantId, t => t.Id, (r, t) => new { r.Name, t.Path })
      .GroupBy(c => c.Path)
      .ToDictionaryAsync(g => g.Key, g => g.Select(c => c.Name));

    return tnameTenantsByTid;
  }
  #endregion

  #region IsSubTenantAsync 方法
  /// <summary>
  /// 判断某租户是否为另一租户的下级租户
  /// </summary>
  /// <param name="tenantId"></param>
  /// <param name="subTenantId"></param>
  /// <returns></returns>
  public async Task<bool> IsSubTenantAsync(string tenantId, string subTenantId)
  {
    // A global tenant on either side is never treated as a parent or child.
    if (Util.IsGlobalTenant(tenantId) || Util.IsGlobalTenant(subTenantId))
      return false;

    var tenant = await this.DbContext.Tenants.FindAsync(tenantId);
    if (tenant == null)
      return false;

    // Appending "/" means parent path "a/b" matches "a/b/c" but not "a/bc" or "a/b" itself.
    return this.DbContext.Tenants.Any(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path)) && t.Id == subTenantId);
  }
  #endregion
}
