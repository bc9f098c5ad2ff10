using System;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Security filter display info
    /// </summary>
    public sealed class SecurityFilterDisplayInfo
    {
        /// <summary>
        /// Source entty Id
        /// </summary>
        public Guid SourceEntityId { get; set; }

        /// <summary>
        /// Source entty Name
        /// </summary>
        public string SourceEntityName { get; set; }

        /// <summary>
        /// Source security Id
        /// </summary>
        public Guid SourceSecurityFilterId { get; set; }

        /// <summary>
        /// Source security diaplay text
        /// </summary>
        public string SourceSecurityFilterDisplayText { get; set; }

        /// <summary>
        /// Is foreign security
        /// </summary>
        public bool IsForeignSecurityFilter { get; set; }
    }
}
