/*
 * Base for MVC controllers whose responses must not be cached: the ResponseCache attribute with
 * NoStore and location None applies to every action of a derived controller. Its helpers read the
 * portal favicon and title settings and set the HTTP status code of the current response.
 */
using System.Net;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Net.Http.Headers;

namespace GrapeCity.Enterprise.Server.DataMonitoring
{
    /// <summary>
    ///     控制器基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class NoCacheControllerBase<T> : Controller where T : NoCacheControllerBase<T>
    {
        private readonly IConfiguration configuration;
        private readonly IHttpLoopback2 httpLoopback2;

        /// <summary>
        ///  初始化
        /// </summary>
        /// <param name="config"></param>
        /// <param name="httpLoopback">ServerHttpLoopback</param>
        public NoCacheControllerBase(IConfiguration config, IHttpLoopback2 httpLoopback)
        {
            configuration = config;
            httpLoopback2 = httpLoopback;
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        protected void SetFavicon(string favicon)
        {
            // Only the exact value "/favicon-white.ico" is kept; any other value, null included,
            // becomes "/favicon", so the view only ever sees one of these two paths.
            ViewBag.Favicon = favicon == "/favicon-white.ico" ? favicon : "/favicon";
        }


        /// <summary>
        /// 获取图标
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        protected string GetFavicon(IConfiguration settings)
        {
            // Applies the same two-way mapping as SetFavicon to the portal:portal:favicon setting,
            // so a missing setting yields "/favicon".
            return settings["portal:portal:favicon"] == "/favicon-white.ico"
                ? "/favicon-white.ico"
                : "/favicon";

        }

        /// <summary>
        /// 获取站点名称
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        protected string GetSiteName(IConfiguration settings)
        {
            // Returns null when the portal:portal:title setting is absent.
            return settings["portal:portal:title"];
        }

        /// <summary>
        /// 设置状态码
        /// </summary>
        /// <param name="statusCode"></param>
        protected void SetStatusCode(HttpStatusCode statusCode)
        {
            Response.StatusCode = (int)statusCode;
        }
    }
}
