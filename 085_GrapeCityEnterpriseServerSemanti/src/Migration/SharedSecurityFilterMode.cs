namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Provides variants of semantic model generation.
    /// </summary>
    public enum SharedSecurityFilterMode
    {
        /// <summary>
        /// Does not generate relations to an entity containing the security filter.
        /// </summary>
        NoRefs,

        /// <summary>
        /// Generates all relations to an entity containing the security filter from the original semantic model.
        /// </summary>
        WithRefs
    }
}
