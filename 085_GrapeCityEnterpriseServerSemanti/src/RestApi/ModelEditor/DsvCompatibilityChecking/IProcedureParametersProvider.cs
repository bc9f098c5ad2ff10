using GrapeCity.DataModel.SemanticModeling.Definition;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor.DsvCompatibilityChecking
{
    /// <summary>
    /// Defines methods for getting parameters for specific procedure.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "IProcedureParametersProvider.cs")]
    internal interface IProcedureParametersProvider
    {
        /// <summary>
        /// Gets the list of parameters for specified stored procedure.
        /// </summary>
        /// <param name="dataSourceView">The associated data source view.</param>
        /// <param name="schema">The owner schema.</param>
        /// <param name="name">The stored procedure name.</param>
        /// <returns>The list of parameters.</returns>
        IDictionary<string, KeyValuePair<DataType, Expression>> GetParameters(
            DataSourceView dataSourceView, string schema, string name);
    }
}
