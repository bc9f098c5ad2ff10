using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor.DsvCompatibilityChecking
{
    /// <summary>
    /// Defines methods for getting columns for specific procedure.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "IProcedureColumnsProvider.cs")]
    internal interface IProcedureColumnsProvider
    {
        /// <summary>
        /// Gets the list of columns for specified stored procedure.
        /// </summary>
        /// <param name="schema">The owner schema.</param>
        /// <param name="name">The stored procedure name.</param>
        /// <param name="parameters">The list of parameter values.</param>
        /// <param name="commandTimeout">The query execution time-out in seconds.</param>
        /// <returns>The list of columns.</returns>
        IEnumerable<Column> GetColumns(string schema, string name,
            IDictionary<string, object> parameters, int? commandTimeout);
    }
}
