namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    /// <summary>
    /// Define an area (scope) in which to generate a semantic logical model.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "GeneratorFactory.cs")]
    public enum GeneratorScope
    {
        /// <summary>
        /// Generates an attribute with its dependent objects within an existing structure.
        /// </summary>
        Attribute,
        /// <summary>
        /// Generates a new entity and a role with its dependent objects within an existing structure.
        /// </summary>
        Role,
        /// <summary>
        /// Generates a new structure.
        /// </summary>
        Entity
    }
}
