using System;
using System.Security.Claims;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Provides functionality to get user claims.
    /// </summary>
    internal interface IUserClaimsProvider
    {
        /// <summary>
        /// Returns the <see cref="ClaimsPrincipal"/> object.
        /// </summary>
        /// <param name="serviceProvider">A <see cref="IServiceProvider"/> instance.</param>
        /// <returns>A <see cref="ClaimsPrincipal"/> instance containing the user claims.</returns>
        ClaimsPrincipal GetUserClaims(IServiceProvider serviceProvider);
    }
}
