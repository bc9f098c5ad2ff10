/*
 * Holds a string constant used as an HTTP client name.
 */
namespace GrapeCity.Enterprise.Identity
{
    public static class HttpClients
    {
        /// <summary>
        /// 访问IDS并且Trust All的Client
        /// </summary>
        public const string IdentityService = "identity-service";
    }
}
