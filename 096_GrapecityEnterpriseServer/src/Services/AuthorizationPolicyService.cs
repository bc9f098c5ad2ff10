using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// The server's authorization policies ("AdminOnly", "OrgAdmin" in the [Authorize] attributes).
    /// They are the identity service's (103 AuthorizationPolicyExtensions), so the server and the
    /// identity API judge administrators the same way. Adding them again after AddIdentityService
    /// replaces each policy with the same definition.
    /// </summary>
    public static class AuthorizationPolicyService
    {
        public static IServiceCollection AddAuthorizationPolicies(IServiceCollection services)
        {
            return AuthorizationPolicyExtensions.AddAuthorizationPolicies(services);
        }
    }
}
