using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Data
{
    /// <summary>
    /// Provides <see cref="EntityHierarchyData"/> instance.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln"
        , projectName: "Management"
        , fileName: "EntityHierarchyDataSource.cs")]
    internal interface IHierarchyDataFactory
    {
        /// <summary>
        /// Creates the new instance of <see cref="EntityHierarchyData"/> with default properties.
        /// </summary>
        /// <returns>The new instance of <see cref="EntityHierarchyData"/>.</returns>
        EntityHierarchyData Create();

        /// <summary>
        /// Creates the new instance of <see cref="EntityHierarchyData"/> with specified parent and role.
        /// </summary>
        /// <param name="parent">The parent <see cref="EntityHierarchyData"/> instance.</param>
        /// <param name="role">The role for finding child entities.</param>
        /// <returns>The new instance of <see cref="EntityHierarchyData"/>.</returns>
        EntityHierarchyData Create(EntityHierarchyData parent, Role role);
    }
}
