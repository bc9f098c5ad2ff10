// Stand-in for the DingTalk open API (oapi): answers the calls of the DingTalk login provider from a
// StandInDirectory.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudLoginApiStandIn
{
    public class DingTalkStandIn : LoopbackApiServer
    {
        public DingTalkStandIn(StandInDirectory directory, int port = 0) : base(directory, port)
        {
        }

        protected override JObject Handle(string method, string path, NameValueCollection query, JObject body)
        {
            if (path == "/gettoken")
                return IssueToken(query["appkey"], query["appsecret"]);
            if (!IsValidToken(query))
                return Error(40014, "invalid access_token");

            var d = Directory;
            switch (path)
            {
                case "/microapp/visible_scopes":
                    if (body?.Value<long>("agent_id") != d.AgentId)
                        return Error(40056, "invalid agentid");
                    return Ok(new JObject
                    {
                        ["isHidden"] = false,
                        ["deptVisibleScopes"] = new JArray(d.VisibleDepartments),
                        ["userVisibleScopes"] = new JArray(d.VisibleUsers)
                    });

                case "/department/list_ids":
                    {
                        var id = long.Parse(query["id"]);
                        return Ok(new JObject { ["sub_dept_id_list"] = new JArray(d.Departments.Where(x => x.ParentId == id).Select(x => x.Id)) });
                    }

                case "/department/get":
                    {
                        var dept = d.Departments.FirstOrDefault(x => x.Id == long.Parse(query["id"]));
                        if (dept == null)
                            return Error(60003, "department not found");
                        var result = new JObject { ["id"] = dept.Id, ["name"] = dept.Name, ["order"] = dept.Order };
                        if (dept.ParentId != 0)
                            result["parentid"] = dept.ParentId;
                        return Ok(result);
                    }

                case "/user/listbypage":
                    {
                        var id = long.Parse(query["department_id"]);
                        var offset = int.Parse(query["offset"]);
                        var size = int.Parse(query["size"]);
                        var members = d.Users.Where(u => u.Departments.Contains(id)).ToList();
                        var page = members.Skip(offset).Take(size)
                            .Select(u => new JObject { ["userid"] = u.UserId, ["name"] = u.Name, ["isAdmin"] = u.Leads.Contains(id) });
                        return Ok(new JObject { ["hasMore"] = offset + size < members.Count, ["userlist"] = new JArray(page) });
                    }

                case "/user/get":
                    {
                        var user = d.Users.FirstOrDefault(u => u.UserId == query["userid"]);
                        if (user == null)
                            return Error(60121, "user not found");
                        return Ok(new JObject
                        {
                            ["userid"] = user.UserId,
                            ["name"] = user.Name,
                            ["email"] = user.Email,
                            ["mobile"] = user.Mobile,
                            ["avatar"] = user.Avatar,
                            ["active"] = true,
                            ["department"] = new JArray(user.Departments)
                        });
                    }

                case "/user/getuserinfo":
                    return d.AuthCodes.TryGetValue(query["code"] ?? "", out var userId)
                        ? Ok(new JObject { ["userid"] = userId })
                        : Error(40078, "invalid code");

                case "/topapi/role/list":
                    {
                        var groups = d.Roles.GroupBy(r => r.GroupId).ToList();
                        var size = body.Value<int>("size");
                        var offset = body.Value<int>("offset");
                        var list = groups.Skip(offset).Take(size).Select(g => new JObject
                        {
                            ["groupId"] = g.Key,
                            ["name"] = g.First().GroupName,
                            ["roles"] = new JArray(g.Select(r => new JObject { ["id"] = r.Id, ["name"] = r.Name }))
                        });
                        return Ok(new JObject { ["result"] = new JObject { ["hasMore"] = offset + size < groups.Count, ["list"] = new JArray(list) } });
                    }

                case "/topapi/role/simplelist":
                    {
                        var role = d.Roles.FirstOrDefault(r => r.Id == body.Value<long>("roleId"));
                        if (role == null)
                            return Error(40001, "role not found");
                        var size = body.Value<int>("size");
                        var offset = body.Value<int>("offset");
                        var list = role.Users.Skip(offset).Take(size)
                            .Select(id => new JObject { ["userid"] = id, ["name"] = d.Users.FirstOrDefault(u => u.UserId == id)?.Name });
                        return Ok(new JObject { ["result"] = new JObject { ["hasMore"] = offset + size < role.Users.Count, ["list"] = new JArray(list) } });
                    }

                case "/topapi/message/corpconversation/asyncsend_v2":
                    if (body?.Value<string>("agent_id") != d.AgentId.ToString())
                        return Error(40056, "invalid agentid");
                    lock (d.Messages)
                    {
                        d.Messages.Add(body);
                        return Ok(new JObject { ["task_id"] = d.Messages.Count, ["request_id"] = System.Guid.NewGuid().ToString("N") });
                    }
            }
            return null;
        }
    }
}
