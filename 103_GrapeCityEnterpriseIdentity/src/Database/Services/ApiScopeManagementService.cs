/*
 * Serves API scope records as business models. Both read methods eager-load each scope's user
 * claims inside Task.Run and map every entity through ToBizModel.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// Api范围管理服务类
    /// </summary>
    public class ApiScopeManagementService : ModelManagementServiceBase<string, ApiScopeModel, ApiScopeBizModel>,
        IApiScopeManagementService
    {
        /// <summary>
        /// Api范围管理服务类
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        public ApiScopeManagementService(ISDbContext dbContext) : base(dbContext)
        {

        }

        /// <summary>
        /// 获取所有业务模型
        /// </summary>
        /// <param name="predicate">查询条件</param>
        /// <returns>查询结果</returns>
        public override Task<IEnumerable<ApiScopeBizModel>> GetAllBizModelsAsync(
            Func<ApiScopeModel, bool>? predicate = null)
        {
            return Task.Run(() =>
            {
                var r = DbContext.ApiScopes.AsNoTracking().Include(s => s.UserClaims);
                // The Func predicate filters in memory after all scopes and their claims are
                // loaded. The result stays deferred until the caller enumerates it.
                if (predicate != null)
                {
                    return r.Where(predicate).Select(s => s.ToBizModel());
                }
                var result = from s in r select s.ToBizModel();
                return result;
            });
        }

        /// <summary>
        /// 查找业务模型
        /// </summary>
        /// <param name="key">范围名称</param>
        /// <returns>查询结果</returns>
        public override Task<ApiScopeBizModel?> FindBizModelAsync(string key)
        {
            // Unlike the listing, this lookup does not use AsNoTracking, so a found entity is
            // tracked by the context. A name with no match yields null.
            return Task.Run(()
                => DbContext.ApiScopes.Include(s => s.UserClaims).FirstOrDefault(s => s.Name == key)?.ToBizModel());
        }
    }
}
