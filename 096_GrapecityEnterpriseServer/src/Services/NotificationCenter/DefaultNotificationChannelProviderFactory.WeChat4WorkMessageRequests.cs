/*
 * Wraps the enterprise WeChat (qyapi.weixin.qq.com) HTTP API: getting an app access token, sending
 * app messages, and reading an app's authorized scopes, departments, department users and tag
 * members. Each read helper builds its URL with QueryHelpers.AddQueryString, fetches JSON through
 * WeChat4WorkAuthenticationRequests.GetAsync, then maps the needed fields into small result types.
 * SendMessageAsync instead posts a JSON body assembled by BuildMessageBody, which picks the
 * recipient keys and a text or textcard payload. GetAllRolesAsync reads the authorized tag ids,
 * gets one access token, then fetches each tag's members concurrently through a rate limiter
 * before reducing them to ContactRole entries.
 */
using Grapecity.Enterprise.Server.Model;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter;


internal partial class DefaultNotificationChannelProviderFactory :
    INotificationChannelProviderFactory
{
    #region WeChat4WorkNotificationChannelProvider

    partial class WeChat4WorkNotificationChannelProvider :
        BaseAppNotificationChannelProvider
    {
        #region Authentication Methods
        public static partial class WeChat4WorkMessageRequests
        {
            /// <summary>
            /// 获取企业微信应用访问的 token
            /// </summary>
            /// <param name="corpId">企业 Id</param>
            /// <param name="corpSecret">应用 Secret</param>
            /// <returns>token 及过期时间(秒)</returns>
            public static async Task<(String token, int expiresIn)> GetCorpAccessTokenAsync(
                HttpClient httpClient,
                string corpId,
                string corpSecret,
                CancellationToken cancellationToken)
            {
                // AddQueryString URL-encodes each value, so a secret containing characters like
                // '&' or '=' still arrives as a single parameter.
                var accessTokenUrl = QueryHelpers.AddQueryString(
                    "https://qyapi.weixin.qq.com/cgi-bin/gettoken",
                    new Dictionary<string, string>()
                    {
                        ["corpid"] = corpId,
                        ["corpsecret"] = corpSecret,
                    }
                );

                // The third argument is a descriptive label handed to GetAsync alongside the URL;
                // the JSON object it returns is read directly below.
                var json = await WeChat4WorkAuthenticationRequests.GetAsync(
                    httpClient,
                    accessTokenUrl,
                    "Retrieving access token",
                    cancellationToken);

                // Newtonsoft's Value<T> returns default(T) when the key is absent, so a missing
                // access_token yields null.
                string token = json.Value<string>("access_token");
                // A missing expires_in likewise yields 0 rather than throwing; the value is in
                // seconds.
                int expiresIn = json.Value<int>("expires_in");

                return (token, expiresIn);

            }

            #region Messaging Related

            /// <param name="accessToken">企业应用访问 token</param>
            public static async Task<WeChat4WorkMessageResponse> SendMessageAsync(
                HttpClient httpClient,
                AppNotificationMessage msg,
                string accessToken,
                string agentId,
                CancellationToken cancellationToken)
            {
                // The token goes in the query string, while the message itself travels in the POST
                // body built below.
                var apiUrl = QueryHelpers.AddQueryString(
                     "https://qyapi.weixin.qq.com/cgi-bin/message/send",
                     new Dictionary<string, string>()
                     {
                         ["access_token"] = accessToken,
                     });

                // The using declarations dispose the request and its content, and later the
                // response, when the method returns.
                using var reqMsg = new HttpRequestMessage(HttpMethod.Post, apiUrl);
                var content = BuildMessageBody(msg, agentId);
                reqMsg.Content = new StringContent(
                    content,
                    Encoding.UTF8,
                    DefaultMediaType);

                // The body is read before the status check so a failure message can include what
                // the server sent back.
                using var resp = await httpClient.SendAsync(reqMsg, cancellationToken);
                var respContent = await resp.Content.ReadAsStringAsync(cancellationToken);
                if (!resp.IsSuccessStatusCode)
                {
                    // Only a non-2xx status throws here; any error reported inside a 2xx JSON body
                    // is not checked and reaches the caller in the deserialized response.
                    throw new HttpRequestException(
                        $"Send message failed, status code: {resp.StatusCode}, content: {respContent}");
                }

                // The response text is mapped onto WeChat4WorkMessageResponse by member names.
                var rtn = JsonConvert.DeserializeObject<WeChat4WorkMessageResponse>(respContent);
                return rtn;
            }

            /// <summary>
            /// 如果未指定 accessToken，则 agentId 表示的应用必须具有查看全局权限。
            /// </summary>
            /// <param name="accessToken">可选项。应用访问 token</param>
            /// <param name="agentId">应用 Id</param>
            public static async Task<WeChat4WorkAuthedScopes> GetAuthorizedScopesAsync(
                HttpClient httpClient,
                string accessToken,
                int agentId,
                CancellationToken cancellationToken)
            {
                // The int agentId is sent as its decimal string, for example 1000002 becomes
                // "1000002".
                var getAppUrl = QueryHelpers.AddQueryString(
                    "https://qyapi.weixin.qq.com/cgi-bin/agent/get",
                    new Dictionary<string, string>()
                    {
                        ["access_token"] = accessToken,
                        ["agentid"] = agentId.ToString()
                    }
                );
                var json = await WeChat4WorkAuthenticationRequests.GetAsync(
                    httpClient,
                    getAppUrl,
                    "Get authorized object",
                    cancellationToken
                );

                // ToObject maps the whole response object onto WeChat4WorkAuthedScopes by member
                // names; unmatched JSON fields are ignored.
                return json.ToObject<WeChat4WorkAuthedScopes>();
            }

            /// <summary>
            /// 需要部门查看权限
            /// </summary>
            public static async Task<IEnumerable<WeChat4WorkDepartment>> GetDepartmentInfoAsync(
                HttpClient httpClient,
                string accessToken,
                long deptId,
                CancellationToken cancellationToken)
            {
                var url = QueryHelpers.AddQueryString(
                    "https://qyapi.weixin.qq.com/cgi-bin/department/list",
                    new Dictionary<string, string>()
                    {
                        ["access_token"] = accessToken,
                        ["id"] = deptId.ToString(),
                    });

                var json = await WeChat4WorkAuthenticationRequests.GetAsync(
                    httpClient,
                    url,
                    "Get department information",
                    cancellationToken
                );

                // The loop below assumes the response carries a department array.
                var depts = json.Value<JArray>("department");
                var rtn = new List<WeChat4WorkDepartment>();
                foreach (var i in depts)
                {
                    var id = i.Value<long>("id");
                    var name = i.Value<string>("name");
                    // Read as a nullable long so a missing parentid becomes null instead of 0.
                    var parentId = i.Value<long?>("parentid");
                    // The pattern matches a non-null value equal to 0, so parentid 0 is turned
                    // into null while, for example, parentid 5 stays 5.
                    if (parentId is not null and 0)
                        parentId = null;
                    // A missing order reads as 0.
                    var order = i.Value<int>("order");

                    // Users stay null because this request returns no member lists.
                    var dept = new WeChat4WorkDepartment(
                        id: id,
                        name: name,
                        parentId: parentId,
                        order: order,
                        users: null);

                    rtn.Add(dept);
                }

                return rtn;
            }

            /// <param name="accessToken">必须具有通讯录访问权限，或者指定的 agentId 具有非基本任务功能的查看权限</param>
            /// <param name="fetchChild">是否递归获取子部门</param>
            public static async Task<IEnumerable<WeChat4WorkSimpleUser>> GetDepartmentUsersAsync(
                HttpClient httpClient,
                string accessToken,
                int departmentId,
                bool fetchChild,
                CancellationToken cancellationToken)
            {
                // The API takes fetch_child as "1" or "0", so the bool is mapped explicitly rather
                // than sent as "True" or "False".
                var url = QueryHelpers.AddQueryString(
                    "https://qyapi.weixin.qq.com/cgi-bin/user/list",
                    new Dictionary<string, string>()
                    {
                        ["access_token"] = accessToken,
                        ["department_id"] = departmentId.ToString(),
                        ["fetch_child"] = fetchChild ? "1" : "0",
                    });

                var json = await WeChat4WorkAuthenticationRequests.GetAsync(
                    httpClient,
                    url,
                    "Get department users",
                    cancellationToken
                );

                var depts = json.Value<JArray>("userlist");
                // Select is lazy: the projection runs each time the result is enumerated, reading
                // only the already fetched JArray, with no further HTTP calls.
                return depts.Select(i => new WeChat4WorkSimpleUser()
                {
                    UserId = i.Value<string>("userid"),
                    Name = i.Value<string>("name"),
                });
            }

            /// <summary>
            /// 需要标签查看权限
            /// </summary>
            /// <returns>标签 Id、名称、成员 userid 列表</returns>
            public static async Task<(long Id, string Name, IEnumerable<string> UserIds)> GetRoleUsersAsync(
                HttpClient httpClient,
                string accessToken,
                long roleId,
                CancellationToken cancellationToken)
            {
                var url = QueryHelpers.AddQueryString(
                    "https://qyapi.weixin.qq.com/cgi-bin/tag/get",
                    new Dictionary<string, string>()
                    {
                        ["access_token"] = accessToken,
                        ["tagid"] = roleId.ToString(),
                    });

                var json = await WeChat4WorkAuthenticationRequests.GetAsync(
                    httpClient,
                    url,
                    "Get role users",
                    cancellationToken
                );

                var name = json.Value<string>("tagname");
                var users = json.Value<JArray>("userlist");

                // ToList materializes the ids once; the returned Id is the roleId that was passed
                // in, not a value read from the response.
                var userIds = users.Select(i => i.Value<string>("userid")).ToList();
                return (roleId, name, userIds);
            }
            #endregion

            #region Utilities

            /// <summary>
            /// Recipients are split by exact, case-sensitive AddressType matches; any type other
            /// than "user", "organization" or "role" is ignored.
            /// </summary>
            private static string BuildMessageBody(
                AppNotificationMessage msg,
                string agentId)
            {
                var recipients = msg.Recipients;

                var toUsers = recipients
                    .Where(a => a.AddressType == "user")
                    .Select(a => a.Address)
                    .ToList();

                var toOrgs = recipients
                    .Where(a => a.AddressType == "organization")
                    .Select(a => a.Address)
                    .ToList();

                var toRoles = recipients
                    .Where(a => a.AddressType == "role")
                    .Select(a => a.Address)
                    .ToList();

                // Any organization address equal to "1" turns on broadcast. For example
                // organizations ["3","1"] give toAll true, so touser becomes AllUsers and every
                // other user, organization and role target is dropped.
                bool toAll = toOrgs is not null && toOrgs.Any(o => o == "1");

                // Anonymous object property names become the JSON keys verbatim, which is why they
                // are lowercase with underscores.
                var obj = new
                {
                    agentid = agentId,
                    enable_id_trans = 0,
                    enable_duplicate_check = 0,
                };
                var body = JObject.FromObject(obj);

                if (toAll)
                {
                    body["touser"] = AllUsers;
                }
                else
                {
                    if (toUsers is not null && toUsers.Any())
                    {
                        // Multiple ids are joined with '|', for example ["u1","u2"] becomes
                        // "u1|u2"; an empty list leaves the key out entirely.
                        body["touser"] = String.Join('|', toUsers);
                    }

                    if (toOrgs is not null && toOrgs.Any())
                    {
                        body["toparty"] = String.Join('|', toOrgs);
                    }

                    if (toRoles is not null && toRoles.Any())
                    {
                        body["totag"] = String.Join('|', toRoles);
                    }
                }

                // A non-empty Url selects a textcard message carrying a link; otherwise a plain
                // text message is sent.
                if (!string.IsNullOrEmpty(msg.Url))
                {
                    var textCardMsg = BuildTextCardMessage(msg);
                    // Merge adds the msgtype key and the textcard or text object to the body; none
                    // of these keys were set earlier, so the recipient and agent fields are left
                    // as they are.
                    body.Merge(JObject.FromObject(textCardMsg));
                }
                else
                {
                    var textMsg = BuildTextMessage(msg);
                    body.Merge(JObject.FromObject(textMsg));
                }

                // JToken.ToString() produces indented JSON by default.
                return body.ToString();
            }

            private static object BuildTextCardMessage(AppNotificationMessage msg)
            {
                // The textcard uses Subject as its title and Body as its description, with
                // DefaultBtnTxt as the button label.
                var msgBody = new 
                {
                    title = msg.Subject,
                    description = msg.Body,
                    url = msg.Url,
                    btntxt = DefaultBtnTxt,
                };
                var message = new
                {
                    msgtype = MsgTypeTextCard,
                    textcard = msgBody
                };

                return message;
            }

            /// <summary>
            /// The plain text form carries only Body; Subject is not included.
            /// </summary>
            private static object BuildTextMessage(AppNotificationMessage msg)
            {
                var msgBody = new
                {
                    content = msg.Body
                };
                var message = new
                {
                    msgtype = MsgTypeText,
                    text = msgBody
                };

                return message;
            }

            #endregion

        }

        #endregion

        #region Directory Related Methods

        /// <summary>
        /// Returns the tags the app is authorized to see as ContactRole entries, or an empty list
        /// when no tag scope is reported.
        /// </summary>
        private async Task<List<ContactRole>> GetAllRolesAsync(
            CancellationToken cancellationToken)
        {
            List<WeChat4WorkRole> rolesDetail;
            try
            {
                var authed = await GetAuthedScopesAsync(
                    DefaultHttpClient,
                    cancellationToken);

                // The null-conditional chain sends a null scopes result, missing allow_tags or a
                // null tagid list to the empty-list branch below.
                if (authed?.allow_tags?.tagid is not null)
                {
                    // The store is checked before any setting is read; the ! operators only
                    // silence nullable warnings and do not check the values.
                    CheckSettingStore(Name, StoreName, CurrentSettingStore);
                    var corpId = CurrentSettingStore!.GetSetting("CorpId")!;
                    var corpSecret = CurrentSettingStore!.GetSetting("Secret")!;
                    var agentId = CurrentSettingStore!.GetSetting("AgentId")!;

                    // One token is fetched up front and shared by every concurrent tag request
                    // below.
                    string accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(
                        DefaultHttpClient,
                        corpId,
                        corpSecret,
                        cancellationToken);

                    // 角色
                    var roleSet = new ConcurrentQueue<(long Id, string Name, IEnumerable<string> UserIds)>();
                    // Each parallel iteration hands its request to this limiter instead of calling
                    // the API directly.
                    var rateLimiter = GetAPIRateLimiter();
                    await Parallel.ForEachAsync(
                        authed.allow_tags.tagid.Select(item => item.ToString()),
                        cancellationToken,
                        async (id, cancelToken) =>
                        {
                            await rateLimiter.Enqueue(async () =>
                            {
                                var r = await WeChat4WorkMessageRequests.GetRoleUsersAsync(
                                    DefaultHttpClient,
                                    accessToken,
                                    long.Parse(id),
                                    cancelToken);
                                // A ConcurrentQueue is used because the callbacks may run on
                                // several threads at once; its order reflects completion order,
                                // not tagid order.
                                roleSet.Enqueue(r);
                            },
                            cancelToken);

                        });

                    // The queue is read only after the parallel loop has been awaited.
                    rolesDetail = roleSet.Select(t => new WeChat4WorkRole(
                        t.Id, t.Name, t.UserIds)).ToList();
                    _logger?.LogDebug("Get all roles return: {@roles}", rolesDetail);
                }
                else
                {
                    rolesDetail = new List<WeChat4WorkRole>();
                    _logger?.LogDebug("No authorized roles detected.");
                }
            }
            catch (Exception ex)
            {
                // The failure is logged, then rethrown with a bare throw so the caller sees the
                // original exception and stack trace.
                _logger?.LogError(ex, "Get all roles failed.");
                throw;
            }

            // Only Id and Name are kept; the member ids fetched for each tag are not part of the
            // result.
            var roles = rolesDetail
                .Select(item => new ContactRole()
                {
                    Id = item.Id,
                    Name = item.Name,
                })
                .ToList();

            return roles;
        }

        #endregion
    }

    #endregion
}
