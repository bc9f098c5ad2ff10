using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Validation.Servicing
{
    /// <summary>
    /// Provides functionality to convert connection string and build user context keys.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "Validation",
        fileName: "IUserKeysResolver.cs")]
    public interface IUserKeysResolver
    {
        /// <summary>
        /// Returns all managed context keys.
        /// </summary>
        /// <returns>The collection of user context key names.</returns>
        IEnumerable<string> GetUserContextKeys();

        /// <summary>
        /// Converts specified connection string to actual connection string.
        /// </summary>
        /// <param name="connection">The connection string to be converted.</param>
        /// <returns>The <see cref="string"/> containing value in actual connection string.</returns>
        string ConvertConnectionString(string connection);

        /// <summary>
        /// Converts specified expression to actual value, which is depended on user context.
        /// </summary>
        /// <param name="expression">The expression value to be converted.</param>
        /// <returns>The <see cref="object"/> containing actual expression value.</returns>
        object ConvertUserExpression(Expression expression);

        /// <summary>
        /// Gets a value indicating whether user context key collection is empty.
        /// </summary>
        /// <value><see langword="true"/> if user context key collection is empty, otherwise, <see langword="false"/>.</value>
        bool IsEmpty { get; }

        /// <summary>
        /// Determines whether the user context key collection contains a specific key.
        /// </summary>
        /// <param name="key">The key to locate in the user context key collection.</param>
        /// <returns><see langword="true"/> if user context key collection contains a specific key, otherwise, <see langword="false" />.</returns>
        bool Contains(string key);
    }
}
