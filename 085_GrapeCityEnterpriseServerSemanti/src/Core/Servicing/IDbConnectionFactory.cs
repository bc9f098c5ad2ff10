using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Servicing
{
    /// <summary>
    /// Provides functionality to get a database connection using a <see cref="ConnectionString"/>.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "Core",
        fileName: "IDbConnectionFactory.cs")]
    public interface IDbConnectionFactory
    {
        /// <summary>
        /// Creates the database connection using the specified connection string and data provider name.
        /// </summary>
        IDbConnection Create(string connectionString, string dataProvider = null);

        /// <summary>
        /// Creates the instance of <see cref="SyntaxProvider"/> for the specified data provider.
        /// </summary>
        SyntaxProvider CreateSyntaxProvider(string dataProvider);
    }
}
