/*
 * String keys for user and organization context values and for claim names.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public static class ContextServiceConstrains
    {
        public const string UserContext = "UserContext";
        public const string OrganizationContext = "OrganizationContext";
        public const string Roles = "Roles";
        /// <summary>
        /// Casing differs between keys: some are PascalCase and others lowercase with underscores,
        /// so match the spelling exactly.
        /// </summary>
        public const string Name = "name";
        public const string Email = "Email";
        public const string PhoneNumber = "phone_number";
        public const string GivenName = "given_name";
        public const string FamilyName = "family_name";
        public const string FullName = "full_name";
        public const string OrganizationId = "OrganizationId";
        public const string OrganizationName = "OrganizationName";
    }
}
