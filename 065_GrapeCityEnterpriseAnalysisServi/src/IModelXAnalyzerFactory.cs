using System.Collections.Generic;
using System.Security.Claims;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// <see cref="IModelXAnalyzer"/> 的工厂类型接口。
    /// </summary>
    /// <seealso cref="IModelXAnalyzer"/>
    public interface IModelXAnalyzerFactory
    {
        /// <summary>
        /// 创建 <see cref="IModelXAnalyzer"/> 对象。
        /// </summary>
        /// <param name="claims">当前登陆用户的相关信息</param>
        /// <param name="accessToken">用户有效的 OAuth2 AccessToken</param>
        /// <returns>对应参数的 <see cref="IModelXAnalyzer"/> 对象。</returns>
        /// <seealso cref="IModelXAnalyzer"/>
        IModelXAnalyzer Create(IEnumerable<Claim> claims, string accessToken);
    }
}
