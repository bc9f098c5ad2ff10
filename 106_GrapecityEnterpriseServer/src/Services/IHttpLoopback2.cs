using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// HTTP穿透服务 v2
    /// 把之前版本的IHttpLoopback改成此接口原因是：
    /// 1.之前的是向AngularPlus内部进行http穿透，后来新增了外部Portal.API，需要向外进行http穿透，改为此接口
    /// 2.改名字IHttpLoopback => IHttpLoopback2的原因是当外部Portal.Api服务使用IHttpLoopback时会报名字相同的错误。
    /// 3.进一步调整结构的原因是，之前的接口把代理的http请求限制死了以http://localhost:port + APiPath为前缀。事实上外部的Portal.Api和不同插件对应的Api都不在此范围内。
    ///   此接口把限制放宽成了用户可以用代理穿透向任意目标进行访问
    /// </summary>
    public interface IHttpLoopback2
    {
        /// <summary>
        /// 调用代理穿透服务时需要指定目标，也就是向哪个目标发起http请求。
        /// </summary>
        Uri LoopbackUri { get; }

        /// <summary>
        /// 向目标发起代理穿透
        /// </summary>
        /// <param name="httpRequestMessage">要发送的消息体</param>
        /// <param name="completion">用来确认是否对返回结果进行缓存等处理的选项。缺省不处理</param>
        /// <param name="passAuthToken">向目标发起代理穿透时是否透传Token</param>
        /// <returns></returns>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead, bool passAuthToken = true);
    }
}
