/*
 * Reads the current user's claims once, at construction, and wraps them in a user context that
 * every later GetUserContext call returns.
 */
using System;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.Migration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "UserContextProvider.cs")]
	sealed class UserContextProvider : IUserContextProvider
	{
		private readonly UserContext _userContext;

		public UserContextProvider(IServiceProvider serviceProvider, IUserClaimsProvider userClaimsProvider)
		{
			var userClaims = userClaimsProvider.GetUserClaims( serviceProvider );
			_userContext = new CyravexUserContext(userClaims);
		}


		/// <summary>
		/// Returns the same instance on every call, so claims that change after construction are
		/// not seen.
		/// </summary>
		public UserContext GetUserContext()
		{
			return _userContext;
		}
	}
}
