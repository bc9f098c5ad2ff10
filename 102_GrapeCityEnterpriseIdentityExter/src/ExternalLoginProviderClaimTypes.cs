/*
 * String constants naming the claim types that external login providers use for user id, subject,
 * name, email, role and avatar.
 */
namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public static class ExternalLoginProviderClaimTypes
    {
        public const string UserId = "userid";

        public const string Subject = "sub";

        public const string Name = "name";

        public const string Email = "email";

        public const string Role = "role";

        public const string Avatar = "avatar";
    }
}
