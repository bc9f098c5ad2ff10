/*
 * Reads and updates API resource records through the database context held by the base class.
 * Enable loads a tracked entity by its key, sets its enabled flag and saves it at once. The two
 * read methods query without change tracking, eagerly load each resource's scopes, secrets and
 * user claims, and convert every entity with ToBizModel.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// Api资源管理服务类
    /// </summary>
    public class ApiResourceManagementService : ModelManagementServiceBase<string, ApiResourceModel, ApiResourceBizModel>,
        IApiResourceManagementService
    {
        /// <summary>
        /// Api资源管理服务类
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        public ApiResourceManagementService(ISDbContext dbContext) : base(dbContext)
        {

        }

        /// <summary>
        /// 启用或禁用Api资源
        /// </summary>
        /// <param name="name">资源名称</param>
        /// <param name="enable">启用或禁用</param>
        /// <returns></returns>
        public async Task Enable(string name, bool enable)
        {
            var apiResource = await DbContext.ApiResources.FindAsync(name);
            // When no resource has that name, the call returns quietly and nothing is saved.
            if (apiResource != null)
            {
                apiResource.Enabled = enable;
                DbContext.Update(apiResource);
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// 获取所有业务模型
        /// </summary>
        /// <param name="predicate">查询条件</param>
        /// <returns>查询结果</returns>
        public override Task<IEnumerable<ApiResourceBizModel>> GetAllBizModelsAsync(
            Func<ApiResourceModel, bool>? predicate = null)
        {
            return Task.Run(() =>
            {
                var r = DbContext.ApiResources.AsNoTracking()
                    .Include(ar => ar.ApiResourceScopes)
                    .Include(ar => ar.ApiSecrets)
                    .Include(ar => ar.UserClaims);
                // The predicate is a Func rather than an expression, so this Where runs in memory
                // over every loaded resource, with its included rows, after the query executes.
                // The filter is not sent to the database.
                if (predicate != null)
                {
                    return r.Where(predicate).Select(ar => ar.ToBizModel());
                }
                // In both branches the returned sequence is deferred, so the query actually runs
                // when the caller enumerates it, not inside Task.Run.
                var result_ar = from ar in r
                                select ar.ToBizModel();
                return result_ar;
            });
        }

        /// <summary>
        /// 查找业务模型
        /// </summary>
        /// <param name="key">资源名称</param>
        /// <returns>查询结果</returns>
        public override Task<ApiResourceBizModel?> FindBizModelAsync(string key)
        {
            return Task.Run(() =>
            {
                ApiResourceModel? result =
                    DbContext.ApiResources.AsNoTracking()
                    .Include(ar => ar.ApiResourceScopes)
                    .Include(ar => ar.ApiSecrets)
                    .Include(ar => ar.UserClaims)
                    .FirstOrDefault(ar => ar.Name == key);
                // Matching is on Name equality; a missing resource gives null instead of an
                // exception.
                return result?.ToBizModel();
            });
        }
    }
}
