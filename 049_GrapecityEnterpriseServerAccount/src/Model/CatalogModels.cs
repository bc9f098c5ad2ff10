/*
 * Data shapes for the account service: URL generation options, stored integration tokens and their
 * request and view forms, role document column records, user info and permission lists.
 * IntegrationToken and RoleDocumentColumn are the types the migration code queries and writes
 * through the storage session.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Account.Model
{
    public class GenerateUrlViewModel
    {
        public string Id { get; set; }
        public string Edition { get; set; }
        public bool HideAvatarMenu { get; set; }
        public bool HideWelcomeScreen { get; set; }
    }
    public class IntegrationToken
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// New tokens default to "reference_token" unless the caller sets another type.
        /// </summary>
        public string Type { get; set; } = "reference_token";
        /// <summary>
        /// Holds the protected token string that TokenGenerateMigrated rewrites.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Defaults to "integration" when no client id is given.
        /// </summary>
        public string ClientId { get; set; } = "integration";
        public string User { get; set; }
        public int ExpiresIn { get; set; }
        public string TokenType { get; set; }
        public string OrganizationPath { get; set; }
    }

    /// <summary>
    /// One record per role/column pair, so a role that may see n columns has n records. The Role
    /// value is what the v60 migration rewrites from "Everyone" to "global$Everyone".
    /// </summary>
    public class RoleDocumentColumn
    {
        [Index(false)]
        public string Role { get; set; }
        public string Column { get; set; }
    }

    public class SaveTokenViewModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string User { get; set; }
        /// <summary>
        /// These snake_case names match the field names access_token, expires_in and token_type, so
        /// a token response body binds without renaming.
        /// </summary>
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
        public string OrganizationPath { get; set; }
    }

    public class TokenViewModel
    {
        public string Id { get; set; }
        public string User { get; set; }
        public string Title { get; set; }
        public string Token { get; set; }
        public string Description { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ExpiredTime { get; set; }
        public string OrganizationPath { get; set; }
    }

    public class UserInfoDTO
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Provider { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime CreationTime { get; set; }
        public int Status { get; set; }
        public string FullName { get; set; }
    }

    public class UserPermissionsDTO
    {
        public List<string> Models { get; set; }
    }


}
