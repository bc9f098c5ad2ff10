using Google.Apis.Auth.OAuth2.Flows;
using Grapecity.Enterprise.Server.Areas.Google.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.GoogleApis;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using NewLife.Caching;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Areas.Google.Controllers
{
    /// <summary>
    /// authorization
    /// </summary>
    [Route("google/auth")]
    [Area("Google")]
    [Authorize(Policy = "OrgAdmin")]
    public class AuthController : Controller
    {
        /// <summary>
        /// authorize
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="authorizationCodeFlowProvider"></param>
        /// <param name="session"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        [HttpGet("{sessionId}")]
        public IActionResult Index(string sessionId,
            [FromServices] IAuthorizationCodeFlowProvider authorizationCodeFlowProvider,
            [FromServices] IStorageSession session,
            [FromServices] IConfiguration configuration)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return NotFound(nameof(sessionId));
            }

            AuthStore store = AuthStore.FromConfiguration(configuration);
            if (!store.TryGetContext(sessionId, out AuthContext context))
            {
                return NotFound(nameof(AuthContext));
            }

            try
            {
                //Prepares an authorization code request URL.
                //the context and the current user are encoded into the oauth state.
                IAuthorizationCodeFlow flow = authorizationCodeFlowProvider.CreateFlow(context.Model.ClientID, context.Model.ClientSecret, null, true);
                var request = flow.CreateAuthorizationCodeRequest(context.PortalUrl.TrimEnd('/') + "/google/auth/callback");
                request.State = Uri.EscapeDataString(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    SessionId = context.ID,
                    context.PortalUrl,
                    session.CurrentUser.Key,
                    context.TenantId,
                }));
                var url = request.Build().AbsoluteUri;
                return Json(new { result = true, request = url });
            }
            catch (Exception ex)
            {
                PutToFailResult(store, sessionId, ErrorCodes.AuthFailed, ex.Message, ex);
                return Json(new { result = false, error = ErrorCodes.AuthFailed, errorMessage = ex.Message, errData = ex });
            }
        }

        /// <summary>
        /// check state
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        [HttpGet("state/{sessionId}")]
        public IActionResult CheckState(string sessionId,
            [FromServices] IConfiguration configuration)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return NotFound(nameof(sessionId));
            }

            AuthStore store = AuthStore.FromConfiguration(configuration);
            if (!store.TryGetResult(sessionId, out AuthResult result))
            {
                return Json(new { state = 0 });
            }

            if (result.Success)
            {
                return Json(new { state = 1, tokens = result.Tokens });
            }

            return Json(new { state = 2, error = result.ErrorCode, errorMessage = result.Message, errData = result.Context });
        }

        #region Register

        private string GetPortalUri(IConfiguration configuration)
        {
            return configuration["portal:portal:portalUri"];
        }

        /// <summary>
        /// saves the registered credential to the auth store and returns the session id
        /// </summary>
        /// <param name="model"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        [HttpGet("register")]
        public IActionResult Register([FromHeaderModel] CredentialViewModel model,
            [FromServices] IConfiguration configuration)
        {
            if (model == null)
            {
                return NotFound("model");
            }

            if (String.IsNullOrEmpty(model.ClientID))
            {
                return NotFound(nameof(model.ClientID));
            }

            if (String.IsNullOrEmpty(model.ClientSecret))
            {
                return NotFound(nameof(model.ClientSecret));
            }

            string portalUrl = GetPortalUri(configuration);
            if (String.IsNullOrEmpty(portalUrl))
            {
                return Json(new { result = false, error = ErrorCodes.PortalUrlNotFound });
            }

            AuthStore store = AuthStore.FromConfiguration(configuration);

            string id = global::System.Guid.NewGuid().ToString();
            var tenantId = User.Claims?.FirstOrDefault(c => c.Type.Equals("tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;

            store.AddContext(id, AuthContext.CreateInstance(id, portalUrl, model, tenantId));
            return Json(new { result = true, session = id });
        }

        /// <summary>
        /// callback
        /// </summary>
        /// <param name="authorizationCode"></param>
        /// <param name="taskCancellationToken"></param>
        /// <param name="flowMetaDataProvider"></param>
        /// <param name="dataStoreProvider"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        [HttpGet("callback")]
        public async Task<IActionResult> CallBack(
            global::Google.Apis.Auth.OAuth2.Responses.AuthorizationCodeResponseUrl authorizationCode,
            CancellationToken taskCancellationToken,
            [FromServices] IFlowMetaDataProvider flowMetaDataProvider,
            [FromServices] IDataStoreProvider dataStoreProvider,
            [FromServices] IConfiguration configuration
            )
        {
            if (authorizationCode == null)
            {
                return NotFound(nameof(authorizationCode));
            }

            string stateString = Uri.UnescapeDataString(authorizationCode.State);
            dynamic state = JObject.Parse(stateString);
            string sessionId = state.SessionId;

            string portalUrl = state.PortalUrl;
            string tenantId = state.TenantId;

            if (string.IsNullOrEmpty(sessionId))
            {
                return BadRequest(nameof(sessionId));
            }

            AuthStore store = AuthStore.FromConfiguration(configuration);
            if (!store.TryGetContext(sessionId, out AuthContext context))
            {
                return NotFound(nameof(context));
            }

            if (string.IsNullOrEmpty(authorizationCode.Code))
            {
                var error = String.IsNullOrEmpty(authorizationCode.ErrorDescription) ? authorizationCode.Error : authorizationCode.ErrorDescription;
                PutToFailResult(store, sessionId, ErrorCodes.AuthFailed, error);
                return Unauthorized(error);
            }

            if (String.IsNullOrEmpty(portalUrl))
            {
                PutToFailResult(store, sessionId, ErrorCodes.InformationNonExistInState);
                return NotFound(nameof(portalUrl));
            }

            if (portalUrl != context.PortalUrl)
            {
                PutToFailResult(store, sessionId, ErrorCodes.PortalUrlNotMatch);
                return BadRequest(nameof(portalUrl));
            }

            try
            {
                string redirectUri = portalUrl.TrimEnd('/') + "/google/auth/callback";

                var dataStore = dataStoreProvider.CreateDataStore(DataStoreType.Null, tenantId, true);

                FlowMetaData flowMetaData = flowMetaDataProvider.CreateFlowMetaData(context.Model.ClientID,
                    context.Model.ClientSecret, null, dataStore, true);

                var token = await flowMetaData.Flow.ExchangeCodeForTokenAsync(flowMetaData.UserId,
                    authorizationCode.Code, redirectUri, taskCancellationToken);

                if (string.IsNullOrEmpty(token.RefreshToken))
                {
                    PutToFailResult(store, sessionId, ErrorCodes.RefreshTokenIsEmpty);
                    return BadRequest("Refresh Token is empty");
                }

                var tokens = new Dictionary<string, global::Google.Apis.Auth.OAuth2.Responses.TokenResponse>
                {
                    { flowMetaData.UserId, token }
                };
                PutToSuccessResult(store, sessionId, Newtonsoft.Json.JsonConvert.SerializeObject(tokens));

                return Redirect(portalUrl);
            }
            catch (Exception ex)
            {
                PutToFailResult(store, sessionId, ErrorCodes.AuthFailed, ex.Message, ex);
                return BadRequest(ex);
            }
        }

        #endregion

        #region helper

        private void PutToSuccessResult(AuthStore store, string sessionId, string tokens)
        {
            store.RemoveContext(sessionId);
            store.AddResult(sessionId, AuthResult.CreateInstance(true, tokens, 0, null));
        }

        private void PutToFailResult(AuthStore store, string sessionId, int errorCode, string message = null, object context = null)
        {
            store.RemoveContext(sessionId);
            store.AddResult(sessionId, AuthResult.CreateInstance(false, null, errorCode, message, context));
        }

        class ErrorCodes
        {
            /// <summary>
            /// portal url not found
            /// </summary>
            public const int PortalUrlNotFound = 1;
            /// <summary>
            /// auth has started
            /// </summary>
            public const int AuthHasStarted = 2;
            /// <summary>
            /// auth failed
            /// </summary>
            public const int AuthFailed = 3;
            /// <summary>
            /// timeout
            /// </summary>
            public const int Timeout = 4;
            /// <summary>
            /// portalUrl not exist in state
            /// </summary>
            public const int InformationNonExistInState = 5;
            /// <summary>
            /// portalUrl not match
            /// </summary>
            public const int PortalUrlNotMatch = 6;
            /// <summary>
            /// refresh token empty
            /// </summary>
            public const int RefreshTokenIsEmpty = 7;
        }

        abstract class AuthStore
        {
            public static AuthStore FromConfiguration(IConfiguration configuration)
            {
                var isClusterConfigured = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out bool clusterConfigured);

                var isCluster = isClusterConfigured && clusterConfigured;
                if (isCluster)
                {
                    string redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                    if (string.IsNullOrEmpty(redisConfigString))
                    {
                        throw new global::System.Exception("Invalid redis config string configuration.");
                    }
                    return new RedisAuthStore(redisConfigString);
                }

                return new MemoryAuthStore();
            }

            public abstract void AddContext(string sessionId, AuthContext context);

            public abstract void RemoveContext(string sessionId);

            public abstract bool TryGetContext(string sessionId, out AuthContext context);

            public abstract void AddResult(string sessionId, AuthResult result);

            public abstract bool TryGetResult(string sessionId, out AuthResult result);

            class MemoryAuthStore : AuthStore
            {
                private static ExpirationDictionary<string, AuthContext> Context = new ExpirationDictionary<string, AuthContext>();

                private static ExpirationDictionary<string, AuthResult> Result = new ExpirationDictionary<string, AuthResult>();

                public override void AddContext(string sessionId, AuthContext context)
                {
                    Context.Add(sessionId, context, TimeSpan.FromMinutes(10));
                }

                public override void AddResult(string sessionId, AuthResult result)
                {
                    Result.Add(sessionId, result, TimeSpan.FromMinutes(2));
                }

                public override void RemoveContext(string sessionId)
                {
                    Context.Remove(sessionId);
                }

                public override bool TryGetContext(string sessionId, out AuthContext context)
                {
                    return Context.TryGetValue(sessionId, out context);
                }

                public override bool TryGetResult(string sessionId, out AuthResult result)
                {
                    return Result.TryGetValue(sessionId, out result);
                }
            }

            class RedisAuthStore : AuthStore
            {
                private readonly Redis _redis;

                public RedisAuthStore(string configString)
                {
                    _redis = new Redis();
                    _redis.Init(configString);
                }

                private string CombineContextKey(string key)
                {
                    return "AuthStore:Google:Context:" + key;
                }

                private string CombineResultKey(string key)
                {
                    return "AuthStore:Google:Result:" + key;
                }

                public override void AddContext(string sessionId, AuthContext context)
                {
                    _redis.Set(CombineContextKey(sessionId), context, TimeSpan.FromMinutes(10));
                }

                public override void AddResult(string sessionId, AuthResult result)
                {
                    _redis.Set(CombineResultKey(sessionId), result, TimeSpan.FromMinutes(2));
                }

                public override void RemoveContext(string sessionId)
                {
                    _redis.Remove(CombineContextKey(sessionId));
                }

                public override bool TryGetContext(string sessionId, out AuthContext context)
                {
                    return _redis.TryGetValue(CombineContextKey(sessionId), out context);
                }

                public override bool TryGetResult(string sessionId, out AuthResult result)
                {
                    return _redis.TryGetValue(CombineResultKey(sessionId), out result);
                }
            }
        }

        class AuthContext
        {
            public string ID { get; private set; }

            public string PortalUrl { get; private set; }

            public CredentialViewModel Model { get; private set; }

            public string TenantId { get; private set; }

            public static AuthContext CreateInstance(string id, string portalUrl, CredentialViewModel model, string tenantId)
            {
                return new AuthContext
                {
                    ID = id,
                    PortalUrl = portalUrl,
                    Model = model,
                    TenantId = tenantId,
                };
            }
        }

        class AuthResult
        {
            public bool Success { get; private set; }

            public string Tokens { get; private set; }

            public int ErrorCode { get; private set; }

            public string Message { get; private set; }

            public object Context { get; private set; }

            public static AuthResult CreateInstance(bool success, string tokens, int errorCode, string message, object context = null)
            {
                return new AuthResult
                {
                    Success = success,
                    Tokens = tokens,
                    ErrorCode = errorCode,
                    Message = message,
                    Context = context,
                };
            }
        }
        #endregion

    }
}
