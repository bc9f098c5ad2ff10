namespace GrapeCity.Enterprise.Server.Semantic.Validation
{
    /// <summary>
    /// Represents a resource type.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "Validation",
        fileName: "ResourceType.cs")]
    public enum ResourceType
    {
        /// <summary>
        /// Semantic model resource.
        /// </summary>
        SemanticModel,

        /// <summary>
        /// Semantic report resource.
        /// </summary>
        SemanticReport,

        /// <summary>
        /// Stryker report resource.
        /// </summary>
        StrykerReport,

        /// <summary>
        /// ActiveReport resource.
        /// </summary>
        ActiveReport,

        /// <summary>
        /// CodeBasedSectionReport resource.
        /// </summary>
        CodeBasedSectionReport,

        /// <summary>
        /// Theme resource.
        /// </summary>
        Theme,

        /// <summary>
        /// Style resource.
        /// </summary>
        Style,

        /// <summary>
        /// Assembly reference.
        /// </summary>
        Assembly,

        /// <summary>
        /// Style sheet resource.
        /// </summary>
        StyleSheet
    }
}
