using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    /// <summary>
    /// Provides functionality to get user context.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "IUserContextProvider.cs")]
    public interface IUserContextProvider
    {
        /// <summary>
        /// Returns the <see cref="UserContext"/> object.
        /// </summary>
        /// <returns>The current <see cref="UserContext"/> object.</returns>
        UserContext GetUserContext();
    }
}
