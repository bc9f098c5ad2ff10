/*
 * Wraps the WeChat4Work HTTP API as static async calls. Each public method builds a query
 * dictionary, appends it to WeChat4WorkHttpClients.ApiBaseAddress plus an endpoint path, and sends
 * it through GetAsync. GetAsync turns a non-success status or a nonzero errcode into an
 * HttpRequestException before the caller reads fields from the returned JObject. Every public
 * method takes the access token obtained from GetAccessTokenAsync. Organization-wide reads first
 * list departments or tags, then issue one request per id through TasksThrottle and attach the
 * member results to the department or role objects. The one POST sends a form to an address the
 * caller supplies and reports a success flag with a value instead of throwing when that flag is
 * false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public static class WeChat4WorkAuthenticationRequests
    {
        /// <summary>
        /// 对 Get 请求进行结果封装，对错误情况统一抛出异常
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="address">请求的完整 URL</param>
        /// <param name="action">用作异常提示的语句片段</param>
        /// <returns>JObject 类型的请求结果</returns>
        /// <exception cref="HttpRequestException">http 状态码非 200，errcode 非 0</exception>
        private static async Task<JObject> GetAsync(HttpClient httpClient,
                                                    string address,
                                                    string action)
        {
            // The body is read before the status check so that the message for an HTTP failure can
            // quote the returned content.
            var response = await httpClient.GetAsync(address);
            var content = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                var error = $"{action} failed, status code: {response.StatusCode}, content: {content}";
                throw new HttpRequestException(error);
            }

            var jobj = JsonConvert.DeserializeObject<JObject>(content);
            // Value<int> on a missing errcode yields 0, so a body without that field passes as
            // success. A nonzero code such as 1, with action "Retrieving access token", produces
            // "Retrieving access token failed, error code: 1, error message: ..." in the
            // exception.
            int errCode = jobj.Value<int>("errcode");
            if (errCode != 0)
            {
                var errMessage = jobj.Value<string>("errmsg");
                var error = $"{action} failed, error code: {errCode}, error message: {errMessage}";
                throw new HttpRequestException(error);
            }
            return jobj;
        }

        /// <summary>
        /// 此 API 用于获取 access token
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="corpId">企业的 CorpId，公共参数</param>
        /// <param name="corpSecret">某个应用的 Secret，公共参数</param>
        /// <returns>借口调用凭据 access token</returns>
        /// <exception cref="HttpRequestException">http 状态码非 200，errcode 非 0</exception>
        public static async Task<(string AccessToken, int ExpireSeconds)> GetAccessTokenAsync(
                                                HttpClient httpClient,
                                                string corpId,
                                                string corpSecret)
        {
            // QueryHelpers.AddQueryString URL-encodes these keys and values, so characters such as
            // & or = in the secret are escaped rather than splitting the query string.
            var query = new Dictionary<string, string>
            {
                {"corpid", corpId },
                {"corpsecret", corpSecret },
            };
            // The endpoint path is appended to the shared base address, and the query is added
            // after it as ?corpid=...&corpsecret=....
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/gettoken";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Retrieving access token");
            string accessToken = jobj.Value<string>("access_token");
            // expires_in is returned unchanged as a count of seconds. If the field is missing it
            // reads as 0.
            int expireIn = jobj.Value<int>("expires_in");

            return (accessToken, expireIn);
        }

        /// <summary>
        /// 此 API 用于获取访问用户的身份
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <param name="code">通过成员授权获取到的 code，最大为512字节，公共参数</param>
        /// <returns>UserId</returns>
        /// <exception cref="HttpRequestException">http 状态码非 200，errcode 非 0</exception>
        public static async Task<string> GetUserIdFromCodeAsync(
                                                HttpClient httpClient,
                                                string accessToken,
                                                string code)
        {
            // The code comes from the member authorization step and is exchanged here, together
            // with the access token, for the member's id.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"code", code },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/user/getuserinfo";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Retrieving user information");

            // The key is matched exactly as "UserId". If it is absent, the result is null rather
            // than an exception.
            return jobj.Value<string>("UserId");
        }

        /// <summary>
        /// 此 API 用于获取成员详情
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <param name="userId">成员 ID，公共参数</param>
        /// <returns>WeChat4WorkAuthenticationUser</returns>
        /// <exception cref="HttpRequestException">http 状态码非 200，errcode 非 0</exception>
        public static async Task<WeChat4WorkAuthenticationUser> GetUserProfileAsync(
                                                                HttpClient httpClient,
                                                                string accessToken,
                                                                string userId)
        {
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"userid", userId },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/user/get";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Retrieving user profile");

            // ToObject fills WeChat4WorkAuthenticationUser by Json.NET's case-insensitive property
            // matching, so "userid" sets UserId. Response fields with no matching property are
            // ignored.
            return jobj.ToObject<WeChat4WorkAuthenticationUser>();
        }

        /// <summary>
        /// 此 API 用于获取指定部门的用户详细信息
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <param name="departmentId">部门 ID</param>
        /// <param name="fetchChild">是否递归获取子部门下面的成员，非必须</param>
        /// <returns>成员详情列表</returns>
        public static async Task<IEnumerable<WeChat4WorkAuthenticationUser>> GetDepartmentUsersAsync(
                                                HttpClient httpClient,
                                                string accessToken,
                                                int departmentId = 1,
                                                bool fetchChild = true)
        {
            // With the default arguments the query becomes department_id=1&fetch_child=1, so the
            // members of department 1 and its sub-departments are requested.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"department_id", departmentId.ToString() },
                {"fetch_child", fetchChild ? "1" : "0" },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/user/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department users");

            var userList = jobj.Value<JArray>("userlist");

            // The Select is not materialized. Each enumeration of the returned sequence creates
            // fresh user objects, and only these five fields are copied from each entry.
            return userList.Select(i => new WeChat4WorkAuthenticationUser
            {
                UserId = i.Value<string>("userid"),
                Name = i.Value<string>("name"),
                Email = i.Value<string>("email"),
                Mobile = i.Value<string>("mobile"),
                Avatar = i.Value<string>("avatar")
            }
            );
        }

        /// <summary>
        /// 获取部门成员
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <param name="departmentId">部门 ID</param>
        /// <returns>成员详情列表</returns>
        public static async Task<IEnumerable<DepartmentMember>> GetDepartmentMembersAsync(
            HttpClient httpClient,
            string accessToken,
            long departmentId)
        {
            // fetch_child is fixed at 0. Every returned member is tagged with the queried
            // departmentId, so including sub-department members would also list them under this
            // department.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"department_id", departmentId.ToString() },
                {"fetch_child", "0" }
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/user/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department members");

            var userList = jobj.Value<JArray>("userlist");

            // The sequence is deferred, so the mapping below runs again each time the result is
            // enumerated.
            return userList.Select(FormatWeChat4WorkUser);

            // Finds the position of departmentId in the user's department array and reads
            // is_leader_in_dept at the same position. For example, department [1,5] with
            // is_leader_in_dept [0,1] and departmentId 5 matches at index 1 and gives IsLeader
            // true.
            DepartmentMember FormatWeChat4WorkUser(JToken jToken)
            {
                var userId = jToken.Value<string>("userid");
                var departmentsArray = jToken.Value<JArray>("department");
                var isLeaderArray = jToken.Value<JArray>("is_leader_in_dept");

                for (var i = 0; i < departmentsArray.Count; i++)
                {
                    var detId = departmentsArray[i].Value<long>();
                    if (detId == departmentId)
                    {
                        // A value other than 1, or a leader array too short to reach index i,
                        // counts as not a leader.
                        var isLeader = isLeaderArray.Count > i && isLeaderArray[i].Value<int>() == 1;
                        return new DepartmentMember
                        {
                            DepartmentId = departmentId,
                            UserId = userId,
                            IsLeader = isLeader
                        };
                    }
                }
                // If the queried id does not appear in the user's department list, the user is
                // still returned as a member of that department, without leader status.
                return new DepartmentMember
                {
                    DepartmentId = departmentId,
                    UserId = userId,
                    IsLeader = false
                };
            }
        }

        /// <summary>
        /// 获取部门id列表
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <returns>部门id列表</returns>
        public static async Task<IEnumerable<long>> GetDepartmentIdsAsync(
                                        HttpClient httpClient,
                                        string accessToken)
        {
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/department/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department list");
            // Only the "id" of each department entry is used here; names, parents and order are
            // ignored.
            var departmentList = jobj.Value<JArray>("department");

            // Duplicate ids are dropped, and the query runs only when the caller enumerates the
            // result.
            var departmentIds = departmentList
                                .Select(item => item.Value<long>("id"))
                                .Distinct();
            return departmentIds;
        }

        /// <summary>
        /// 获取各部门的成员
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="deptIds">部门 ID 列表</param>
        /// <param name="maxConcurrentRequests">最大并发请求数</param>
        /// <returns>成员信息列表</returns>
        private static async Task<IEnumerable<DepartmentMember>>
                GetDepartmentsMembersAsync(HttpClient httpClient,
                                           string accessToken,
                                           IEnumerable<long> deptIds,
                                           int maxConcurrentRequests)
        {

            // Each department id becomes one GetDepartmentMembersAsync call, handed to
            // TasksThrottle together with maxConcurrentRequests. The per-department lists are then
            // flattened, so a user who belongs to two departments appears twice, once tagged with
            // each DepartmentId.
            var tasksThrottle = new TasksThrottle<long, IEnumerable<DepartmentMember>>(
                deptIds, id => GetDepartmentMembersAsync(httpClient, accessToken, id), maxConcurrentRequests);
            var deptsUsers = await tasksThrottle.RunAsync();

            return deptsUsers.SelectMany(m => m);
        }

        /// <summary>
        /// 查询全量组织架构（包含部门人员）。
        /// 先查出所有部门，再获取各部门成员。
        /// 根据部门成员接口返回的 is_leader_in_dept 判断该用户是否为部门的主管，映射后存储到 Managers。
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证，公共参数</param>
        /// <returns>部门列表信息</returns>
        public static async Task<IEnumerable<WeChat4WorkDepartment>>
            GetDepartmentListWithUsersAsync(HttpClient httpClient,
                                            string accessToken,
                                            int maxConcurrentRequests)
        {

            // Lists all departments first, then fetches the members of each department, then
            // attaches the leaders as managers and all members as users to the matching department
            // objects.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/department/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department list");
            var departmentList = jobj.Value<JArray>("department");

            var deprtmentsData = new List<WeChat4WorkDepartment>();
            var deptIds = new List<long>();

            foreach (var item in departmentList)
            {
                long id = item.Value<long>("id");
                string name = item.Value<string>("name");
                long? parentid = item.Value<long?>("parentid");
                // A parentid of 0 is normalized to null, so such a department is stored with no
                // parent. A missing parentid also reads as null.
                if (parentid is not null && parentid.Value == 0)
                {
                    parentid = null;
                }
                int order = item.Value<int>("order");
                // Managers and users start as null and are filled only after all member requests
                // have finished.
                var dept = new WeChat4WorkDepartment(id, name, parentid, order, null, null);

                deprtmentsData.Add(dept);
                deptIds.Add(id);
            }

            // Member requests start only after the full department list is built, so the complete
            // id list is passed in at once.
            var deptMembers = await GetDepartmentsMembersAsync(httpClient, accessToken, deptIds, maxConcurrentRequests);

            foreach (var dept in deprtmentsData)
            {
                // The department's Id is compared as a string, so the long DepartmentId is
                // formatted first, for example 12 becomes "12". The flattened member list is
                // scanned once for each department, so the cost grows with departments times
                // members.
                var deptMembersList = deptMembers.Where(m => m.DepartmentId.ToString() == dept.Id);

                // Leaders are added here as managers and again below as ordinary users, so a
                // leader's id appears in both lists.
                var ms = deptMembersList.Where(m => m.IsLeader)
                            .Select(m => m.UserId);

                dept.AddManagers(ms);
                var us = deptMembersList.Select(u => u.UserId);
                dept.AddUsers(us);
            }

            return deprtmentsData;
        }

        /// <summary>
        /// 调用此接口，可以查询部门详情。
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证</param>
        /// <param name="deptId">部门id</param>
        /// <returns>部门详情列表</returns>
        public static async Task<IEnumerable<WeChat4WorkDepartment>>
            GetDepartmentInfoAsync(HttpClient httpClient, string accessToken, long deptId)
        {

            // The id parameter is sent to the department/list endpoint. Each returned entry is
            // converted exactly as in the full listing, without managers or users.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"id", deptId.ToString() }
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/department/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department information");
            JArray departmentList = jobj.Value<JArray>("department");

            var deprtmentsData = new List<WeChat4WorkDepartment>();

            foreach (var item in departmentList)
            {
                long id = item.Value<long>("id");
                string name = item.Value<string>("name");
                long? parentid = item.Value<long?>("parentid");
                // The same normalization applies as in the full listing: a parentid of 0 becomes
                // null.
                if (parentid is not null && parentid.Value == 0)
                {
                    parentid = null;
                }
                int order = item.Value<int>("order");
                var dept = new WeChat4WorkDepartment(id, name, parentid, order, null, null);

                deprtmentsData.Add(dept);
            }
            return deprtmentsData;
        }

        /// <summary>
        /// 查询全量组织架构（包含部门人员）。
        /// 先查出所有部门，再获取各部门成员。
        /// 根据部门成员接口返回的 is_leader_in_dept 判断该用户是否为部门的主管，映射后存储到 Managers。
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证</param>
        /// <returns>部门列表信息</returns>
        public static async Task<IEnumerable<WeChat4WorkDepartment>>
            GetDepartsWithUsersAsync(HttpClient httpClient,
                                     string accessToken,
                                     int maxConcurrentRequests)
        {
            // Follows the same sequence as GetDepartmentListWithUsersAsync: list the departments,
            // fetch each department's members through TasksThrottle, then attach leaders as
            // managers and all members as users.
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/department/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get department list");
            JArray departmentList = jobj.Value<JArray>("department");

            var deprtmentsData = new List<WeChat4WorkDepartment>();
            var deptIds = new List<long>();

            foreach (var item in departmentList)
            {
                long id = item.Value<long>("id");
                string name = item.Value<string>("name");
                long? parentid = item.Value<long?>("parentid");
                // A parentid of 0 becomes null, so such a department is treated as having no
                // parent.
                if (parentid is not null && parentid.Value == 0)
                {
                    parentid = null;
                }
                int order = item.Value<int>("order");
                var dept = new WeChat4WorkDepartment(id, name, parentid, order, null, null);

                deprtmentsData.Add(dept);
                deptIds.Add(id);
            }

            // The members of every department are fetched before any department object is updated.
            var deptMembers = await GetDepartmentsMembersAsync(httpClient, accessToken, deptIds, maxConcurrentRequests);

            foreach (var dept in deprtmentsData)
            {
                // A member is matched to a department by comparing the long DepartmentId,
                // formatted as text, with the department's string Id.
                var deptMembersList = deptMembers.Where(m => m.DepartmentId.ToString() == dept.Id);

                var ms = deptMembersList.Where(m => m.IsLeader)
                                        .Select(m => m.UserId);
                dept.AddManagers(ms);

                var us = deptMembersList.Select(u => u.UserId);
                dept.AddUsers(us);
            }
            return deprtmentsData;
        }

        /// <summary>
        /// 调用此接口，可以获取企业微信的标签信息及标签下的成员。
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证</param>
        /// <param name="roleId">标签id</param>
        /// <returns>标签Id, 标签名, 标签人员列表</returns>
        public static async Task<(long tagId, string tagName, IEnumerable<string> users)> GetRoleUsersAsync(
                                        HttpClient httpClient,
                                        string accessToken,
                                        long roleId)
        {
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"tagid", roleId.ToString() }
            };
            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/tag/get";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get role users");
            // The returned tuple carries the requested roleId rather than an id read from the
            // response.
            string tagName = jobj.Value<string>("tagname");
            var userList = jobj.Value<JArray>("userlist");
            // ToList materializes the user ids once, so later enumerations by the caller do not
            // rescan the JSON.
            var users = userList.Select(i => i.Value<string>("userid")).ToList();

            return (roleId, tagName, users);
        }

        /// <summary>
        /// 角色角色列表获取
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证</param>
        /// <param name="includeUsers">是否需要附带返回角色人员列表</param>
        /// <returns>角色列表</returns>
        public static async Task<IEnumerable<WeChat4WorkRole>> GetAllRolesAsync(
                                                                HttpClient httpClient,
                                                                string accessToken,
                                                                int maxConcurrentRequests,
                                                                bool includeUsers = false)
        {
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
            };

            string BaseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/tag/list";
            var address = QueryHelpers.AddQueryString(BaseAddress, query);
            var jobj = await GetAsync(httpClient, address, $"Get tags list");

            JArray tagList = jobj.Value<JArray>("taglist");
            // ToList is required because AddUsers below changes these role objects. A deferred
            // Select would build new roles on each enumeration, and the users added to them would
            // be lost.
            var roles = tagList.Select(i =>
            {
                long tagId = i.Value<long>("tagid");
                string tagName = i.Value<string>("tagname");
                return new WeChat4WorkRole(tagId, tagName, null);
            }).ToList();

            // When includeUsers is false or no tags are listed, the roles are returned with null
            // users and no per-tag requests are made.
            if (includeUsers && roles.Any())
            {
                // Each tag id becomes one GetRoleUsersAsync call, handed to TasksThrottle together
                // with maxConcurrentRequests.
                var tasksThrottle = new TasksThrottle<long, (long tagId, string tagName, IEnumerable<string> users)>(
                    roles.Select(r => r.RoleId), id => GetRoleUsersAsync(httpClient, accessToken, id), maxConcurrentRequests);
                var result = await tasksThrottle.RunAsync();

                //将角色下的用户列表添加至响应的角色当中
                foreach (var role in roles)
                {
                    // Results are matched back by tagId. If a tag id occurs twice, the user lists
                    // of both results are merged into each matching role.
                    var users = result.Where(ru => ru.tagId == role.RoleId)
                                      .SelectMany(ru => ru.users);
                    role.AddUsers(users);
                }
            }
            return roles;
        }

        /// <summary>
        /// 获取指定应用的授权范围信息
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="accessToken">调用接口凭证</param>
        /// <param name="agentId">需要获取授权信息应用的agentId</param>
        /// <returns>返回 WeChat4WorkAuthedScopes 实例</returns>
        public static async Task<WeChat4WorkAuthedScopes> GetAuthorizedScopesAsync(
                                                HttpClient httpClient,
                                                string accessToken,
                                                int agentId)
        {
            var query = new Dictionary<string, string>
            {
                {"access_token", accessToken },
                {"agentid", agentId.ToString() }
            };

            var baseAddress = WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/agent/get";
            var address = QueryHelpers.AddQueryString(baseAddress, query);

            var jobj = await GetAsync(httpClient, address, $"Get authorized object");
            // The whole response object, including errcode and errmsg, is mapped onto
            // WeChat4WorkAuthedScopes by Json.NET property-name matching.
            return jobj.ToObject<WeChat4WorkAuthedScopes>();
        }

        /// <summary>
        /// POST 请求到 External User Credential API
        /// </summary>
        /// <param name="httpClient">可重用的 HttpClient 实例</param>
        /// <param name="address">指定 External User Credential API 的 URL</param>
        /// <param name="userId">指定用户 id</param>
        /// <param name="accessToken">指定 Access Token</param>
        /// <returns>是否成功，以及成功时的 code 或失败时的错误信息</returns>
        public static async Task<(bool success, string value)> PostExternalUserCredentialAsync(
                                                                 HttpClient httpClient,
                                                                 string address,
                                                                 string userId,
                                                                 string accessToken)
        {
            // Declared outside the using blocks so that the body, read before the response is
            // disposed, is still available for parsing afterwards.
            var content = string.Empty;
            // FormUrlEncodedContent sends these pairs as application/x-www-form-urlencoded, with a
            // fixed Provider value of "WeChat4Work".
            var values = new List<KeyValuePair<string, string>>
            {
                new("Provider", "WeChat4Work"),
                new("UserId", userId),
                new("AccessToken", accessToken)
            };
            using (var form = new FormUrlEncodedContent(values))
            using (var response = await httpClient.PostAsync(address, form))
            {
                // The content must be read inside the using block, because the response and its
                // content are disposed when the block ends.
                content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    var error = $"Post external user credential failed, status code: {response.StatusCode}, content: {content}";
                    throw new HttpRequestException(error);
                }
            }

            var jsonObj = JsonConvert.DeserializeObject<JObject>(content);
            // A missing "success" reads as false, so the error branch is taken and "error" may be
            // null.
            var success = jsonObj.Value<bool>("success");
            // On success the "data" field is returned, otherwise "error". The caller has to check
            // the flag, since a false success does not throw.
            return (success, success ? jsonObj.Value<string>("data") : jsonObj.Value<string>("error"));
        }
    }
}
