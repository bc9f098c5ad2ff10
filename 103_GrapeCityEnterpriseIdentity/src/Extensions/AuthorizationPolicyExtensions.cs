using System;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Identity.Extensions
{
    /// <summary>
    /// The admin API's policies, read from the "role" claims the service issues: global roles by
    /// name, organisation roles as "&lt;tenant id&gt;$&lt;name&gt;".
    /// </summary>
    public static class AuthorizationPolicyExtensions
    {
        public static IServiceCollection AddAuthorizationPolicies(this IServiceCollection services)
        {
            services.AddAuthorization(options =>
            {
                // The system administrator.
                options.AddPolicy("AdminOnly", policy => policy.RequireAuthenticatedUser()
                    .RequireAssertion(context => context.User.Claims.Any(c =>
                        c.Type == "role" && string.Equals(c.Value, RoleStorageConsts.RoleAdmin.Name, StringComparison.OrdinalIgnoreCase))));

                // The system administrator, or the administrator of the organisation signed in to.
                options.AddPolicy("OrgAdmin", policy => policy.RequireAuthenticatedUser()
                    .RequireAssertion(context =>
                    {
                        var tenantId = context.User.Claims.FirstOrDefault(c => string.Equals(c.Type, "tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;
                        return context.User.Claims.Where(c => c.Type == "role").Any(c =>
                            string.Equals(c.Value, RoleStorageConsts.RoleAdmin.Name, StringComparison.OrdinalIgnoreCase)
                            || (tenantId != null && string.Equals(c.Value, tenantId + "$" + RoleStorageConsts.RoleOrgAdminName, StringComparison.OrdinalIgnoreCase)));
                    }));
            });
            return services;
        }
    }

    /// <summary>
    /// The outcome of a failed remote sign-in as written back to the browser.
    /// </summary>
    public class Result<TMessage, TError, TProperties>
    {
        public Result(TMessage message, TError error, TProperties properties)
        {
            Message = message;
            Error = error;
            Properties = properties;
        }

        public TMessage Message { get; }

        public TError Error { get; }

        public TProperties Properties { get; }
    }
}
