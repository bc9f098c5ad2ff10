/*
 * Turns a single sign-on request into a redirect to a viewer or portal page that carries an access
 * token. SsoIntegration fills in default viewer options, resolves the login name and password from
 * several query and form fields, and falls back to a guest login with a secret read from a config
 * file. It reuses a token cookie only when that cookie belongs to the same user, and otherwise
 * gets a token from the identity server's /connect/token endpoint. It then builds the target URL
 * through PatchPathBase and logs each step through WriteLog.
 */
using IdentityModel.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;

namespace Grapecity.Enterprise.Server.Integration
{
    /// <summary>
    /// Holds a single HttpClient per controller instance; all other state lives in the request and
    /// its cookies.
    /// </summary>
    public class SsoController : Controller

    {
        /// <summary>
        /// Used only by the password-grant token request inside GetAccessToken.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();


        /// <summary>
        /// Accepts both GET and POST without authentication; on a GET the form-bound parameters
        /// stay null, so only the query values and their fallbacks apply.
        /// </summary>
        [HttpGet, HttpPost, AllowAnonymous, Route("api/integration/sso")]
        public IActionResult SsoIntegration([FromQuery]string type, [FromQuery]string action,
            [FromQuery]string docid, [FromQuery]string theme, [FromQuery]string dp, [FromQuery]string toolbar, [FromQuery]string display,
            [FromQuery] string loginid, [FromQuery] string password2,

            [FromForm]string username, [FromForm] string password, [FromForm]string u, [FromForm] string p, [FromForm]string lng,

            [FromForm]string toolbarSize, [FromForm]string size, [FromForm]string pageNumber, [FromForm]string lite, [FromForm]string hiddenToolbarActions, [FromForm]string scenario, [FromForm]string parameterPanelPosition, [FromForm]string horizontalAlignment, [FromForm]string hoverChart, [FromForm]string loadChart, [FromForm]string hoverTable, [FromForm]string parameterPanelRoundedControls, [FromForm]string parameterPanelShowMode,
            [FromServices]IConfiguration configuration)
        {
            try
            {
                if (string.IsNullOrEmpty(lng))
                {
                    lng = "zh-CN";
                }
                if (string.IsNullOrEmpty(action))
                {
                    action = "view";
                }
                if (string.IsNullOrEmpty(theme))
                {
                    theme = "default";
                }
                if (string.IsNullOrEmpty(toolbar))
                {
                    toolbar = "show";
                }
                if (string.IsNullOrEmpty(display))
                {
                    display = "pageless";
                }
                if (string.IsNullOrEmpty(dp))
                {
                    dp = "{}";
                }
                else
                {
                    //这种特殊url占用了dp的位置，需要从HttpContext中获取Referer获取回来
                    if (HttpContext.Request.Headers.TryGetValue("Referer", out StringValues valueReferer))
                    {
                        // Takes the first '&'-separated Referer segment containing "dp", and
                        // Substring(3) drops its first three characters, so a segment "dp={"a":1}"
                        // yields "{"a":1}".
                        var dpForReferer = valueReferer.ToString().Split('&').Where(d => d.Contains("dp")).FirstOrDefault();
                        if (!string.IsNullOrEmpty(dpForReferer))
                        {
                            WriteLog("dpForReferer=", dpForReferer);
                            dp = dpForReferer.Substring(3);
                        }
                    }
                }
                WriteLog("loginid=", loginid);
                WriteLog("u=", u);
                WriteLog("username=", username);
                // Login name precedence is query loginid, then form username, then form u; the
                // password below uses form password, then p, then query password2.
                if (string.IsNullOrWhiteSpace(loginid))
                {
                    loginid = username;
                }
                if (string.IsNullOrWhiteSpace(loginid))
                {
                    loginid = u;
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    password = p;
                }
                //第二种获取密码
                if (string.IsNullOrWhiteSpace(password))
                {
                    password = password2;
                }
                // username is set here, before loginid can become "guest", so a caller who names
                // no user keeps an empty username and never matches the cookie user below.
                if (string.IsNullOrWhiteSpace(username))
                {
                    username = loginid;
                }

                if (string.IsNullOrWhiteSpace(loginid))
                {
                    loginid = "guest";
                }
                // The server's secret stands in only for the guest's password, never for a user the caller names.
                if (string.IsNullOrWhiteSpace(password) && loginid == "guest")
                {
                    // A relative path, so it resolves against the process's current working
                    // directory rather than the application folder.
                    string filePath = @"..\sso.config";
                    if (!System.IO.File.Exists(filePath))
                    {
                        // If the file is missing, the password stays empty and the token request
                        // still goes ahead, failing at the identity server instead.
                        WriteLog("File not found: ", filePath);
                    }
                    else
                    {
                        WriteLog("File loaded: ", filePath);
                        var cloudConfig = System.IO.File.ReadAllLines(filePath);
                        foreach (var item in cloudConfig)
                        {
                            // Every matching line overwrites password, so the last SecretKey line
                            // wins; Split('=') keeps only the text between the first and second
                            // '='.
                            if (item.StartsWith("SecretKey"))
                            {
                                var values = item.Split('=');
                                if (values.Length > 1)
                                {
                                    password = values[1].Trim();
                                }
                            }
                        }
                    }
                }

                // Checks the flat environment-style key first, then the nested section key; if
                // both are missing, the TrimEnd below throws and the outer catch logs and
                // rethrows.
                var identityUrl = configuration["IDENTSERVER_URL"] ?? configuration["IdentityServer:Url"];
                string GetAccessToken()
                {
                    try
                    {
                        var tokenResponse = _httpClient.RequestPasswordTokenAsync(new PasswordTokenRequest
                        {
                            Address = identityUrl + "/connect/token",
                            ClientId = "integration",
                            ClientSecret = GrapeCity.Enterprise.Identity.Services.SecretGenerator.ConstSecret,
                            UserName = loginid ?? "",
                            Password = password
                        }).Result;
                        if (tokenResponse.IsError)
                        {
                            throw new Exception(tokenResponse.Error);
                        }

                        return tokenResponse.AccessToken;
                    }
                    catch (Exception ex)
                    {
                        WriteLog("GetAccessToken Error: ", ex.ToString());
                        return null;
                    }
                }
                WriteLog("identityUrl", identityUrl);
                identityUrl = identityUrl.TrimEnd('/');
                var sameUser = false;

                var uname = HttpContext.Request.Cookies["cyravexAccessTokenUser"];
                // Compares names case-insensitively through ToUpper, so "Admin" in the cookie
                // matches a request for "admin".
                if (!string.IsNullOrWhiteSpace(uname) && !string.IsNullOrWhiteSpace(username) && uname.ToUpper() == username.ToUpper())
                {
                    WriteLog("SameUser=", uname);
                    sameUser = true;
                }
                var accessToken = HttpContext.Request.Cookies["cyravexAccessToken"];
                WriteLog("HttpContext.Request.Cookies[cyravexAccessToken]=", string.IsNullOrEmpty(accessToken) ? "(empty)" : "(present)");
                // A cached token is reused only when it exists and belongs to the same user;
                // otherwise a fresh one is requested.
                if (string.IsNullOrWhiteSpace(accessToken) || !sameUser)
                {
                    accessToken = GetAccessToken();
                }
                WriteLog("accessToken=", string.IsNullOrEmpty(accessToken) ? "(empty)" : "(present)");
                // Both cookies are rewritten on every call, so the next request compares against
                // the user served now.
                HttpContext.Response.Cookies.Append("cyravexAccessToken", accessToken);
                HttpContext.Response.Cookies.Append("cyravexAccessTokenUser", username ?? loginid);

                string targetUrl = "";
                // 优先取配置中的 token 字段名(IntegrationTokenName);未配置时使用 token
                var tokenName = configuration["IntegrationTokenName"] ?? "token";
                // Example: type "portal" gives "/integration?token=abc"; any other type gives
                // "/{type}/{action}/{docid}?theme=...", where null form fields interpolate as
                // empty values.
                if (type == "portal")
                {
                    targetUrl = $"/integration?{tokenName}=" + accessToken;
                }
                else
                {
                    targetUrl = $"/{type}/{action}/{docid}?theme={theme ?? "default"}&{tokenName}={accessToken}&display={display}&toolbar={toolbar}&dp={dp}&lng={lng}&toolbarSize={toolbarSize}&size={size}&pageNumber={pageNumber}&lite={lite}&hiddenToolbarActions={hiddenToolbarActions}&scenario={scenario}&parameterPanelPosition={parameterPanelPosition}&horizontalAlignment={horizontalAlignment}&hoverChart={hoverChart}&loadChart={loadChart}&hoverTable={hoverTable}&parameterPanelRoundedControls={parameterPanelRoundedControls}&parameterPanelShowMode={parameterPanelShowMode}";

                }
                // PatchPathBase turns "/integration?token=abc" with PathBase "reports" into
                // "/reports/integration?token=abc".
                targetUrl = PatchPathBase(configuration, targetUrl);
                if (!targetUrl.StartsWith("http"))
                {
                    targetUrl = (configuration["Portal:Portal:PortalUri"] ?? identityUrl).TrimEnd('/').Trim() + targetUrl;
                }

                // Masks the token so the log never holds it; with an empty token, Replace is
                // skipped because replacing an empty string would throw.
                WriteLog("targetUrl=", string.IsNullOrEmpty(accessToken) ? targetUrl : targetUrl.Replace(accessToken, "***"));
                //兼容 CSP 配置严格的情况，需要在 Response 添加允许跨域的头
                this.HttpContext.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                // Issues a 302 redirect, so the browser loads the target with the token in its
                // query string.
                return Redirect(targetUrl);
            }
            catch (Exception ex)
            {

                // Serializes the whole exception to JSON for the log, then rethrows so the
                // framework still produces the error response.
                WriteLog("Exception=", "Start");
                WriteLog("Exception=", JsonConvert.SerializeObject(ex));
                throw;
            }
        }

