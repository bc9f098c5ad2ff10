namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Security filter info
    /// </summary>
    public sealed class SharedSecurityFilterInfo
    {
        /// <summary>
        /// Mode of the filter
        /// </summary>
        public SharedSecurityFilterMode Mode { get; set; }

        /// <summary>
        /// Refenced entities
        /// </summary>
        public string[] ReferencedEntityNames { get; set; }
    }
}
