using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of users; columns as the model snapshot lists them.
    /// </summary>
    public class UserModel : BaseStorageModel<UserBizModel>
    {
        public UserModel()
        {
            Id = Guid.NewGuid().ToString();
            CreationTime = DateTime.UtcNow;
            Enabled = true;
            ProviderId = UserProviders.Local;
        }

        /// <summary>
        /// A user of the given provider, with no password.
        /// </summary>
        public UserModel(string id, string username, string providerId) : this()
        {
            Id = id;
            Username = username;
            ProviderId = providerId;
        }

        /// <summary>
        /// A local user; the password is kept only as its hash.
        /// </summary>
        public UserModel(string id, string username, string password, string email) : this()
        {
            Id = id;
            Username = username;
            PasswordHash = GrapeCity.Enterprise.Identity.Services.PasswordHasher.HashPassword(password);
            Email = email;
        }

        [Key] public string Id { get; set; }

        public string Avatar { get; set; }

        public DateTime CreationTime { get; set; }

        public string Email { get; set; }

        public bool Enabled { get; set; }

        public string FirstName { get; set; }

        public string FullName { get; set; }

        public string LastName { get; set; }

        public string Mobile { get; set; }

        public string OrganizationIdPath { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string PasswordHash { get; set; }

        public string ProviderId { get; set; }

        public string Username { get; set; }

        public UserAvatarModel UserAvatar { get; set; }

        public ICollection<UserClaimModel> ExtraClaims { get; set; }

        public ICollection<UserGroupModel> UserGroups { get; set; }

        public ICollection<UserPropertyModel> UserProperties { get; set; }

        public ICollection<UserRoleModel> UserRoles { get; set; }

        public ICollection<UserTenantModel> UserTenants { get; set; }

        /// <summary>
        /// Checks a password against the stored hash; users of other providers have none.
        /// </summary>
        public bool VerifyPassword(string password)
        {
            return !string.IsNullOrEmpty(PasswordHash) && GrapeCity.Enterprise.Identity.Services.PasswordHasher.VerifyPassword(password, PasswordHash);
        }

        /// <inheritdoc />
        public override UserBizModel ToBizModel()
        {
            return new UserBizModel
            {
                Id = Id,
                Username = Username,
                FirstName = FirstName,
                LastName = LastName,
                FullName = FullName,
                Email = Email,
                Mobile = Mobile,
                Avatar = Avatar,
                Enabled = Enabled,
                ProviderId = ProviderId,
                CreationTime = CreationTime,
                OrganizationIdPath = OrganizationIdPath,
                Roles = UserRoles?.Select(ur => ur.RoleId).ToList() ?? new List<string>(),
                Tenants = UserTenants?.Select(ut => ut.TenantId).ToList() ?? new List<string>(),
                CustomizeProperties = UserProperties?.Where(up => up.Property != null)
                    .GroupBy(up => up.Property.Name, up => up.PropertyValue)
                    .ToDictionary(g => g.Key, g => (IEnumerable<string>)g.ToList()) ?? new Dictionary<string, IEnumerable<string>>()
            };
        }

        /// <summary>
        /// The business model with the roles, tenants and properties given per user id (as built by a
        /// tenant's user list: roles and tenants with tenantName/roleName, properties with key/value).
        /// </summary>
        public UserBizModel ToBizModelWithRolesAndProperties<TRole, TTenant, TProperty>(
            IDictionary<string, IEnumerable<TRole>> userRoles,
            IDictionary<string, IEnumerable<TTenant>> userTenants,
            IDictionary<string, IEnumerable<TProperty>> userProperties)
        {
            var model = ToBizModel();
            if (userRoles != null && userRoles.TryGetValue(Id, out var roles))
            {
                model.Roles = roles.Select(r => (string)((dynamic)r).roleName).ToList();
            }

            if (userTenants != null && userTenants.TryGetValue(Id, out var tenants))
            {
                model.Tenants = tenants.Select(t => (string)((dynamic)t).tenantName).ToList();
            }

            if (userProperties != null && userProperties.TryGetValue(Id, out var properties))
            {
                model.CustomizeProperties = properties.Select(p => (dynamic)p)
                    .GroupBy(p => (string)p.key, p => (string)p.value)
                    .ToDictionary(g => g.Key, g => (IEnumerable<string>)g.ToList());
            }

            return model;
        }
    }
}
