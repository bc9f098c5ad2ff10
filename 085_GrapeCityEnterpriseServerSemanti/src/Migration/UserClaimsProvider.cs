/*
 * Defers claim lookup to a host-supplied delegate and invokes it afresh on every GetUserClaims
 * call with the caller's service provider, so nothing is cached between calls.
 */
using System;
using System.Security.Claims;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    internal class UserClaimsProvider : IUserClaimsProvider
    {
        private Func<IServiceProvider, ClaimsPrincipal> _funcGetClaims;

        public UserClaimsProvider(Func<IServiceProvider, ClaimsPrincipal> funcGetClaims)
        {
            _funcGetClaims = funcGetClaims;
        }

        public ClaimsPrincipal GetUserClaims(IServiceProvider serviceProvider)
        {
            return _funcGetClaims(serviceProvider);
        }
    }
}
