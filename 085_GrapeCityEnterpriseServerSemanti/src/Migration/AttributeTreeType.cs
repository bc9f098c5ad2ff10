namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Lists attribute tree types
    /// </summary>
    public enum AttributeTreeType
    {
        /// <summary>
        /// All available attributes
        /// </summary>
        AllAttributes,

        /// <summary>
        /// Attributes that both available and supported by security filter
        /// </summary>
        SecurityFilterAvailableAttributes,

        /// <summary>
        /// Existing security filters
        /// </summary>
        ExistingSecurityFilters,

        // The names the model editor's attribute-tree route is called with.
        AttributeTree = AllAttributes,
        SecurityFilterAttributeTree = SecurityFilterAvailableAttributes,
        SecurityFilterExistingFilterTree = ExistingSecurityFilters
    }
}
