using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A user as the admin API adds or changes it: the fields, the tenant and roles it goes into and
    /// its custom property values.
    /// </summary>
    public class UserViewModel
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Password { get; set; }

        public string Provider { get; set; }

        public bool Enabled { get; set; } = true;

        public string TenantId { get; set; }

        public string OrganizationIdPath { get; set; }

        public IEnumerable<string> Roles { get; set; } = new List<string>();

        public Dictionary<string, IEnumerable<string>> CustomizePropertyInfo { get; set; }

        /// <summary>
        /// The stored user; the password only as its hash, a local user when no provider is named.
        /// </summary>
        public UserModel ToUserModel()
        {
            var user = new UserModel
            {
                Id = string.IsNullOrEmpty(Id) ? Guid.NewGuid().ToString() : Id,
                Username = Username,
                FirstName = FirstName,
                LastName = LastName,
                FullName = FullName,
                Email = Email,
                Mobile = Mobile,
                Enabled = Enabled,
                ProviderId = string.IsNullOrEmpty(Provider) ? UserProviders.Local : Provider,
                OrganizationIdPath = OrganizationIdPath
            };
            if (!string.IsNullOrEmpty(Password))
            {
                user.PasswordHash = GrapeCity.Enterprise.Identity.Services.PasswordHasher.HashPassword(Password);
            }

            return user;
        }
    }
}
