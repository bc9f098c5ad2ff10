using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of an external provider's user with its extra attributes.
    /// </summary>
    public class ExternalUserBizModel
    {
        public string Id { get; set; }

        public string ExternalProvider { get; set; }

        public string ExternalUserId { get; set; }

        public string ExternalUserName { get; set; }

        public string ExternalUserEmail { get; set; }

        public string ExternalUserMobile { get; set; }

        public Dictionary<string, string> Attributes { get; set; }
    }
}