        /// <summary>
        /// 处理有些客户有反向代理，不能使用"/"根，需要追加
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private string PatchPathBase(IConfiguration configuration, string targetPath)
        {
            // Normalizes any PathBase to exactly one leading and one trailing slash, so "reports",
            // "/reports" and "reports/" all give "/reports/".
            var pathBase = configuration["PathBase"];
            if (string.IsNullOrEmpty(pathBase))
            {
                pathBase = "/";
            }
            else
            {
                var p2 = string.Format("/{0}/", pathBase.Trim('/'));
                pathBase = p2;
            }
            // Trimming slashes from the target avoids a doubled slash; "/" plus "integration?x"
            // gives "/integration?x".
            return pathBase + targetPath.Trim('/');
        }

        public bool IsUrlEncoded(string text)
        {
            // Text counts as encoded when decoding changes it: "a%20b" and "a+b" return true,
            // "abc" returns false.
            return System.Web.HttpUtility.UrlDecode(text) != text;
        }

        private void WriteLog(string location, string logInfo)
        {
            try
            {
                // Uses local server time, not UTC.
                string timer = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                string log = timer + " " + location + " " + logInfo + "\r\n";
                // Appends to a fixed absolute path; any I/O failure is swallowed, so logging can
                // never break the redirect.
                System.IO.File.AppendAllText(@"C:\!Log\Log_Sso.txt", log);
            }
            catch
            {
            }
        }

    }
}
