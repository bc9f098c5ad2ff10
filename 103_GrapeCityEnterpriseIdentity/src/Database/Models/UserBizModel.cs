using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of a user as the API returns it; the password hash stays out.
    /// </summary>
    public class UserBizModel
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Avatar { get; set; }

        public bool Enabled { get; set; }

        public string ProviderId { get; set; }

        public DateTime CreationTime { get; set; }

        public string OrganizationIdPath { get; set; }

        public IEnumerable<string> Roles { get; set; }

        public IEnumerable<string> Tenants { get; set; }

        public Dictionary<string, IEnumerable<string>> CustomizeProperties { get; set; }
    }
}
