/*
 * Contract for linking API resources to scopes, built on the generic double-keyed model service. A
 * resource's scopes can be listed, or replaced as a whole from either scope models or bare scope
 * names. The documented replace semantics remove every existing link before adding the submitted
 * ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IApiResourceScopeManagementService: IModelManagementServiceForDoubleKeys<string, string, ApiResourceScopeModel, ApiResourceScopeModel>
    {
        /// <summary>
        /// 获取API资源视图相关的作用域
        /// </summary>
        Task<IEnumerable<ApiScopeModel>> GetApiResourceScopesAsync(string apiResourceName);

        /// <summary>
        /// 更新ApiResourceName对应的Scopes，先全部删除再添加提交的Scopes。
        /// </summary>
        Task UpdateApiResourceScopesAsync(string apiResourceName, IEnumerable<ApiScopeModel> scopes);

        /// <summary>
        /// 更新ApiResourceName对应的Scopes，先全部删除再添加提交的Scopes。
        /// </summary>
        /// <param name="apiResourceName"></param>
        /// <param name="scopeNames">The names of the associated scopes.</param>
        Task UpdateApiResourceScopesAsync(string apiResourceName, IEnumerable<string> scopeNames);
    }
}
