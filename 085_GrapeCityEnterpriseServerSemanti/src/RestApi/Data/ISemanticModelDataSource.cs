using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    /// <summary>
    /// Defines methods for working with semantic model.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "SemanticModelDataSources.cs")]
    internal interface ISemanticModelDataSource
    {
        /// <summary>
        /// Inserts new role to semantic model.
        /// </summary>
        /// <param name="generatorFactory">The generator factory.</param>
        /// <param name="model">The semantic model.</param>
        /// <param name="entity1">The one entity in relation.</param>
        /// <param name="entity2">The other entity in relation.</param>
        /// <param name="relationName">The relation name in relational model.</param>
        /// <param name="name">The new role name.</param>
        /// <param name="description">The new role description.</param>
        /// <returns>The id of inserted role.</returns>
        Guid InsertRole(IGeneratorFactory generatorFactory, SemanticModel model
            , Entity entity1, Entity entity2, string relationName
            , string name, string description);

        /// <summary>
        /// Removes role from semantic model.
        /// </summary>
        /// <param name="role">The <see cref="Role"/> instance to be removed.</param>
        void RemoveRole(Role role);
    }
}
