using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// provide a method to send http message include auth information to http://localhost
    /// </summary>
    public interface IHttpLoopback
    {
        
        /// <summary>
        /// Use new method SendAsync(HttpRequestMessage httpRequestMessage) instead
        /// </summary>
        [Obsolete("Use another SendAsync overload instead")]
        Task<HttpResponseMessage> SendAsync(string endpoint, HttpRequestMessage httpRequestMessage);

        /// <summary>
        /// send http request to http://localhost/{apiPath within the httprequestmessage}
        /// auth information include NTLM form current context, grapecity token
        /// </summary>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead);
        
        /// <summary>
        /// Return value of property LoopbackUrl is:
        /// "http://localhost" + "appSettings:ApiPath"
        /// </summary>
        string LoopbackUrl { get; }
    }
}
