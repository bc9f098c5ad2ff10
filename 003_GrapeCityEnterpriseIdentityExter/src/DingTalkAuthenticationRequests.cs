/*
 * Wraps DingTalk's HTTP API as static async calls. Each call builds an endpoint with QueryHelpers,
 * sends it through GetAsync or PostAsync, and maps the JSON reply into the provider's model types.
 * Both helpers throw HttpRequestException when the HTTP status fails or the body carries a
 * non-zero errcode, so the public methods parse only replies that passed those checks. Paged
 * endpoints are read to the end, by a loop for department members and by recursion for roles and
 * role members. Per-department detail and sub-department lookups are handed to TasksThrottle along
 * with the caller's maxConcurrentRequests.
 */
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public static class DingTalkAuthenticationRequests
    {
        /// <summary>
        /// Reads the body before checking the status so that a failure message can include it. A
        /// reply with HTTP success can still throw when its errcode is not 0; errmsg is then copied
        /// into the exception text.
        /// </summary>
        private static async Task<JObject> GetAsync(HttpClient httpClient, string address, string action)
        {
            string responseContent = string.Empty;
            using (var response = await httpClient.GetAsync(address))
            {
                responseContent = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"{action} failed, status code: {response.StatusCode}, content: {responseContent}");
                }
            }
            // Parsing happens after the response is disposed, which works because the body was
            // already read into a string.
            var jobj = JsonConvert.DeserializeObject<JObject>(responseContent);

            var errcode = jobj.Value<int>("errcode");
            if (errcode != 0)
            {
                var errmsg = jobj.Value<string>("errmsg");
                throw new HttpRequestException($"{action} failed, error code: {errcode}, error message: {errmsg}");
            }
            return jobj;
        }

        /// <summary>
        /// Runs the same two failure checks as GetAsync. The request body is data serialized to
        /// JSON and sent as UTF-8 bytes, and both the content and the response are disposed before
        /// the reply is parsed.
        /// </summary>
        private static async Task<JObject> PostAsync(HttpClient httpClient, string address, string action, object data)
        {
            string responseContent = string.Empty;
            using (var content = new ByteArrayContent(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data))))
            using (var response = await httpClient.PostAsync(address, content))
            {
                responseContent = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"{action} failed, status code: {response.StatusCode}, content: {responseContent}");
                }
            }
            var jobj = JsonConvert.DeserializeObject<JObject>(responseContent);

            var errcode = jobj.Value<int>("errcode");
            if (errcode != 0)
            {
                var errmsg = jobj.Value<string>("errmsg");
                throw new HttpRequestException($"{action} failed, error code: {errcode}, error message: {errmsg}");
            }
            return jobj;
        }

        /// <summary>
        /// Exchanges a login auth code for the caller's user ID, using an access token that the
        /// caller already holds.
        /// </summary>
        public static async Task<string> GetUserIdAsync(
            HttpClient httpClient,
            string accessToken,
            string code)
        {
            // AddQueryString URL-encodes each value, so the token and code are passed in raw.
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/user/getuserinfo",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["code"] = code
                });

            var jobj = await GetAsync(httpClient, endpoint, "Retrieving user id from auth code");
            return jobj.Value<string>("userid");
        }

        /// <summary>
        /// Fetches one user's full profile; property mapping onto DingTalkAuthenticationUser is
        /// left to JObject.ToObject.
        /// </summary>
        public static async Task<DingTalkAuthenticationUser> GetUserProfileAsync(
            HttpClient httpClient,
            string accessToken,
            string userId)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/user/get",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["userid"] = userId
                });

            var jobj = await GetAsync(httpClient, endpoint, "Retrieving user profile");
            return jobj.ToObject<DingTalkAuthenticationUser>();
        }

        /// <summary>
        /// Issues one request with no offset or size, so it returns only what the API puts in that
        /// single reply for the department.
        /// </summary>
        public static async Task<IEnumerable<DingTalkAuthenticationUser>> GetDepartmentUsersAsync(
            HttpClient httpClient,
            string accessToken,
            int departmentId = 1)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/user/list",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["department_id"] = departmentId.ToString()
                });

            var jobj = await GetAsync(httpClient, endpoint, "Get department users");
            var users = jobj.Value<JArray>("userlist");

            // The projection is lazy, so each user object is deserialized again every time the
            // result is enumerated.
            return users.Select(i => i.ToObject<DingTalkAuthenticationUser>());
        }

        public static async Task<IEnumerable<DingTalkDepartment>> GetDepartmentListAsync(
            HttpClient httpClient,
            string accessToken,
            int maxConcurrentRequests)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/department/list",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken
                });

            // Only the id of each listed department is kept here; the name, parent, order and
            // members come from a separate detail request per department.
            var jobj = await GetAsync(httpClient, endpoint, "Get department list");
            var depts = jobj.Value<JArray>("department").Select(i => i.Value<long>("id"));
            // Each id is passed to GetDepartmentDetailAsync through TasksThrottle with
            // maxConcurrentRequests as its limit. N departments therefore cost this list request,
            // plus N detail requests, plus their member pages.
            return await new TasksThrottle<long, DingTalkDepartment>(depts, id => GetDepartmentDetailAsync(httpClient, accessToken, id), maxConcurrentRequests).RunAsync();
        }

        public static async Task<DingTalkDepartment> GetDepartmentDetailAsync(
            HttpClient httpClient,
            string accessToken,
            long deptId)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/department/get",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["id"] = deptId.ToString()
                });

            // The endpoint carries this department's id; the reply's own id is what the later
            // member requests and the result use.
            var jobj = await GetAsync(httpClient, endpoint, $"Get department '{deptId}' detail information");

            var id = jobj.Value<long>("id");
            var name = jobj.Value<string>("name");
            // parentid is read as nullable, so a department reply without that field yields null
            // rather than 0.
            var parentId = jobj.Value<long?>("parentid");
            var order = jobj.Value<int>("order");

            // Accumulates all member pages. Leader and user ID sequences are derived from this
            // list after the loop finishes.
            var users = new List<DepartmentMember>();
            var offset = 0;
            // Pages through members 100 at a time and stops at the first page shorter than 100.
            // For example, 230 members take pages of 100, 100 and 30 at offsets 0, 100 and 200.
            // Exactly 200 members need a third, empty page before the loop ends.
            while (true)
            {
                var size = 100;
                var current = await GetDepartmentMembersAsync(httpClient, accessToken, id, offset, size);
                // Concat followed by ToList copies the collected members into a new list on every
                // page, which also evaluates that page's lazy projection.
                users = users.Concat(current).ToList();
                if (current.Count() != size)
                {
                    break;
                }
                offset += size;
            }

            // Leaders are the members whose paged entry had isAdmin set. Both sequences stay lazy
            // over the finished users list.
            var leaderIds = users.Where(u => u.IsLeader).Select(u => u.UserId);
            var userIds = users.Select(u => u.UserId);

            return new DingTalkDepartment(id, name, parentId, order, leaderIds, userIds);
        }

        /// <summary>
        /// Returns only member IDs for one department from a single request. The id is an int here,
        /// while most other department calls take a long.
        /// </summary>
        public static async Task<IEnumerable<string>> GetDepartmentUserIdsAsync(
            HttpClient httpClient,
            string accessToken,
            int deptId)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/user/getDeptMember",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["deptId"] = deptId.ToString()
                });

            var jobj = await GetAsync(httpClient, endpoint, $"Get department '{deptId}' members");
            var users = jobj.Value<JArray>("userIds");

            // Lazy projection over the reply's userIds array; nothing is read until the caller
            // enumerates.
            var userIds = users.Select(i => i.Value<string>());

            return userIds;
        }

        /// <summary>
        /// Fetches one page of a department's members, with paging driven by the caller through
        /// offset and size. The mapping is deferred, so the JSON is re-read on each enumeration of
        /// the result.
        /// </summary>
        public static async Task<IEnumerable<DepartmentMember>> GetDepartmentMembersAsync(
            HttpClient httpClient,
            string accessToken,
            long deptId,
            int offset = 0,
            int size = 100)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/user/listbypage",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["department_id"] = deptId.ToString(),
                    ["offset"] = offset.ToString(),
                    ["size"] = size.ToString()
                });

            var jobj = await GetAsync(httpClient, endpoint, $"Get department members");
            var users = jobj.Value<JArray>("userlist");

            // Each member records the requested deptId rather than a value from the reply, and
            // isAdmin becomes IsLeader.
            return users.Select(i => new DepartmentMember
            {
                DepartmentId = deptId,
                UserId = i.Value<string>("userid"),
                IsLeader = i.Value<bool>("isAdmin")
            });
        }

        /// <summary>
        /// Fetches the user and department IDs that the token is authorized for; all field parsing
        /// happens in the DingTalkAuthedScopes constructor.
        /// </summary>
        public static async Task<DingTalkAuthedScopes> GetAuthedScopesAsync(
            HttpClient httpClient,
            string accessToken)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/auth/scopes",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken
                });

            var jobj = await GetAsync(httpClient, endpoint, "Get authorized departments");

            return new DingTalkAuthedScopes(jobj);
        }

        /// <summary>
        /// Returns the direct child department ids, or, with recursion, also every descendant.
        /// Direct children come first, followed by the descendants gathered for each child. Every
        /// recursive level builds its own TasksThrottle with the same maxConcurrentRequests.
        /// </summary>
        public static async Task<IEnumerable<long>> GetSubDepartmentIdsAsync(
            HttpClient httpClient,
            string accessToken,
            long deptId,
            int maxConcurrentRequests,
            bool recursion = false)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/department/list_ids",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken,
                    ["id"] = deptId.ToString()
                });

            var jobj = await GetAsync(httpClient, endpoint, "Get sub departments");
            var subDepartmentIds = jobj.Value<JArray>("sub_dept_id_list");

            // A department with no children yields an empty sequence, so recursion stops there
            // without making further calls.
            var ids = subDepartmentIds.Select(i => i.Value<long>());
            if (recursion)
            {
                var idsList = await new TasksThrottle<long, IEnumerable<long>>(
                    ids,
                    id => GetSubDepartmentIdsAsync(httpClient, accessToken, id, maxConcurrentRequests, recursion),
                    maxConcurrentRequests).RunAsync();

                // ids is still a lazy projection over the JArray, so the combined sequence
                // re-reads it on each enumeration; duplicates are not removed.
                ids = ids.Concat(idsList.SelectMany(id => id));
            }

            return ids;
        }

        /// <summary>
        /// Reads every role page. size and offset travel in the POST body, while the token stays in
        /// the query string. With the defaults, a hasMore reply triggers further calls at offset
        /// 80, then 160, and so on, each appending its page, so the recursion depth equals the page
        /// count.
        /// </summary>
        public static async Task<IEnumerable<DingTalkRole>> GetAllRolesAsync(
            HttpClient httpClient,
            string accessToken,
            int size = 80,
            int offset = 0)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/topapi/role/list",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken
                });

            var jobj = await PostAsync(httpClient, endpoint, "Get role list", new { size, offset });
            var result = jobj.Value<JObject>("result");

            var list = result.Value<JArray>("list");
            // Flattens each role group into DingTalkRole entries that carry the group's id and
            // name next to the role's own id and name.
            var roles = list.SelectMany(g =>
            {
                var groupId = g.Value<long>("groupId");
                var groupName = g.Value<string>("name");
                var jgroups = g.Value<JArray>("roles");
                return jgroups.Select(r =>
                {
                    var id = r.Value<long>("id");
                    var name = r.Value<string>("name");
                    return new DingTalkRole(groupId, groupName, id, name);
                });
            });

            var hasMore = result.Value<bool>("hasMore");
            if (hasMore)
            {
                var moreRoles = await GetAllRolesAsync(httpClient, accessToken, size, offset + size);
                roles = roles.Concat(moreRoles);
            }

            return roles;
        }

        /// <summary>
        /// Uses the same recursive hasMore paging as GetAllRolesAsync. It returns the requested
        /// roleId paired with the user IDs collected from all pages.
        /// </summary>
        public static async Task<(long RoleId, IEnumerable<string> UserIds)> GetRoleMembersAsync(
            HttpClient httpClient,
            string accessToken,
            long roleId,
            int size = 80,
            int offset = 0)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/topapi/role/simplelist",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken
                });

            var jobj = await PostAsync(httpClient, endpoint, "Get role members", new { roleId, size, offset });
            var result = jobj.Value<JObject>("result");

            var list = result.Value<JArray>("list");
            var userIds = list.Select(u => u.Value<string>("userid"));

            var hasMore = result.Value<bool>("hasMore");
            if (hasMore)
            {
                var moreUserIds = await GetRoleMembersAsync(httpClient, accessToken, roleId, size, offset + size);
                // Only the UserIds of the recursive result are appended; its RoleId is the same
                // value passed in.
                userIds = userIds.Concat(moreUserIds.UserIds);
            }

            return (roleId, userIds);
        }

        /// <summary>
        /// Authenticates with appId and a signature computed from the timestamp and appSecret, not
        /// with an access token. The timestamp is produced once so that the same string is both
        /// signed and sent.
        /// </summary>
        public static async Task<DingTalkSimpleUserInfo> GetSimpleUserInfoByTmpAuthCodeAsync(
            HttpClient httpClient,
            string tmpAuthCode,
            string appId,
            string appSecret)
        {
            var timestamp = DingTalkSignature.GetTimeStamp().ToString();
            var signature = DingTalkSignature.Sign(timestamp, appSecret);
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/sns/getuserinfo_bycode",
                new Dictionary<string, string>
                {
                    ["accessKey"] = appId,
                    ["timestamp"] = timestamp,
                    ["signature"] = signature
                });

            // The temporary auth code goes in the JSON body, and only the user_info object of the
            // reply is mapped.
            var jobj = await PostAsync(httpClient, endpoint, "GetSimpleUserInfoByTmpAuthCode", new { tmp_auth_code = tmpAuthCode });
            var userInfo = jobj.Value<JObject>("user_info");
            return userInfo.ToObject<DingTalkSimpleUserInfo>();
        }

        /// <summary>
        /// Looks up the userid for a unionid with a single GET request.
        /// </summary>
        public static async Task<string> GetUserIdFromUnionIdAsync(
            HttpClient httpClient,
            string accessToken,
            string unionId)
        {
            var endpoint = QueryHelpers.AddQueryString(
                 DingTalkHttpClients.ApiBaseAddress + "/user/getUseridByUnionid",
                 new Dictionary<string, string>
                 {
                     ["access_token"] = accessToken,
                     ["unionid"] = unionId
                 });

            var jobj = await GetAsync(httpClient, endpoint, "GetUserIdFromUnionId");
            var userId = jobj.Value<string>("userid");

            return userId;
        }

        /// <summary>
        /// agent_id goes in the JSON body. The whole reply, including errcode, is deserialized into
        /// DingTalkAppVisibleScopes.
        /// </summary>
        public static async Task<DingTalkAppVisibleScopes> GetAppVisibleScopesAsync(
            HttpClient httpClient,
            string accessToken,
            int agentId)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/microapp/visible_scopes",
                new Dictionary<string, string>
                {
                    ["access_token"] = accessToken
                });

            var jobj = await PostAsync(httpClient, endpoint, "Get application visible scopes", new { agent_id = agentId });
            return jobj.ToObject<DingTalkAppVisibleScopes>();
        }

        /// <summary>
        /// Posts the provider name, user ID and token as form fields to the given address. Unlike
        /// the other calls, it throws only on a failed HTTP status and does not check errcode.
        /// </summary>
        public static async Task<(bool success, string errorCode)> PostExternalUserCredentialAsync(
            HttpClient httpClient,
            string address,
            string userId,
            string accessToken)
        {
            string responseContent = string.Empty;

            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Provider", "DingTalk"),
                new KeyValuePair<string, string>("UserId", userId),
                new KeyValuePair<string, string>("AccessToken", accessToken)
            };

            using (var content = new FormUrlEncodedContent(parameters))
            using (var response = await httpClient.PostAsync(address, content))
            {
                responseContent = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Post external user credential failed, status code: {response.StatusCode}, content: {responseContent}");
                }
            }
            var jobj = JsonConvert.DeserializeObject<JObject>(responseContent);
            var success = jobj.Value<bool>("success");
            // On success the second item is the reply's code field; otherwise it is the err field.
            return (success, success ? jobj.Value<string>("code") : jobj.Value<string>("err"));
        }
    }
}
