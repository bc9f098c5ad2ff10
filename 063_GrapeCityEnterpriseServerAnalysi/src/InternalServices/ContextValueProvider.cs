/*
 * Resolves security-filter context values from a user's claims. The claims are copied into a list
 * once, at construction, either from the current HTTP context or from a given sequence. Both
 * lookups filter that list by claim type, ignoring case. Organization lookups prefix the property
 * name with "tenant$", while user lookups use the name as given. When no claim matches, or no
 * claims were available, a ContextNotFoundException naming the property and context type is thrown
 * instead of an empty array being returned.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;

using Microsoft.AspNetCore.Http;

using System.Security.Claims;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class ContextValueProvider : IContextValueProvider
    {
        private readonly List<Claim> _userClaims;

        public ContextValueProvider(IHttpContextAccessor httpContextAccessor)
        {
            // This is null when there is no HTTP context or user, so every later lookup throws.
            _userClaims = httpContextAccessor.HttpContext?.User?.Claims?.ToList();
        }

        internal ContextValueProvider(IEnumerable<Claim> claims)
        {
            _userClaims = claims?.ToList();
        }

        public string[] GetOrganizationContextValues(string organizationContextPropertyName)
        {
            // For example, the property "region" matches claims of type "tenant$Region", and each
            // matching claim adds one value.
            var metaRelatives = _userClaims?.Where(claim => claim.Type.Equals($"tenant${organizationContextPropertyName}", StringComparison.OrdinalIgnoreCase))?
                                            .Select(claim => claim.Value)?
                                            .ToArray();

            if (metaRelatives is null || metaRelatives.Length == 0)
            {
                throw new ContextNotFoundException
                {
                    ContextName = organizationContextPropertyName,
                    ContextType = SecurityFilterContextType.OrganizationContext,
                };
            }

            return metaRelatives;
        }

        public string[] GetUserContextValues(string userContextPropertyName)
        {
            // Unlike the organization lookup, the claim type must equal the property name itself.
            var metaRelatives = _userClaims?.Where(claim => claim.Type.Equals(userContextPropertyName, StringComparison.OrdinalIgnoreCase))?.Select(claim => claim.Value)?.ToArray();

            if (metaRelatives is null || metaRelatives.Length == 0)
            {
                throw new ContextNotFoundException
                {
                    ContextName = userContextPropertyName,
                    ContextType = SecurityFilterContextType.UserContext,
                };
            }

            return metaRelatives;
        }
    }
}
