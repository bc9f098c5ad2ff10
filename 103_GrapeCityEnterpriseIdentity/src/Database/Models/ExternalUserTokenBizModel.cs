using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of an external user's stored token.
    /// </summary>
    public class ExternalUserTokenBizModel
    {
        public string Id { get; set; }

        public string UserId { get; set; }

        public string Provider { get; set; }

        public string Token { get; set; }

        public Dictionary<string, string> CustomParams { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
