/*
 * Holds the user IDs and department IDs that an access token is authorized for. It is built either
 * from ready-made sequences or from the JSON reply of the authorization-scope request. Both lists
 * are materialized once in the constructor, and the same list instances are returned afterwards.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkAuthedScopes
    {
        private readonly List<string> _authedUsers;
        private readonly List<long> _authedDepts;

        protected DingTalkAuthedScopes() { }

        public DingTalkAuthedScopes(IEnumerable<string> authedUsers, IEnumerable<long> authedDepts)
        {
            this._authedUsers = authedUsers.ToList();
            this._authedDepts = authedDepts.ToList();
        }

        public DingTalkAuthedScopes(JObject obj)
        {
            // Expects the reply shaped as an auth_org_scopes object holding authed_user (strings)
            // and authed_dept (read as 64-bit numbers) arrays.
            var orgScopes = obj.Value<JObject>("auth_org_scopes");
            var jusers = orgScopes.Value<JArray>("authed_user");
            this._authedUsers = jusers.Select(u => u.Value<string>()).ToList();

            var jdepts = orgScopes.Value<JArray>("authed_dept");
            this._authedDepts = jdepts.Select(d => d.Value<long>()).ToList();
        }

        public List<string> AuthedUsers => this._authedUsers;

        public List<long> AuthedDepts => this._authedDepts;
    }
}
