/*
 * Connects the identity service to DingTalk. It reads credentials and feature switches from
 * configuration, loads users, roles and departments through DingTalk API calls, and keeps them in
 * memory for the life of the instance. The loaders feed each other: the app's visible scopes give
 * the departments, the departments plus the visible user ids give the users, and role members are
 * intersected with the loaded users. Each cache has its own one-slot semaphore and is checked both
 * before and after waiting. Slots are nested in the order roles, users, departments, visible
 * scopes, so a nested load never waits on a slot its caller holds.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkProvider : IExternalLoginProvider
    {
        private readonly ConfigurationCollection _config;
        private readonly ILogger _logger;
        private readonly ITmpDataStore _tmpDataStore;
        private readonly string _appKey;
        private readonly string _appSecret;
        private readonly string _qrAppId;
        private readonly string _agentId;

        private readonly bool _enableQRCodeLogin;
        private readonly bool _enableSendingMessage;
        private readonly bool _enableAutoSync;
        private readonly int _autoSyncInterval;
        private readonly int _maxConcurrentRequests;

        /// <summary>
        /// Each loader lets one caller fill its list while the others wait, and those waiting
        /// callers then read the filled field.
        /// </summary>
        private readonly SemaphoreSlim _visibleScopesSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _usersSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _rolesSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _deptsSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        /// <summary>
        /// Filled lazily by the loaders below and never cleared in this class. A load that throws,
        /// or that finds no visible scopes, leaves its field null, so the next call tries again.
        /// </summary>
        private DingTalkAppVisibleScopes _visibleScopes;
        private IList<DingTalkAuthenticationUser> _users;
        private IList<DingTalkRole> _roles;
        private IList<DingTalkDepartment> _depts;

        public DingTalkProvider(
            IEnumerable<ConfigurationItem> settings,
            ILogger logger,
            ITmpDataStore tmpDataStore)
        {
            _config = new ConfigurationCollection(settings);
            _logger = logger;
            _tmpDataStore = tmpDataStore;
            // Missing settings fall back to empty strings, false or zero. An empty or non-numeric
            // AgentId makes visible-scope loading throw.
            _appKey = _config.Text("AppKey", "");
            _appSecret = _config.Text("AppSecret", "");
            _qrAppId = _config.Text("QRCodeAppId", "");
            _agentId = _config.Text("AgentId", "");
            _enableQRCodeLogin = _config.Boolean("EnableQRCodeLogin", false);
            _enableSendingMessage = _config.Boolean("EnableSendingMessage", false);
            _enableAutoSync = _config.Boolean("EnableAutomaticSynchronization", false);
            _autoSyncInterval = (int)_config.Number("AutomaticSynchronizationInterval", 0L);
            _maxConcurrentRequests = (int)_config.Number("MaxConcurrentRequests", 0L);
            string apiBaseAddress = _config.Text(DingTalkAuthenticationDefaults.SettingItemApiBaseAddress, "");
            // ApiBaseAddress is static, so all providers share it and the one constructed last
            // wins. The trailing slash is trimmed because request paths begin with '/', so a value
            // ending in '/' still gives a single slash before /topapi.
            DingTalkHttpClients.ApiBaseAddress = string.IsNullOrWhiteSpace(apiBaseAddress) ? DingTalkAuthenticationDefaults.ApiBaseAddress : apiBaseAddress.TrimEnd('/');
        }

        public string ProviderName => "DingTalk";

        public string Description => "External login provider for DingTalk";

        public ConfigurationCollection Config => _config;

        public bool EnableQRCodeLogin => _enableQRCodeLogin;

        public bool EnableSendingMessage => _enableSendingMessage;

        public bool EnableAutoSync => _enableAutoSync;

        public int AutoSyncInterval => _autoSyncInterval;

        /// <summary>
        /// Loads the app's visible scopes once, so concurrent first callers trigger a single
        /// request. It needs an app token and a numeric agent id. Any failure is logged and
        /// rethrown with _visibleScopes still null.
        /// </summary>
        private async Task<DingTalkAppVisibleScopes> GetAppVisibleScopesAsync(HttpClient httpClient)
        {
            if (_visibleScopes is null)
            {
                await _visibleScopesSemaphore.WaitAsync();
                try
                {
                    if (_visibleScopes is null)
                    {
                        // When the parse fails, the error is logged here and again by the catch
                        // below before it reaches the caller.
                        if (int.TryParse(_agentId, out int agentId))
                        {
                            string accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(httpClient, _appKey, _appSecret);
                            _visibleScopes = await DingTalkAuthenticationRequests.GetAppVisibleScopesAsync(httpClient, accessToken, agentId);
                            _logger?.LogDebug($"Get the visible scopes of the application '{_agentId}' return: {JsonConvert.SerializeObject(_visibleScopes)}");
                        }
                        else
                        {
                            string msg = $"Invalid agent id '{_agentId}' detected when getting the visible scopes.";
                            _logger?.LogError(msg);
                            throw new InvalidOperationException(msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Get the visible scopes of the application '{_agentId}' failed.");
                    throw;
                }
                finally
                {
                    _visibleScopesSemaphore.Release();
                }
            }

            return _visibleScopes;
        }

        /// <summary>
        /// Builds the user list from every department's user ids plus the visible-scope user ids
        /// and fetches each profile once. The result is cached.
        /// </summary>
        public async Task<IEnumerable<IExternalUser>> GetAllUsersAsync()
        {
            if (_users is null)
            {
                // Started before waiting for the users slot, so the scopes request runs while this
                // caller queues. It uses a different semaphore and cannot block on this one.
                var visibleScopesTask = GetAppVisibleScopesAsync(DingTalkHttpClients.DefaultHttpClient);
                await _usersSemaphore.WaitAsync();
                try
                {
                    var visibleScopes = await visibleScopesTask;
                    // Checked again after waiting, so callers that queued behind the one that
                    // filled _users skip the reload. Null scopes leave _users null, and the method
                    // returns an empty sequence.
                    if (_users is null && visibleScopes is not null)
                    {
                        string accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(
                       DingTalkHttpClients.DefaultHttpClient, _appKey, _appSecret);
                        
                        IEnumerable<IExternalOrganization>? allOrgs =  await GetAllOrganizationsAsync();

                        // Distinct users
                        var orgUserIds = allOrgs?.SelectMany(d => d.Users) ?? Enumerable.Empty<string>();
                        var visibleUserIds = visibleScopes.UserVisibleScopes ?? Enumerable.Empty<string>();
                        // Ordinal distinct, so each id is fetched only once. For example,
                        // department users [u1, u2] and visible users [u2, u3] give u1, u2, u3.
                        var toGetIdSet = orgUserIds.Concat(visibleUserIds).Distinct(StringComparer.Ordinal);

                        var requests = new TasksThrottle<string, DingTalkAuthenticationUser>(toGetIdSet,
                            (string id) =>
                            {
                                return DingTalkAuthenticationRequests.GetUserProfileAsync(
                                    DingTalkHttpClients.DefaultHttpClient, accessToken, id);
                            },
                            _maxConcurrentRequests);


                        var users = await requests.RunAsync();

                        _users = users.ToList();

                        _logger?.LogDebug($"Get all the users return: {JsonConvert.SerializeObject(_users)}");
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Get all the users failed.");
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
        /// Uses the caller's token instead of the app token and bypasses the cache, so each call
        /// asks DingTalk. Failures are logged and rethrown.
        /// </summary>
        public async Task<IExternalUser?> GetUserAsync(string userId, string accessToken)
        {
            try
            {
                var user = await DingTalkAuthenticationRequests.GetUserProfileAsync(
                    DingTalkHttpClients.DefaultHttpClient, accessToken, userId);

                return user;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Get the specified user with id '{userId}' failed.");
                throw;
            }
        }

        /// <summary>
        /// Loads all roles and fetches each role's member ids. Each role keeps only those members
        /// that belong to the loaded user list.
        /// </summary>
        public async Task<IEnumerable<IExternalRole>> GetAllRolesAsync()
        {
            if (_roles is null)
            {
                await _rolesSemaphore.WaitAsync();
                try
                {
                    if (_roles is null)
                    {
                        string accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(
                            DingTalkHttpClients.DefaultHttpClient, _appKey, _appSecret);

                        // Not awaited yet, so the user load runs alongside the role requests. It
                        // takes the users slot, not the roles slot held here.
                        var getUsersTask = GetAllUsersAsync();

                        var roles = await DingTalkAuthenticationRequests.GetAllRolesAsync(
                            DingTalkHttpClients.DefaultHttpClient, accessToken, 80, 0);

                        var roleList = roles.ToList();

                        var requests = new TasksThrottle<long, (long roleId, IEnumerable<string> userIds)>(
                            roleList.Select(r => r.RoleId),
                            (id) =>
                            {
                                return DingTalkAuthenticationRequests.GetRoleMembersAsync(
                                    DingTalkHttpClients.DefaultHttpClient, accessToken, id, 80, 0);
                            },
                            _maxConcurrentRequests);

                        var data = await requests.RunAsync();

                        var userIds = (await getUsersTask).Select(u => u.ExternalUserId);

                        foreach (var roleUsers in data)
                        {
                            // First is safe here because every member result comes from an id
                            // taken from roleList.
                            var role = roleList.First(r => r.RoleId == roleUsers.roleId);
                            // Intersect also removes duplicates. For example, loaded users {a, b}
                            // and role members {b, c} add only b to the role.
                            var newUserIds = userIds.Intersect(roleUsers.userIds);
                            role.AddUsers(newUserIds.ToList());
                        }
                        // Assigned only after every role has its members, so a caller passing the
                        // outer null check never sees a half-filled list.
                        _roles = roleList;
                        _logger?.LogDebug($"Get all roles return: {JsonConvert.SerializeObject(_roles)}");
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Get all the roles failed.");
                    throw;
                }
                finally
                {
                    _rolesSemaphore.Release();
                }
            }

            return _roles ?? Enumerable.Empty<IExternalRole>();
        }

        /// <summary>
        /// Collects the visible department ids and their sub-department ids, then fetches the
        /// details of each department. The result is cached.
        /// </summary>
        public async Task<IEnumerable<IExternalOrganization>> GetAllOrganizationsAsync()
        {
            if (_depts is null)
            {
                var visibleScopesTask = GetAppVisibleScopesAsync(DingTalkHttpClients.DefaultHttpClient);
                await _deptsSemaphore.WaitAsync();
                try
                {
                    var visibleScopes = await visibleScopesTask;
                    if (_depts is null && visibleScopes is not null)
                    {
                        string accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(
                            DingTalkHttpClients.DefaultHttpClient, _appKey, _appSecret);

                        var deptIds = visibleScopes.DeptVisibleScopes ?? Enumerable.Empty<long>();

                        var requests = new TasksThrottle<long, IEnumerable<long>>(deptIds,
                            (long id) =>
                            {
                                return DingTalkAuthenticationRequests.GetSubDepartmentIdsAsync(
                                    DingTalkHttpClients.DefaultHttpClient, accessToken, id, _maxConcurrentRequests, true);
                            },
                           _maxConcurrentRequests);
                        var subDeptIds = await requests.RunAsync();

                        // Visible ids first, then the sub-department ids returned for them. For
                        // example, visible [10] with sub ids [11, 12] gives 10, 11, 12.
                        deptIds = deptIds.Concat(subDeptIds.SelectMany(ids => ids));

                        var throttle = new TasksThrottle<long, DingTalkDepartment>(deptIds,
                            (long id) =>
                            {
                                return DingTalkAuthenticationRequests.GetDepartmentDetailAsync(
                                    DingTalkHttpClients.DefaultHttpClient, accessToken, id);
                            },
                            _maxConcurrentRequests);

                        var depts = await throttle.RunAsync();

                        _depts = depts.ToList();

                        _logger?.LogDebug($"Get all organizations return: {JsonConvert.SerializeObject(_depts)}");
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Get all the organizations failed.");
                    throw;
                }
                finally
                {
                    _deptsSemaphore.Release();
                }
            }

            return _depts ?? Enumerable.Empty<IExternalOrganization>();
        }

        /// <summary>
        /// Returns null when QR login is off or no identity URL is given. Otherwise it makes a new
        /// state and returns the logo path, the script source and a login section with the provider
        /// id and the authorize URL.
        /// </summary>
        public async Task<JObject?> GenerateQRCodeLoginDataAsync(string identityUrl)
        {
            if (!_enableQRCodeLogin)
            {
                _logger?.LogInformation("QR code login is disabled.");
                return null;
            }

            if (string.IsNullOrEmpty(identityUrl))
            {
                _logger?.LogInformation("No valid authorization URL provided.");
                return null;
            }

            var stateManager = new DingTalkStateManager(_tmpDataStore);
            string state = await stateManager.NewStateAsync();
            // A trailing slash on the identity URL is dropped, so the callback path has exactly
            // one slash before dingtalk.
            string callbackUri = identityUrl.TrimEnd('/') + "/dingtalk/qr-callback";

            var gotoUrl =
                $"https://oapi.dingtalk.com/connect/oauth2/sns_authorize?appid={_qrAppId}&response_type=code&scope=snsapi_login&state={state}&redirect_uri={callbackUri}";

            JObject loginData = new JObject();
            loginData["logo"] = "dingtalk/assets/logo";
            loginData["jsSrc"] = "https://g.alicdn.com/dingding/dinglogin/0.0.5/ddLogin.js";

            JObject loginSection = new JObject();
            loginSection["id"] = ProviderName;
            loginSection["goto"] = gotoUrl;

            loginData["loginData"] = loginSection;

            return loginData;
        }

        /// <summary>
        /// Does not throw for its own failures. When sending is switched off it returns ErrCode -2.
        /// Exceptions from the token or the HTTP send, including a non-success status, become
        /// ErrCode -1 with the exception message. Otherwise DingTalk's errcode is passed through,
        /// and zero means success.
        /// </summary>
        public async Task<SendMessageResponse> SendMessageAsync(ExternalMessage message)
        {
            if (!_enableSendingMessage)
            {
                string msg = "Function sending message is disabled.";
                _logger?.LogInformation(msg);
                return new SendMessageResponse()
                {
                    Success = false,
                    ErrCode = -2,
                    ErrMsg = msg,
                };
            }

            try
            {
                var accessToken = await DingTalkAccessTokenMgr.GetAccessTokenAsync(
                        DingTalkHttpClients.DefaultHttpClient, _appKey, _appSecret);

                var msgResp = await DingTalkMessageRequests.SendMessageAsync(
                    DingTalkHttpClients.DefaultHttpClient, message, accessToken, _agentId);

                var resp = new SendMessageResponse()
                {
                    Success = msgResp.ErrCode == 0,
                    ErrCode = msgResp.ErrCode,
                    ErrMsg = msgResp.ErrMsg
                };
                if (!resp.Success)
                    _logger?.LogInformation($"Send message failed, error code: {resp.ErrCode}, error message: {resp.ErrMsg}");

                return resp;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Send message failed.");
                return new SendMessageResponse()
                {
                    Success = false,
                    ErrCode = -1,
                    ErrMsg = ex.Message
                };
            }
        }
    }
}
