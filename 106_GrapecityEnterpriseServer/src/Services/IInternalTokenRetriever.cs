using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Model;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Internal Token 获取器
    /// </summary>
    public interface IInternalTokenRetriever
    {
        /// <summary>
        /// 获取各种类型的 Token
        /// </summary>
        /// <param name="request">Token 请求</param>
        /// <returns>Token型 - 对应 Token 的字典</returns>
        Task<IDictionary<string, string>> RetrieveTokensAsync(InternalTokenRequestModel request);
    }
}
