/*
 * Reads the organization structure that a WeChat Work app is authorized to see and turns it into
 * ContactOrganization entries, alongside the request helpers, token cache and data classes that
 * job uses. GetAllOrganizationsAsync first asks GetAuthedScopesAsync for the authorized department
 * ids. It then fetches those departments, and after that each department's direct members, in
 * parallel, with all calls passing through the one TimeLimiter from GetAPIRateLimiter. The access
 * tokens for these calls come from WeChat4WorkAccessTokenMgr, which caches one token per corp id
 * and secret pair behind a single semaphore. Settings are read from CurrentSettingStore only after
 * CheckSettingStore has run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RateLimiter;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    internal partial class DefaultNotificationChannelProviderFactory : INotificationChannelProviderFactory
    {
      private partial class WeChat4WorkNotificationChannelProvider : BaseAppNotificationChannelProvider
       {
         /// <summary>
         /// One static client shared by every instance of this provider; each request in this class
         /// reuses it rather than creating its own.
         /// </summary>
         private static readonly HttpClient DefaultHttpClient = new HttpClient();

            /// <summary>
            /// 获取授权范围内的WeChat4Work的组织结构
            /// </summary>
            /// <param name="cancellationToken">任务取消令牌</param>
            /// <returns>调用WeChat4Work API返回的组织信息列表</returns>
            /// <exception cref="HttpRequestException">发生HTTP请求异常错误</exception>
            /// <exception cref="JsonException">Json文件格式出现问题</exception>
            private async Task<IList<ContactOrganization>> GetAllOrganizationsAsync(CancellationToken cancellationToken)
            {
                // Scopes are fetched before the try block, so a failure here is logged by
                // GetAuthedScopesAsync's own catch and not by this method's catch.
                var authedScopes = await GetAuthedScopesAsync(DefaultHttpClient, cancellationToken);
                List<WeChat4WorkDepartment> deptInfos;
                try
                {
                    // If allow_partys or its partyid list is null, the else branch returns an
                    // empty list. A non-null but empty partyid list still enters this branch, gets
                    // a token and ends with no departments.
                    if (authedScopes?.allow_partys?.partyid != null)
                    {
                        CheckSettingStore(Name, StoreName, CurrentSettingStore);

                        string? s_agentId = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.AgentId));
                        string? s_corpId = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.CorpId));
                        string? s_secret = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.Secret));
                        // The token is fetched once and reused by every parallel request below;
                        // the cache in WeChat4WorkAccessTokenMgr means this normally does not hit
                        // the network.
                        string accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(DefaultHttpClient, s_corpId!, s_secret!, cancellationToken);

                        // A ConcurrentQueue is used because the parallel lambdas below add to it
                        // from several threads at once.
                        ConcurrentQueue<WeChat4WorkDepartment> deptsQueue = new ConcurrentQueue<WeChat4WorkDepartment>();
                        //把授权的部门结构展平成一个队列，方便以后取部门信息
                        TimeLimiter rateLimiter = GetAPIRateLimiter();

                        // Parallel.ForEachAsync runs up to Environment.ProcessorCount ids at a
                        // time by default. Each body still waits in rateLimiter.Enqueue, so the
                        // combined minute and hour limits bound the actual request rate.
                        await Parallel.ForEachAsync(authedScopes.allow_partys.partyid.Select(item => item.ToString()), cancellationToken, async (id, cancelToken) =>
                        {
                            await rateLimiter.Enqueue(async () =>
                            {
                                // One call may yield zero or more departments, and every one of
                                // them is queued.
                                IEnumerable<WeChat4WorkDepartment> deptInfoResults = await WeChat4WorkMessageRequests.GetDepartmentInfoAsync(
                                                                                           httpClient: DefaultHttpClient,
                                                                                           accessToken: accessToken,
                                                                                           deptId: long.Parse(id),
                                                                                           cancelToken);

                                foreach (var item in deptInfoResults)
                                {
                                    deptsQueue.Enqueue(item);
                                }
                            }, cancelToken);
                        });

                        // This second pass may only start after the first Parallel.ForEachAsync
                        // has been awaited, because it enumerates deptsQueue and would otherwise
                        // miss departments that are still being added.
                        ConcurrentQueue<DepartmentMember> members = new ConcurrentQueue<DepartmentMember>();
                    // Dept ids are strings made from longs, so int.Parse at the call below
                    // requires each id to fit in an int.
                    await Parallel.ForEachAsync(deptsQueue.Select(d => d.Id), cancellationToken, async (id, cancelToken) =>
                        {
                            await rateLimiter.Enqueue(async () =>
                        {
                            // Members are requested with fetch_child set to 0, so each department
                            // contributes only its direct members and a user is not credited to
                            // parent departments.
                            IEnumerable<DepartmentMember> memberResults = await WeChat4WorkAuthenticationRequests.GetDepartmentMembersAsync(
                                httpClient: DefaultHttpClient,
                                accessToken: accessToken,
                                departmentId: int.Parse(id),
                                cancellationToken: cancelToken);

                            foreach (var member in memberResults)
                            {
                                members.Enqueue(member);
                            }
                        }, cancelToken);
                    });

                    //组装部门管理员和成员
                    foreach (var dept in deptsQueue)
                    {
                        // Matching is done by string because dept.Id is the ToString of a long;
                        // DepartmentId.ToString() yields the same text for the same number, e.g. 7
                        // and "7". Each department scans the whole members queue.
                        var memberUnderDepts = members.Where(m => m.DepartmentId.ToString() == dept.Id);
                        // Leaders are also members, so a leader ends up in both the managers and
                        // the users list of the department.
                        var deptLeaders      = memberUnderDepts.Where(m => m.IsLeader).Select(m => m.UserId);
                        // AddManagers and AddUsers merge with ordinal Distinct, so a user returned
                        // twice for the same department is stored once.
                        dept.AddManagers(deptLeaders);
                        dept.AddUsers(memberUnderDepts.Select(u => u.UserId));
                    }

                        // ToList snapshots the queue; from here the work is single-threaded.
                        deptInfos =  deptsQueue.ToList();
                        _logger?.LogDebug("Get all organizations return: {@dept}",deptInfos);
                    }
                    else
                    {
                        deptInfos = new List<WeChat4WorkDepartment>(); // No scopes are authorized.
                        _logger?.LogDebug("No authorized organizations detected.");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in either parallel pass or in the assembly loop is logged and
                    // rethrown unchanged with throw, which keeps the original stack trace.
                    _logger?.LogError(ex,"Get all the organizations failed.");

                    throw;
                }

                // Each department becomes a ContactOrganization built from Id, Name, Order and
                // ParentId; ParentId stays null for a department without one.
                return deptInfos.Select(item => new ContactOrganization
                {
                    Id       = item.Id,
                    Name     = item.Name,
                    Order    = item.Order,
                    ParentId = item.ParentId
                }).ToList();
            }

            /// <summary>
            /// Reads the settings, turns the agent id into an int and asks the API for the scopes
            /// the app is authorized for. A non-numeric or missing agent id raises
            /// InvalidOperationException instead of making any request.
            /// </summary>
            private async Task<WeChat4WorkAuthedScopes?> GetAuthedScopesAsync(HttpClient httpClient, CancellationToken cancellationToken)
            {
                WeChat4WorkAuthedScopes? authedScopes;
                try
                {
                    CheckSettingStore(Name, StoreName, CurrentSettingStore);
                    string? corpId      = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.CorpId));
                    // Despite its name, s_corpId holds the Secret setting and is passed as the app
                    // secret below.
                    string? s_corpId    = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.Secret));
                    string? s_agentId   = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.AgentId));

                    // TryParse fails on null as well as on text such as "abc", so an absent
                    // AgentId setting takes the error branch.
                    if (int.TryParse(s_agentId, out var agentId))
                    {
                        string accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(httpClient, corpId!, s_corpId!, cancellationToken);
                        authedScopes= await WeChat4WorkMessageRequests.GetAuthorizedScopesAsync(httpClient, accessToken, agentId, cancellationToken);
                    }
                    else
                    {
                        string errMessage = $"Invalid agent id '{s_agentId}' detected when getting the authorized scopes.";
                        _logger?.LogError(errMessage);

                        throw new InvalidOperationException(errMessage);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from token retrieval, the scopes request and the invalid agent id
                    // are all logged here and rethrown.
                    _logger?.LogError(ex,"Get authorized scopes failed.");

                    throw;
                }

                return authedScopes;
            }

            /// <summary>
            /// 获取应用的可见范围
            /// </summary>
            private async Task<WeChat4WorkAuthedScopes?> GetAppVisibleScopesAsync(CancellationToken cancellationToken)
            {
                // The settings are read before the try block, so a failure in CheckSettingStore
                // propagates without this method's error log.
                CheckSettingStore(provider: Name, store: StoreName, CurrentSettingStore);
                var s_agentId = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.AgentId));
                var corpId    = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.CorpId));
                var secret    = CurrentSettingStore.GetSetting(nameof(WeChat4WorkRuntimeOptions.Secret));

                try
                {
                    // The same agent id rule as in GetAuthedScopesAsync applies: it must parse as
                    // an int before any request is made.
                    if (int.TryParse(s_agentId, out var agentId))
                    {
                        var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(DefaultHttpClient, corpId!, secret!, cancellationToken);
                        var visibleScopes = await WeChat4WorkMessageRequests.GetAuthorizedScopesAsync(DefaultHttpClient, accessToken, agentId, cancellationToken);
                        // The structured placeholder {@visibleScopes} makes the logger serialize
                        // the scopes object rather than call ToString on it.
                        _logger.LogDebug("Get the visible scopes of the application '{s_agentId}' return: {@visibleScopes}", s_agentId, visibleScopes);
                        return visibleScopes;
                    }
                    else
                    {
                        var errMessage = "Invalid agent id '" + s_agentId + "' detected when getting the visible scopes.";
                        _logger.LogError(errMessage);

                        throw new InvalidOperationException(errMessage);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Get the visible scopes of the application '{s_agentId}' failed.", s_agentId);

                    throw;
                }
            }

            /// <summary>
            /// Lazily builds one TimeLimiter and keeps it in _apiRateLimiter, so later calls share
            /// the same counters. Compose means a queued call runs only when both constraints allow
            /// it: at most 10000 calls in any minute and 150000 in any hour.
            /// </summary>
            private TimeLimiter GetAPIRateLimiter()
            {
                if (_apiRateLimiter == null!)
                {
                    var minuteConstraint = new CountByIntervalAwaitableConstraint(10000, TimeSpan.FromMinutes(1));
                    var hourConstraint   = new CountByIntervalAwaitableConstraint(150000, TimeSpan.FromHours(1));

                    _apiRateLimiter = TimeLimiter.Compose(minuteConstraint, hourConstraint);
                }

                return _apiRateLimiter;
            }

            public static class WeChat4WorkAuthenticationRequests
            {
                /// <summary>
                /// 获取成员详细信息
                /// 请求方式：GET（HTTPS）
                /// 请求URL：https://qyapi.weixin.qq.com/cgi-bin/user/get?access_token=ACCESS_TOKEN&userid=USERID
                /// </summary>
                /// <exception cref="HttpRequestException"></exception>
                public static async Task<WeChat4WorkSimpleUser?> GetUserProfileAsync(HttpClient httpClient, string accessToken, string userId, CancellationToken cancellationToken)
                {
                    // QueryHelpers URL-encodes each value, so tokens or user ids with reserved
                    // characters are escaped correctly.
                    string address = QueryHelpers.AddQueryString(
                        uri: $"https://qyapi.weixin.qq.com/cgi-bin/user/get",
                        queryString: new Dictionary<string, string?>
                        {
                            { "access_token", accessToken },
                            { "userid", userId }
                        });

                    var jObject = await GetAsync(httpClient, address, "Retrieving user profile", cancellationToken);

                    // The whole response object is mapped onto WeChat4WorkSimpleUser; JSON fields
                    // the class does not declare are ignored by Newtonsoft's default settings.
                    return jObject.ToObject<WeChat4WorkSimpleUser>();
                }

                /// <summary>
                /// 发起Get请求，由address提供请求地址，action提供接口描述用于抛出异常提示信息
                /// </summary>
                /// <exception cref="HttpRequestException"></exception>
                /// <exception cref="JsonException"></exception>
                public static async Task<JObject> GetAsync(HttpClient httpClient, string address, string action, CancellationToken cancellationToken)
                {
                    HttpResponseMessage response = await httpClient.GetAsync(address, cancellationToken);
                    // The body is read before the status check so that the error message can
                    // include it.
                    string              content  = await response.Content.ReadAsStringAsync(cancellationToken);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"{action} failed, status code: {response.StatusCode}, content: {content}");
                    }

                    JObject rsp = JsonConvert.DeserializeObject<JObject>(content)!;

                    // The API can report failure inside a 200 response, which is why errcode is
                    // checked separately from the HTTP status.
                    var errcode = rsp.Value<int>("errcode");
                    if (errcode != 0)
                    {
                        var errmsg = rsp.Value<string>("errmsg");
                        throw new HttpRequestException($"{action} failed, error code: {errcode}, error message: {errmsg}");
                    }

                    return rsp;
                }
             

                /// <summary>
                /// 获取指定部门下的成员列表
                /// </summary>
                /// <param name="httpClient">The HTTP Client.</param>
                /// <param name="accessToken">The access token.</param>
                /// <param name="departmentId">Department integer ID</param>
                /// <param name="cancellationToken">任务取消令牌</param>
                /// <returns>部门成员集合</returns>
                /// <exception cref="HttpRequestException"></exception>
                public static async Task<IEnumerable<DepartmentMember>> GetDepartmentMembersAsync(HttpClient httpClient, string accessToken, int departmentId, CancellationToken cancellationToken)
                {
                    string address = QueryHelpers.AddQueryString(
                        uri: $"https://qyapi.weixin.qq.com/cgi-bin/user/list",
                        queryString: new Dictionary<string, string?>
                        {
                            { "access_token", accessToken },
                            { "department_id",departmentId.ToString()},
                            { "fetch_child","0"},
                            });

                    var jObject = await GetAsync(httpClient, address, "Get departent list", cancellationToken);
                    JArray memberList = jObject.Value<JArray>("userlist")!;
                    return memberList.Select(i =>
                    {
                        var userid = i.Value<string>("userid")!;
                        JArray departments = i.Value<JArray>("department")!;
                        JArray leaderFlags = i.Value<JArray>("is_leader_in_dept")!;
                        for (int index = 0; index < departments.Count; index++)
                        {
                            long dept = departments[index].Value<long>()!;
                            if (dept == departmentId)
                            {
                                // The length check guards against a flag array shorter than the
                                // department array; a flag counts only when its value is exactly
                                // 1.
                                bool isLeader = (leaderFlags.Count > index) && leaderFlags[index].Value<int>() == 1;
                                return new DepartmentMember
                                {
                                    DepartmentId = departmentId,
                                    UserId = userid,
                                    IsLeader = isLeader
                                };
                            }
                        }

                        // A user listed for a department that does not appear in the user's own
                        // department array is still returned, as a non-leader of the requested
                        // department.
                        return new DepartmentMember
                        {
                            DepartmentId = departmentId,
                            UserId = userid,
                            IsLeader = false
                        };
                    });
                }
            }

            /// <summary>
            /// 缓存WeChat4Work获取的调用Token
            /// </summary>
            public static class WeChat4WorkAccessTokenMgr
            {
                /// <summary>
                /// A single slot serializes every token lookup across all corp and secret pairs, so
                /// two callers never refresh the same token at once.
                /// </summary>
                private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

                /// <summary>
                /// Time buffer for expiry time.
                /// </summary>
                private static readonly TimeSpan _timeBuffer = TimeSpan.FromMinutes(5);

                /// <summary>
                /// Value[0] is access token, Value[1] is the expire time point.
                /// </summary>
                private static ConcurrentDictionary<string, (string, DateTime)> _store = new();

                /// <summary>
                /// Returns a cached token while it is still valid, and otherwise requests a new one
                /// and caches it. If the API returns an empty token, null is returned and nothing
                /// is cached, so the next call tries again.
                /// </summary>
                public static async Task<string?> GetAccessTokenAsync(HttpClient httpClient, string corpId, string appSecret, CancellationToken cancellationToken)
                {
                    string id = corpId.Trim();
                    string secret = appSecret.Trim();
                    // Both parts are trimmed first, so inputs differing only by surrounding
                    // whitespace share one cache entry; the Base64 of "id:secret" gives each pair
                    // its own key.
                    string compositeKey = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{id}:{secret}"));

                    // WaitAsync sits outside the try block, so a cancelled wait never reaches the
                    // finally and never releases a slot it did not take.
                    await _semaphore.WaitAsync(cancellationToken);
                    try
                    {
                        string? accessToken = null;

                        // A token counts as expired once its stored time is passed; stored times
                        // already have the five-minute buffer subtracted.
                        if (!_store.TryGetValue(compositeKey, out var accessTokenPack) || accessTokenPack.Item2 < DateTime.Now)
                        {
                            (var access_token, var expires_in) = await WeChat4WorkMessageRequests.GetCorpAccessTokenAsync(httpClient, id, secret, cancellationToken);

                            if (!string.IsNullOrEmpty(access_token))
                            {
                                // For example, if expires_in is 7200, the token is cached for 7200
                                // seconds minus 300, about 6900 seconds, so it is refreshed before
                                // the server rejects it.
                                _store[compositeKey] = (access_token, DateTime.Now + TimeSpan.FromSeconds(expires_in) - _timeBuffer);
                                accessToken = access_token;
                            }
                        }
                        else
                        {
                            accessToken = accessTokenPack.Item1;
                        }

                        return accessToken;
                    }
                    catch (Exception ex)
                    {
                        // The error is written to the console and rethrown; the finally block
                        // still releases the semaphore.
                        Console.WriteLine("Get access token failed, error message: " + ex.Message);

                        throw;
                    }
                    finally
                    {
                        _semaphore.Release();
                    }
                }
            }

            public class WeChat4WorkAuthedUserInfo
            {
                public string userid { get; set; }
            }

            public class WeChat4WorkAuthedUserInfos
            {
                public List<WeChat4WorkAuthedUserInfo> user { get; set; }
            }

            public class WeChat4WorkAuthedOrganizations
            {
                public List<long> partyid { get; set; }
            }

            public class WeChat4WorkAuthedRoles
            {
                public List<long> tagid { get; set; }
            }

            /// <summary>
            /// 授权应用的可见范围
            /// </summary>
            public class WeChat4WorkAuthedScopes
            {
                public WeChat4WorkAuthedUserInfos     allow_userinfos { get; set; }
                public WeChat4WorkAuthedOrganizations allow_partys    { get; set; }
                public WeChat4WorkAuthedRoles         allow_tags      { get; set; }
            }

            public class WeChat4WorkMessageResponse
            {
                public int ErrCode { get; set; }

                public string ErrMsg { get; set; }

                public string InvalidUser { get; set; }

                public string InvalidParty { get; set; }

                public string InvalidTag { get; set; }
            }

            public class WeChat4WorkSimpleUser
            {
                public string Name { get; set; }
                public string UserId { get; set; }
            }

            /// <summary>
            /// Holds a department together with the ids of its managers and users. The
            /// parameterized constructor chains to the parameterless one so that both lists exist
            /// before AddManagers and AddUsers run.
            /// </summary>
            public class WeChat4WorkDepartment
            {
                private readonly long          _id;
                private readonly string        _name;
                private          long?         _parentId;
                private          int           _order;
                private          IList<string> _managers;
                private          IList<string> _users;

                /// <summary>
                /// Order defaults to 1, and a null or empty managers or users sequence leaves the
                /// matching list empty.
                /// </summary>
                public WeChat4WorkDepartment(long id, string name, long? parentId = default, int order = 1, IEnumerable<string> managers = default, IEnumerable<string> users = default) : this()
                {
                    _id       = id;
                    _name     = name;
                    _parentId = parentId;
                    _order    = order;

                    AddManagers(managers);
                    AddUsers(users);
                }

                public WeChat4WorkDepartment()
                {
                    _managers = new List<string>();
                    _users    = new List<string>();
                }

                public IEnumerable<string> Managers => _managers;

                public IEnumerable<string> Users => _users;

                /// <summary>
                /// The numeric id is exposed as text; GetAllOrganizationsAsync relies on this form
                /// both for matching members and for int.Parse.
                /// </summary>
                public string Id => _id.ToString();

                public string Name => _name;

            public string ParentId => _parentId.HasValue ? _parentId.Value.ToString() : null;

                public int Order => _order;

                /// <summary>
                /// Merges rather than replaces: the existing list and the new ids are concatenated,
                /// de-duplicated with ordinal comparison and stored as a new list. Null or empty
                /// input leaves the list unchanged.
                /// </summary>
                public void AddManagers(IEnumerable<string> managers)
                {
                    if (managers != null && managers.Any())
                    {
                        _managers = _managers.Concat(managers).Distinct(StringComparer.Ordinal).ToList();
                    }
                }

                public void AddUsers(IEnumerable<string> users)
                {
                    if (users != null && users.Any())
                    {
                        _users = _users.Concat(users).Distinct(StringComparer.Ordinal).ToList();
                    }
                }
            }

            /// <summary>
            /// One row per department and user pair as produced by GetDepartmentMembersAsync;
            /// IsLeader is specific to that department.
            /// </summary>
            public class DepartmentMember
            {
                public long   DepartmentId { get; set; }
                public string UserId       { get; set; }
                public bool   IsLeader     { get; set; }
            }

            /// <summary>
            /// Same merge rules as WeChat4WorkDepartment: users are de-duplicated ordinally, and
            /// null or empty input changes nothing.
            /// </summary>
            public class WeChat4WorkRole
            {
                private readonly long _id;
                private readonly string _name;
                private IList<string> _users;

                public WeChat4WorkRole()
                {
                    _users = new List<string>();
                }

                public WeChat4WorkRole(long id, string name, IEnumerable<string> users = default) : this()
                {
                    _id   = id;
                    _name = name;

                    AddUsers(users);
                }

                /// <summary>
                /// Id and RoleId expose the same value, as text and as a number.
                /// </summary>
                public string Id => _id.ToString();

                public long RoleId => _id;

                public string Name => _name;

                public IEnumerable<string> Users => _users;

                public void AddUsers(IEnumerable<string> users)
                {
                    if (users != null && users.Any())
                    {
                        _users = _users.Concat(users).Distinct(StringComparer.Ordinal).ToList();
                    }
                }
            }

            public static partial class WeChat4WorkMessageRequests
            {
                private const string AllUsers  = "@all";
                private const string MsgTypeTextCard = "textcard";
                private const string DefaultBtnTxt   = "点击查看详情";
                private const char   RecipientsSeparater = '|';
                private const string MsgTypeText     = "text";
                private const string DefaultMediaType = "application/json";
            }
        }
     }
 }
