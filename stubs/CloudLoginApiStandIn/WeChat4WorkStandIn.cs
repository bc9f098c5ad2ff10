// Stand-in for the WeChat Work server API (qyapi, /cgi-bin): answers the calls of the WeChat Work
// login provider and its controller from a StandInDirectory.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudLoginApiStandIn
{
    public class WeChat4WorkStandIn : LoopbackApiServer
    {
        public WeChat4WorkStandIn(StandInDirectory directory, int port = 0) : base(directory, port)
        {
        }

        private IEnumerable<StandInDepartment> WithDescendants(long id)
        {
            foreach (var dept in Directory.Departments.Where(x => x.Id == id))
            {
                yield return dept;
                foreach (var child in Directory.Departments.Where(x => x.ParentId == id).SelectMany(x => WithDescendants(x.Id)))
                    yield return child;
            }
        }

        private static JObject UserJson(StandInUser user)
        {
            return new JObject
            {
                ["userid"] = user.UserId,
                ["name"] = user.Name,
                ["email"] = user.Email,
                ["mobile"] = user.Mobile,
                ["avatar"] = user.Avatar,
                ["department"] = new JArray(user.Departments),
                ["is_leader_in_dept"] = new JArray(user.Departments.Select(id => user.Leads.Contains(id) ? 1 : 0))
            };
        }

        protected override JObject Handle(string method, string path, NameValueCollection query, JObject body)
        {
            if (path == "/cgi-bin/gettoken")
                return IssueToken(query["corpid"], query["corpsecret"]);
            if (!IsValidToken(query))
                return Error(40014, "invalid access_token");

            var d = Directory;
            switch (path)
            {
                case "/cgi-bin/agent/get":
                    if (query["agentid"] != d.AgentId.ToString())
                        return Error(40056, "invalid agentid");
                    return Ok(new JObject
                    {
                        ["agentid"] = d.AgentId,
                        ["allow_userinfos"] = new JObject { ["user"] = new JArray(d.VisibleUsers.Select(u => new JObject { ["userid"] = u })) },
                        ["allow_partys"] = new JObject { ["partyid"] = new JArray(d.VisibleDepartments) },
                        ["allow_tags"] = new JObject { ["tagid"] = new JArray(d.VisibleRoles) }
                    });

                case "/cgi-bin/department/list":
                    {
                        var depts = query["id"] == null ? d.Departments : WithDescendants(long.Parse(query["id"]));
                        return Ok(new JObject
                        {
                            ["department"] = new JArray(depts.Select(x => new JObject { ["id"] = x.Id, ["name"] = x.Name, ["parentid"] = x.ParentId, ["order"] = x.Order }))
                        });
                    }

                case "/cgi-bin/user/list":
                    {
                        var id = long.Parse(query["department_id"]);
                        var ids = query["fetch_child"] == "1" ? WithDescendants(id).Select(x => x.Id).ToList() : new List<long> { id };
                        var users = d.Users.Where(u => u.Departments.Any(ids.Contains)).Select(UserJson);
                        return Ok(new JObject { ["userlist"] = new JArray(users) });
                    }

                case "/cgi-bin/user/get":
                    {
                        var user = d.Users.FirstOrDefault(u => u.UserId == query["userid"]);
                        return user == null ? Error(60111, "userid not found") : Ok(UserJson(user));
                    }

                case "/cgi-bin/user/getuserinfo":
                    return d.AuthCodes.TryGetValue(query["code"] ?? "", out var userId)
                        ? Ok(new JObject { ["UserId"] = userId, ["DeviceId"] = "" })
                        : Error(40029, "invalid code");

                case "/cgi-bin/tag/list":
                    return Ok(new JObject { ["taglist"] = new JArray(d.Roles.Select(r => new JObject { ["tagid"] = r.Id, ["tagname"] = r.Name })) });

                case "/cgi-bin/tag/get":
                    {
                        var tag = d.Roles.FirstOrDefault(r => r.Id.ToString() == query["tagid"]);
                        if (tag == null)
                            return Error(40068, "invalid tagid");
                        return Ok(new JObject
                        {
                            ["tagname"] = tag.Name,
                            ["userlist"] = new JArray(tag.Users.Select(id => new JObject { ["userid"] = id, ["name"] = d.Users.FirstOrDefault(u => u.UserId == id)?.Name })),
                            ["partylist"] = new JArray()
                        });
                    }

                case "/cgi-bin/message/send":
                    {
                        if (body?.Value<string>("agentid") != d.AgentId.ToString())
                            return Error(40056, "invalid agentid");
                        var toUsers = (body.Value<string>("touser") ?? "").Split('|', System.StringSplitOptions.RemoveEmptyEntries);
                        var invalid = toUsers.Where(u => u != "@all" && d.Users.All(x => x.UserId != u));
                        lock (d.Messages)
                            d.Messages.Add(body);
                        return Ok(new JObject { ["invaliduser"] = string.Join("|", invalid), ["msgid"] = System.Guid.NewGuid().ToString("N") });
                    }
            }
            return null;
        }
    }
}
