// Stand-in for the DingTalk / WeChat Work server APIs: the directory data the stand-in answers from.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CloudLoginApiStandIn
{
    public class StandInDepartment
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ParentId { get; set; }
        public int Order { get; set; }
    }

    public class StandInUser
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Avatar { get; set; }
        public List<long> Departments { get; set; } = new();
        /// <summary>Departments (of Departments) the user leads.</summary>
        public List<long> Leads { get; set; } = new();
    }

    /// <summary>A DingTalk role (in a role group) or a WeChat Work tag.</summary>
    public class StandInRole
    {
        public long GroupId { get; set; }
        public string GroupName { get; set; }
        public long Id { get; set; }
        public string Name { get; set; }
        public List<string> Users { get; set; } = new();
    }

    public class StandInDirectory
    {
        /// <summary>App key / corp id and secret that get an access token.</summary>
        public string Key { get; set; }
        public string Secret { get; set; }
        public long AgentId { get; set; }
        public List<StandInDepartment> Departments { get; set; } = new();
        public List<StandInUser> Users { get; set; } = new();
        public List<StandInRole> Roles { get; set; } = new();
        /// <summary>What the app may see: departments (with their sub-departments), single users, tags.</summary>
        public List<long> VisibleDepartments { get; set; } = new();
        public List<string> VisibleUsers { get; set; } = new();
        public List<long> VisibleRoles { get; set; } = new();
        /// <summary>Sign-in auth codes and the user each one stands for.</summary>
        public Dictionary<string, string> AuthCodes { get; set; } = new();
        /// <summary>Message bodies received, in order.</summary>
        public List<JObject> Messages { get; } = new();
    }
}
