/*
 * Keeps the link rows between an API resource and its API scopes. The read method returns the
 * scope entities linked to a resource, with their user claims loaded. The update overloads take
 * the wanted set of scope names, or scope models reduced to their names, and make the stored links
 * match it: missing links are added and extra ones removed. Both steps compare names after
 * upper-casing each side, so "Read" and "READ" count as the same scope, and one save commits both
 * steps.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// Api资源范围管理服务类
    /// </summary>
    public class ApiResourceScopeManagementService : ModelManagementServiceForDoubleKeysBase<string, string,
        ApiResourceScopeModel, ApiResourceScopeModel>, IApiResourceScopeManagementService
    {
        /// <summary>
        /// Api资源范围管理服务类
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        public ApiResourceScopeManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// 获取Api资源相关的范围
        /// </summary>
        /// <param name="apiResourceName">Api资源名称</param>
        /// <returns>范围列表</returns>
        public Task<IEnumerable<ApiScopeModel>> GetApiResourceScopesAsync(string apiResourceName)
        {
            // The query joins through each link to its ApiScope and that scope's UserClaims, keeps
            // only links for the given resource name, and projects to the scope entity.
            return Task.Run(() =>
            {
                IEnumerable<ApiScopeModel> apiScopes =
                    DbContext.ApiResourceScopes.Include(ars => ars.ApiScope)
                    .ThenInclude(s => s.UserClaims)
                    .Where(ars => ars.ApiResourceName == apiResourceName)
                    .Select(ars => ars.ApiScope).AsEnumerable();
                return apiScopes;
            });
        }

        /// <summary>
        /// 更新Api资源范围
        /// </summary>
        /// <param name="apiResourceName">Api资源名称</param>
        /// <param name="scopes">范围列表</param>
        /// <returns></returns>
        public async Task UpdateApiResourceScopesAsync(string apiResourceName, IEnumerable<ApiScopeModel> scopes)
        {
            // Each scope model is reduced to its Name, and the work is passed to the name-based
            // overload.
            await UpdateApiResourceScopesAsync(apiResourceName, scopes.Select(s => s.Name));
        }

        /// <summary>
        /// 更新Api资源范围
        /// </summary>
        /// <param name="apiResourceName">Api资源名称</param>
        /// <param name="scopeNames">资源名称列表</param>
        /// <returns></returns>
        public async Task UpdateApiResourceScopesAsync(string apiResourceName, IEnumerable<string?>? scopeNames)
        {
            // A null or empty resource name changes nothing and saves nothing.
            if (string.IsNullOrEmpty(apiResourceName))
            {
                return;
            }

            bool hasChanges = false;
            string upperApiResourceName = apiResourceName.ToUpper();
            // A link is added only for a non-null name that has no stored row for this resource
            // and scope, compared in upper case. Example: stored ("Api1","read") with input
            // ["READ","write"] gives one new link, ("Api1","write").
            var ars = scopeNames.IsNullOrEmpty() ? Enumerable.Empty<ApiResourceScopeModel>() :
                scopeNames!.Where(n => n != null &&
                !DbContext.ApiResourceScopes.Any(r =>
                    (r.ApiResourceName != null && r.ApiResourceName.ToUpper() == upperApiResourceName) &&
                    r.ApiScopeName!.ToUpper() == n.ToUpper())).Select(n => new ApiResourceScopeModel(apiResourceName, n!));
            if (ars.Any())
            {
                hasChanges = true;
                await DbContext.ApiResourceScopes.AddRangeAsync(ars);
            }

            // Null or empty names are dropped here. A null list becomes empty, so every link of
            // the resource is then removed.
            var upperScopeNames = scopeNames == null ? Enumerable.Empty<string>() :
                scopeNames.Where(n => !string.IsNullOrEmpty(n)).Select(n => n!.ToUpper());
            // Stored links of this resource whose upper-cased scope name is absent from the list
            // are removed. Example: stored "read" and "delete" with input ["READ","write"] removes
            // only "delete".
            var arsToRemove = DbContext.ApiResourceScopes
                .Where(r => upperApiResourceName == r.ApiResourceName.ToUpper() &&
                !upperScopeNames.Any(n => n == r.ApiScopeName.ToUpper()));
            if (arsToRemove.Any())
            {
                hasChanges = true;
                DbContext.ApiResourceScopes.RemoveRange(arsToRemove);
            }

            // SaveChangesAsync runs only when an add or a removal was queued, so it commits both
            // together.
            if (hasChanges)
            {
                await DbContext.SaveChangesAsync();
            }
        }
    }
}
