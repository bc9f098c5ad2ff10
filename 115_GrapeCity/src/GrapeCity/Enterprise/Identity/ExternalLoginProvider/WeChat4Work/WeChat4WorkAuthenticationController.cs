/*
 * Runs the WeChat for Work login flow for this identity service. SSO accepts only a return address
 * on the current host, saves it under a one-time state through WeChat4WorkStateManager, and
 * redirects to the WeChat authorize page. WeChat then calls SSOCallback, or QRCallback for QR
 * logins, with a code and that state. Each callback validates the state, gets a cached access
 * token, turns the code into a user ID, posts a credential to this site's externalusercredential
 * endpoint, and redirects to the account callback page. The configured path base prefixes every
 * local URL.
 */
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    /// <summary>
    /// All actions are open without login, and responses are marked not to be stored, so the
    /// per-request redirects are not reused.
    /// </summary>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    [Route("/wechat4work")]
    public class WeChat4WorkAuthenticationController : Controller
    {
        /// <summary>
        /// Either empty or one leading slash with no trailing slash; it is set once in the
        /// constructor.
        /// </summary>
        private readonly string _pathBase;

        private readonly IExternalLoginProviderLoadService _providerService;

        private readonly ITmpDataStore _tmpDataStore;

        private readonly ILogger<WeChat4WorkAuthenticationController> _logger;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="config">Configuration</param>
        /// <param name="providerService">获取身份驱动服务</param>
        /// <param name="tmpDataStore">临时数据缓存</param>
        /// <param name="logger">Logger</param>
        public WeChat4WorkAuthenticationController(IConfiguration config, IExternalLoginProviderLoadService providerService, ITmpDataStore tmpDataStore, ILogger<WeChat4WorkAuthenticationController> logger)
        {
            _providerService = providerService;
            _logger = logger;
            _tmpDataStore = tmpDataStore;

            string pathBase = config["PathBase"];

            if (string.IsNullOrWhiteSpace(pathBase))
            {
                _pathBase = string.Empty;
            }
            else
            {
                // Example: " /app/ " trims to "app" and becomes "/app"; "/" trims to empty and
                // gives an empty path base, so URLs built later never start with a double slash.
                pathBase = pathBase.Trim(new char[] { '/', ' ' });
                _pathBase = string.IsNullOrEmpty(pathBase) ? string.Empty : "/" + pathBase;
            }
        }

        /// <summary>
        /// 企业微信单点登录
        /// </summary>
        /// <param name="redirectUri">单点登录完成后跳转目标</param>
        [HttpGet("sso")]
        public async Task<IActionResult> SSO(string redirectUri)
        {
            // This runs first, so nothing is stored and no redirect happens for an address on
            // another host or with a scheme other than HTTP or HTTPS.
            if (IsRequestHostUri(redirectUri) == false)
            {
                string error = "[WeChat4WorkSSO] Redirect URI must point to the current host.";

                _logger?.LogError(error);

                return BadRequest(error);
            }

            // A user who is already signed in skips WeChat and goes straight to the checked return
            // address.
            if (HttpContext.User != null && HttpContext.User.Identities != null
                && System.Linq.Enumerable.Any(HttpContext.User.Identities, i => i != null && i.IsAuthenticated))
            {
                _logger?.LogInformation($"User '{User.Identity.Name}' already authenticated, redirect to '{redirectUri}'.");

                return Redirect(redirectUri);
            }

            var provider = await _providerService.GetProviderAsync("WeChat4Work");
            string corpId = provider.Config.Text("CorpId");
            string agentId = provider.Config.Text("AgentId");
            string scope = "snsapi_login,snsapi_userinfo,snsapi_privateinfo";
            // The state keeps redirectUri in the temporary store, and SSOCallback reads it back
            // from ValidateStateAsync.
            string state = await new WeChat4WorkStateManager(_tmpDataStore).NewStateAsync(redirectUri);
            var uri = new Uri(redirectUri);
            // The callback takes the scheme and authority of redirectUri, which IsRequestHostUri
            // has already matched to the current host.
            string redirect_uri = $"{uri.Scheme}://{uri.Authority}{_pathBase}/wechat4work/sso-callback";
            string url = QueryHelpers.AddQueryString("https://open.weixin.qq.com/connect/oauth2/authorize", new Dictionary<string, string>
            {
                ["appid"] = corpId,
                ["redirect_uri"] = redirect_uri,
                ["response_type"] = "code",
                ["scope"] = scope,
                ["agentid"] = agentId,
                ["state"] = state
            });
            // The fragment is added after the query string is built, so it is not part of any
            // parameter value.
            url += "#wechat_redirect";

            _logger?.LogInformation($"SSO redirect to '{url}'.");

            return Redirect(url);
        }

        /// <summary>
        /// 授权回调
        /// </summary>
        /// <param name="code">身份认证码</param>
        /// <param name="state">一次性随机码</param>
        [HttpGet("sso-callback")]
        public async Task<IActionResult> SSOCallback([FromServices] IHttpClientFactory httpClientFactory, string code, string state)
        {
            // A missing code or state throws here instead of returning 400, so the request ends
            // through the app's exception handling.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(state))
            {
                string error = "[WeChat4WorkSSOCallback] Authentication code and state string can not be empty.";

                _logger?.LogError(error);

                throw new HttpRequestException(error);
            }

            // A state that fails validation is rejected before WeChat is called.
            var (isStateValid, redirectUri) = await new WeChat4WorkStateManager(_tmpDataStore).ValidateStateAsync(state);
            if (isStateValid == false)
            {
                string error = "[WeChat4WorkSSOCallback] Invalid state code.";

                _logger?.LogError(error);

                return BadRequest(error);
            }

            var provider = await _providerService.GetProviderAsync("WeChat4Work");
            string corpId = provider.Config.Text("CorpId");
            string corpSecret = provider.Config.Text("Secret");
            // Empty settings end the request with 400 before any token request is made.
            if (string.IsNullOrEmpty(corpId) || string.IsNullOrEmpty(corpSecret))
            {
                string error = "[WeChat4WorkSSOCallback] CorpId and CorpSecret can not be empty.";

                _logger?.LogError(error);

                return BadRequest(error);
            }
            var httpClient = httpClientFactory.CreateClient("identity-service");
            // The token comes from the shared cache, and it is then used to exchange the one-time
            // code for the user ID.
            string accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(httpClient, corpId, corpSecret);
            string userId = await WeChat4WorkAuthenticationRequests.GetUserIdFromCodeAsync(httpClient, accessToken, code);
            // The credential is posted back to this same service, at an address built from the
            // current request's scheme and host plus the path base.
            string extUserCredentialUrl = $"{Request.Scheme}://{Request.Host}{_pathBase}/account/externalusercredential";
            var (success, extUserCredential) = await WeChat4WorkAuthenticationRequests.PostExternalUserCredentialAsync(httpClient, extUserCredentialUrl, userId, accessToken);
            if (success == false)
            {
                string error = "Post external user's credential failed with error: " + extUserCredential;

                _logger?.LogError(error);

                return BadRequest(error);
            }
            // The credential is Base64 of its UTF-8 bytes so it can travel as a query value. The
            // redirectUri here is the one saved with the state.
            string url = QueryHelpers.AddQueryString(_pathBase + "/account/externaluserssocallback", new Dictionary<string, string>
            {
                ["provider"] = "WeChat4Work",
                ["userId"] = userId,
                ["code"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(extUserCredential)),
                ["redirectUri"] = redirectUri
            });

            // Only the path is logged, so the credential in the query string does not reach the
            // log.
            _logger?.LogInformation($"[WeChat4WorkSSOCallback] Redirect user '{userId}' to URL '{_pathBase}/account/externaluserssocallback'.");

            return Redirect(url);
        }

        /// <summary>
        /// 扫码授权回调
        /// </summary>
        /// <param name="code">身份认证码</param>
        /// <param name="state">一次性随机码</param>
        /// <param name="redirectUri">跳转URL</param>
        [HttpGet("qr-callback")]
        public async Task<IActionResult> QRCallback([FromServices] IHttpClientFactory httpClientFactory, string code, string state, string redirectUri)
        {
            // Same steps as SSOCallback, except that a missing code or state returns 400.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(state))
            {
                string error = "[WeChat4WorkQRCallback] Authentication code and state code can not be empty.";

                _logger?.LogError(error);

                return BadRequest(error);
            }

            // The redirect address stored with the state is discarded; this flow takes redirectUri
            // from the query instead.
            var (isStateCodeValid, __) = await new WeChat4WorkStateManager(_tmpDataStore).ValidateStateAsync(state);
            if (isStateCodeValid == false)
            {
                string error = "[WeChat4WorkQRCallback] Invalid state code '" + state + "'.";

                _logger?.LogError(error);

                return BadRequest(error);
            }

            var provider = await _providerService.GetProviderAsync("WeChat4Work");
            // This check runs after state validation, so an invalid state gets 400 even when QR
            // login is turned off.
            if (provider.EnableQRCodeLogin == false)
            {
                string error = "[WeChat4WorkQRCallback] Logging in with QR code is disabled.";

                _logger?.LogError(error);

                return BadRequest(error);
            }
            string corpId = provider.Config.Text("CorpId");
            string corpSecret = provider.Config.Text("Secret");
            var httpClient = httpClientFactory.CreateClient("identity-service");
            string accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(httpClient, corpId, corpSecret);
            string userId = await WeChat4WorkAuthenticationRequests.GetUserIdFromCodeAsync(httpClient, accessToken, code);
            string postUrl = $"{Request.Scheme}://{Request.Host}{_pathBase}/account/externalusercredential";
            var (success, extUserCredential) = await WeChat4WorkAuthenticationRequests.PostExternalUserCredentialAsync(httpClient, postUrl, userId, accessToken);
            if (success == false)
            {
                string error = "Post external user's credential failed with error: " + extUserCredential;

                _logger?.LogError(error);

                return BadRequest(error);
            }
            // An empty redirectUri falls back to "~/".
            string url = QueryHelpers.AddQueryString(_pathBase + "/account/externaluserqrcallback", new Dictionary<string, string>
            {
                ["provider"] = "WeChat4Work",
                ["userId"] = userId,
                ["code"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(extUserCredential)),
                ["redirectUri"] = string.IsNullOrEmpty(redirectUri) ? "~/" : redirectUri,
            });

            _logger?.LogInformation($"[WeChat4WorkQRCallback] Redirect user '{userId}' to URL '{_pathBase}/account/externaluserqrcallback'.");

            return Redirect(url);
        }

        /// <summary>
        /// Get business logo of WeChat4Work.
        /// </summary>
        [HttpGet("assets/logo")]
        public IActionResult GetLogo()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The name must match the embedded resource's namespace and path exactly. The File
            // result takes the stream and disposes of it after the response is written.
            var stream = assembly.GetManifestResourceStream("GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work.Resources.logo.png");
            
            // The stream is rewound so the whole image is sent.
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            return File(stream, "image/png");
        }

        /// <summary>
        /// Accepts only absolute http or https URIs whose host matches the request host, ignoring
        /// case.
        /// </summary>
        private bool IsRequestHostUri(string redirectUri)
        {
            if (string.IsNullOrEmpty(redirectUri) || Uri.TryCreate(redirectUri, UriKind.Absolute, out var uri) == false)
            {
                return false;
            }

            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            // If the request host has a port, the URI's effective port must equal it. For example,
            // with the request on port 8080, an https address with no port counts as port 443 and
            // is rejected. If the request host has no port, any port passes.
            return string.Equals(uri.Host, Request.Host.Host, StringComparison.OrdinalIgnoreCase)
                && (Request.Host.Port.HasValue == false || Request.Host.Port.Value == uri.Port);
        }
    }
}
