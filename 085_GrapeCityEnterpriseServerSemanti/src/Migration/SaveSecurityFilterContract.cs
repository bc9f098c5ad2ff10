namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Security filter attributes
    /// </summary>
    public sealed class SaveSecurityFilterContract
    {
        /// <summary>
        /// Name of the filter
        /// </summary>
        public string FilterName { get; set; }

        /// <summary>
        /// Id of the attribute.
        /// </summary>
        public string AttributeId { get; set; }

        /// <summary>
        /// Filter expression of the filter
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// Supported User Context
        /// </summary>
        public string UserContextKey { get; set; }
    }
}
