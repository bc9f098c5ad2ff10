/*
 * Adds listed users to a tenant where they are not yet members, saves the new membership rows and
 * returns those users as business models; global or unknown tenants and fully joined lists yield
 * an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        /// <summary>
        /// 将尚未加入租户的用户加入租户
        /// </summary>
        /// <returns>新加入租户的用户列表</returns>
        public async Task<IEnumerable<UserBizModel>> GetUsersAsync(IEnumerable<string> userIds, string tenantId) {
            if(!Util.IsGlobalTenant(tenantId)) {
                var model = await DbContext.Tenants.FindAsync(tenantId);
                if(model != null) {
                    // Ids with no user row, or already linked to this tenant, drop out; ToList
                    // fixes one set for both insert and return.
                    var users = DbContext.Users.Where(u => userIds.Contains(u.Id) && !DbContext.UserTenants.Any(ut => ut.TenantId == tenantId && ut.UserId == u.Id)).ToList();
                    if (users.Any()) {
                        await DbContext.UserTenants.AddRangeAsync(users.Select(u => new UserTenantModel(u.Id, tenantId)));
                        // All new links are committed in one save.
                        await DbContext.SaveChangesAsync();
                        return users.Select(u => u.ToBizModel());
                    }
                }
            }            
            // Reached for the global tenant, a missing tenant, or no new users.
            return Enumerable.Empty<UserBizModel>();
        }
    }
}
