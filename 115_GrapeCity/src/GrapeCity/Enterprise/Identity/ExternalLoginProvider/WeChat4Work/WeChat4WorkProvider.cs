/*
 * Connects the identity service to an enterprise WeChat corp. Settings are read once in the
 * constructor; afterwards the provider builds QR-login data, sends messages, and lists
 * departments, roles and users. Each list follows the same pattern: a cached field guarded by its
 * own semaphore with a double check, filled on first use from the agent's authorized scopes and
 * then reused for the life of the instance. Users depend on the other two lists, because
 * GetAllUsersAsync also gathers every member id from GetAllOrganizationsAsync and
 * GetAllRolesAsync. Every platform call goes through the shared default HttpClient.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    // https://developer.work.weixin.qq.com/
    public class WeChat4WorkProvider : IExternalLoginProvider
    {
        /// <summary>
        /// Each cached value has its own semaphore admitting one holder, so a slow department load
        /// does not hold up roles or users. SemaphoreSlim is used because the guarded code awaits,
        /// which a lock statement does not allow.
        /// </summary>
        private readonly SemaphoreSlim _authedScopesSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _deptsSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _rolesSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _usersSemaphore = new SemaphoreSlim(1, 1);

        private readonly ConfigurationCollection _config;
        private readonly ILogger _logger;
        private readonly ITmpDataStore _tmpDataStore;

        private readonly string _corpId;
        private readonly string _secret;
        private readonly string _agentId;
        private readonly bool _enableQRCodeLogin;

        private readonly bool _enableSendingMessage;

        private readonly bool _enableAutoSync;
        private readonly int _autoSyncInterval;

        private readonly int _maxConcurrentRequests;

        /// <summary>
        /// Cached results. Null means not yet loaded, or that the last load threw. Each field is
        /// assigned only inside its own method's guarded block and is never reset by this class.
        /// </summary>
        private WeChat4WorkAuthedScopes _authedScopes;
        private IList<WeChat4WorkDepartment> _depts;
        private IList<WeChat4WorkRole> _roles;
        private IList<WeChat4WorkAuthenticationUser> _users;

        public WeChat4WorkProvider(
            IEnumerable<ConfigurationItem> settings,
            ILogger logger, ITmpDataStore tmpDataStore)
        {
            _config = new ConfigurationCollection(settings);
            _logger = logger;
            _tmpDataStore = tmpDataStore;

            _corpId = _config.Text("CorpId");
            _secret = _config.Text("Secret");
            _agentId = _config.Text("AgentId");
            _enableQRCodeLogin = _config.Boolean("EnableQRCodeLogin");
            _enableSendingMessage = _config.Boolean("EnableSendingMessage");
            _enableAutoSync = _config.Boolean("EnableAutomaticSynchronization");
            // The casts drop any fractional part of the configured numbers, so 2.9 becomes 2.
            _autoSyncInterval = (int)_config.Number("AutomaticSynchronizationInterval");
            _maxConcurrentRequests = (int)_config.Number("MaxConcurrentRequests");
            string apiBaseAddress = _config.Text(WeChat4WorkAuthenticationDefaults.SettingItemApiBaseAddress);
            // The trailing slash is trimmed because request paths are appended with a leading "/",
            // so "base/" becomes "base" and then "base/cgi-bin/message/send". A blank setting
            // falls back to the default. The property is static, so each new provider overwrites
            // the address for every provider in the process.
            WeChat4WorkHttpClients.ApiBaseAddress = string.IsNullOrWhiteSpace(apiBaseAddress) ? WeChat4WorkAuthenticationDefaults.ApiBaseAddress : apiBaseAddress.TrimEnd('/');
        }

        #region IExternalLoginProvider

        public ConfigurationCollection Config => _config;

        public bool EnableQRCodeLogin => _enableQRCodeLogin;

        public bool EnableSendingMessage => _enableSendingMessage;

        public bool EnableAutoSync => _enableAutoSync;

        public int AutoSyncInterval => _autoSyncInterval;

        public string ProviderName => "WeChat4Work";

        public string Description => "External login provider for Enterprise WeChat";

        private async Task<WeChat4WorkAuthedScopes> GetAuthedScopesAsync(HttpClient httpClient)
        {
            // This outer check skips the semaphore once the scopes are cached. The inner check
            // catches the case where another caller filled the cache while this one was waiting.
            if (_authedScopes == null)
            {
                await _authedScopesSemaphore.WaitAsync();
                try
                {
                    // Double check
                    if (_authedScopes == null)
                    {
                        // The agent id must parse as an int. A non-numeric value throws
                        // InvalidOperationException, which the catch below logs a second time and
                        // then rethrows.
                        if (int.TryParse(_agentId, out var agentId))
                        {
                            var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(httpClient, _corpId, _secret);
                            _authedScopes = await WeChat4WorkAuthenticationRequests.GetAuthorizedScopesAsync(httpClient, accessToken, agentId);
                        }
                        else
                        {
                            var errMsg = "Invalid agent id '" + _agentId + "' detected when getting the authorized scopes.";
                            _logger?.LogError(errMsg);
                            throw new InvalidOperationException(errMsg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // `throw;` keeps the original stack trace. _authedScopes stays null, so the
                    // next call tries again.
                    _logger?.LogError(ex, "Get authorized scopes failed.");
                    throw;
                }
                finally
                {
                    // The release sits in finally so that a failed fetch cannot leave the
                    // semaphore held and block every later caller.
                    _authedScopesSemaphore.Release();
                }
            }

            return _authedScopes;
        }

        public async Task<JObject> GenerateQRCodeLoginDataAsync(string identityUrl)
        {
            // Returns null both when the feature is off and when no identity URL is given, so
            // callers must handle null.
            if (!_enableQRCodeLogin)
            {
                _logger?.LogInformation("QR code login is disabled.");
                return null;
            }

            if (string.IsNullOrEmpty(identityUrl))
            {
                _logger?.LogError("No valid authorization URL provided.");
                return null;
            }

            var stateMgr = new WeChat4WorkStateManager(_tmpDataStore);

            // A new state is created on each call through a manager built on _tmpDataStore, and
            // that state travels in loginData to the QR callback.
            var state = await stateMgr.NewStateAsync();
            // Trimming keeps a single slash, so "x/" gives "x/wechat4work/qr-callback".
            var redirectUri = identityUrl.TrimEnd('/') + "/wechat4work/qr-callback";

            var loginData = new JObject();
            loginData["logo"] = "wechat4work/assets/logo";
            loginData["jsSrc"] = "https://rescdn.qqmail.com/node/ww/wwopenmng/js/sso/wwLogin-1.0.0.js";
            var webLoginData = new JObject();
            webLoginData["id"] = ProviderName;
            webLoginData["appid"] = _corpId;
            webLoginData["agentid"] = _agentId;
            webLoginData["redirect_uri"] = redirectUri;
            webLoginData["state"] = state;
            loginData["loginData"] = webLoginData;

            return loginData;
        }

        public async Task<IEnumerable<IExternalOrganization>> GetAllOrganizationsAsync()
        {
            if (_depts == null)
            {
                // The scopes fetch starts before this method waits on _deptsSemaphore, so the two
                // can overlap. The fetch itself is guarded by its own semaphore.
                Task<WeChat4WorkAuthedScopes> authedScopesTask = GetAuthedScopesAsync(WeChat4WorkHttpClients.DefaultHttpClient);

                await _deptsSemaphore.WaitAsync();
                try
                {
                    // Double check
                    if (_depts == null)
                    {
                        WeChat4WorkAuthedScopes authedScopes = await authedScopesTask;
                        // When no party list is authorized, an empty list is cached instead of
                        // null, so the empty result is not fetched again.
                        if (authedScopes?.allow_partys?.partyid != null)
                        {
                            var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(WeChat4WorkHttpClients.DefaultHttpClient, _corpId, _secret);

                            // Each authorized party id becomes one GetDepartmentInfoAsync call,
                            // run through TasksThrottle with _maxConcurrentRequests and a single
                            // access token.
                            var deptsThrottle = new TasksThrottle<long, IEnumerable<WeChat4WorkDepartment>>(authedScopes.allow_partys.partyid,
                                id => WeChat4WorkAuthenticationRequests.GetDepartmentInfoAsync(WeChat4WorkHttpClients.DefaultHttpClient, accessToken, id),
                                _maxConcurrentRequests);
                            // Each call yields a sequence of departments. The sequences are
                            // flattened and duplicates are removed by Id, so if parties 1 and 2
                            // both return department 2, it appears once.
                            var depts = (await deptsThrottle.RunAsync())
                                .SelectMany(d => d)
                                .Distinct(new WeChat4WorkDepartmentComparer())
                                .ToList();

                            // Members are requested once per distinct department id rather than
                            // once per authorized party.
                            var deptMembersThrottle = new TasksThrottle<long, IEnumerable<DepartmentMember>>(depts.Select(d => d.DepartmentId),
                                id => WeChat4WorkAuthenticationRequests.GetDepartmentMembersAsync(WeChat4WorkHttpClients.DefaultHttpClient, accessToken, id),
                                _maxConcurrentRequests);
                            var deptMembers = (await deptMembersThrottle.RunAsync())
                                .SelectMany(m => m);

                            foreach (var dept in depts)
                            {
                                // The match compares string forms, because dept.Id is the long id
                                // turned into a string. Department 5 takes the members whose
                                // DepartmentId prints as "5".
                                var deptDependentMembers = deptMembers.Where(m => m.DepartmentId.ToString() == dept.Id);
                                // Leaders are added as managers and are also included among the
                                // department's users on the next line.
                                var managers = deptDependentMembers.Where(m => m.IsLeader)
                                    .Select(m => m.UserId);
                                dept.AddManagers(managers);
                                dept.AddUsers(deptDependentMembers.Select(u => u.UserId));
                            }

                            // The cache is assigned only after the members are attached, so a
                            // caller passing the unguarded outer check never sees departments
                            // without their members.
                            _depts = depts;
                            _logger?.LogDebug("Get all organizations return: " + JsonConvert.SerializeObject(_depts));
                        }
                        else
                        {
                            _depts = new List<WeChat4WorkDepartment>();
                            _logger?.LogDebug("No authorized organizations detected.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs and rethrows with _depts still null, so the next call repeats the whole
                    // load.
                    _logger?.LogError(ex, "Get all the organizations failed.");
                    throw;
                }
                finally
                {
                    _deptsSemaphore.Release();
                }
            }

            return _depts ?? Enumerable.Empty<IExternalOrganization>();
        }

        public async Task<IEnumerable<IExternalRole>> GetAllRolesAsync()
        {
            if (_roles == null)
            {
                Task<WeChat4WorkAuthedScopes> authedScopesTask = GetAuthedScopesAsync(WeChat4WorkHttpClients.DefaultHttpClient);

                await _rolesSemaphore.WaitAsync();
                try
                {
                    // Double check
                    if (_roles == null)
                    {
                        WeChat4WorkAuthedScopes authedScopes = await authedScopesTask;
                        // When no tag list is authorized, an empty role list is cached.
                        if (authedScopes?.allow_tags?.tagid != null)
                        {
                            var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(WeChat4WorkHttpClients.DefaultHttpClient, _corpId, _secret);

                            // Each authorized tag id becomes one GetRoleUsersAsync call that
                            // returns the role's id, name and user ids as a tuple, which is then
                            // wrapped in a WeChat4WorkRole.
                            var rolesThrottle = new TasksThrottle<long, (long id, string name, IEnumerable<string> users)>(authedScopes.allow_tags.tagid,
                                id => WeChat4WorkAuthenticationRequests.GetRoleUsersAsync(WeChat4WorkHttpClients.DefaultHttpClient, accessToken, id),
                                _maxConcurrentRequests);
                            var roles = await rolesThrottle.RunAsync();

                            _roles = roles.Select(t => new WeChat4WorkRole(t.id, t.name, t.users))
                                .ToList();

                            _logger?.LogDebug("Get all roles return: " + JsonConvert.SerializeObject(_roles));
                        }
                        else
                        {
                            _roles = new List<WeChat4WorkRole>();
                            _logger?.LogDebug("No authorized roles detected.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure _roles stays null, so the next call retries.
                    _logger?.LogError(ex, "Get all roles failed.");
                    throw;
                }
                finally
                {
                    _rolesSemaphore.Release();
                }
            }

            return _roles ?? Enumerable.Empty<IExternalRole>();
        }

        public async Task<IEnumerable<IExternalUser>> GetAllUsersAsync()
        {
            if (_users == null)
            {
                Task<WeChat4WorkAuthedScopes> authedScopesTask = GetAuthedScopesAsync(WeChat4WorkHttpClients.DefaultHttpClient);

                await _usersSemaphore.WaitAsync();
                try
                {
                    // Double check
                    if (_users == null)
                    {
                        WeChat4WorkAuthedScopes authedScopes = await authedScopesTask;
                        // Explicitly authorized user ids come first. Missing scopes or a missing
                        // user list give an empty start.
                        IEnumerable<string> userIds = authedScopes?.allow_userinfos?.user == null ?
                            Enumerable.Empty<string>() :
                            authedScopes.allow_userinfos.user.Select(u => u.userid);

                        // Both tasks start before either is awaited, so they can run together.
                        // They take their own semaphores, not _usersSemaphore, so this method does
                        // not wait on itself.
                        Task<IEnumerable<IExternalOrganization>> getOrganizationsTask = GetAllOrganizationsAsync();
                        Task<IEnumerable<IExternalRole>> getRolesTask = GetAllRolesAsync();

                        IEnumerable<IExternalOrganization> orgs = await getOrganizationsTask;
                        IEnumerable<string> orgUserIds = (orgs == null) ?
                            Enumerable.Empty<string>() :
                            orgs.SelectMany(o => o.Users);

                        IEnumerable<IExternalRole> roles = await getRolesTask;
                        IEnumerable<string> roleUserIds = (roles == null) ?
                            Enumerable.Empty<string>() :
                            roles.SelectMany(r => r.Users);

                        // The three sources are joined and deduplicated by ordinal comparison. For
                        // example, allowed [a], organization users [a, b] and role users [c] give
                        // a, b, c.
                        userIds = userIds.Concat(orgUserIds).Concat(roleUserIds)
                            .Distinct(StringComparer.Ordinal);

                        if (userIds.Any())
                        {
                            var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(WeChat4WorkHttpClients.DefaultHttpClient, _corpId, _secret);

                            // One profile request per distinct user id, run through TasksThrottle
                            // with _maxConcurrentRequests.
                            var usersThrottle = new TasksThrottle<string, WeChat4WorkAuthenticationUser>(userIds,
                                id => WeChat4WorkAuthenticationRequests.GetUserProfileAsync(WeChat4WorkHttpClients.DefaultHttpClient, accessToken, id),
                                _maxConcurrentRequests);
                            var users = await usersThrottle.RunAsync();

                            _users = users.ToList();

                            _logger?.LogDebug("Get all users return: " + JsonConvert.SerializeObject(_users));
                        }
                        else
                        {
                            // No ids from any source caches an empty list rather than null.
                            _users = new List<WeChat4WorkAuthenticationUser>();
                            _logger?.LogDebug("No authorized users detected.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure _users stays null, so the next call rebuilds it. The department
                    // and role caches that were already filled are kept.
                    _logger?.LogError(ex, "Get all users failed.");
                    throw;
                }
                finally
                {
                    _usersSemaphore.Release();
                }
            }

            return _users ?? Enumerable.Empty<IExternalUser>();
        }

        /// <summary>
        /// Not cached. The profile is fetched with the access token supplied by the caller rather
        /// than a corp token. Errors are logged with their message and rethrown.
        /// </summary>
        public async Task<IExternalUser> GetUserAsync(string userId, string accessToken)
        {
            try
            {
                var user = await WeChat4WorkAuthenticationRequests.GetUserProfileAsync(WeChat4WorkHttpClients.DefaultHttpClient, accessToken, userId);
                return user;
            }
            catch (Exception ex)
            {
                _logger.LogError("Get user with id '" + userId + "' failed, error message: " + ex.Message);
                throw;
            }
        }

        public async Task<SendMessageResponse> SendMessageAsync(ExternalMessage message)
        {
            // With sending turned off, the method returns ErrCode -2 without making any network
            // call.
            if (!_enableSendingMessage)
            {
                return new SendMessageResponse
                {
                    Success = false,
                    ErrCode = -2,
                    ErrMsg = "Function sending message is disabled.",
                };
            }

            try
            {
                var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(WeChat4WorkHttpClients.DefaultHttpClient, _corpId, _secret);
                var response = await WeChat4WorkMessageRequests.SendMessageAsync(WeChat4WorkHttpClients.DefaultHttpClient,
                                                                                 message, accessToken, _agentId);
                // The API reply is mapped directly, so errcode 0 gives Success true, and any other
                // code is passed through along with its errmsg.
                return new SendMessageResponse
                {
                    Success = response.ErrCode == 0,
                    ErrCode = response.ErrCode,
                    ErrMsg = response.ErrMsg,
                };
            }
            catch (Exception ex)
            {
                _logger.LogError("Send message failed, error message: " + ex.Message);
                // Any exception, including the HttpRequestException raised for a non-success HTTP
                // status, becomes ErrCode -1 with the exception message. This method therefore
                // reports failures through its result instead of throwing.
                return new SendMessageResponse
                {
                    Success = false,
                    ErrCode = -1,
                    ErrMsg = ex.Message,
                };
            }
        }

        #endregion IExternalLoginProvider
    }
}
