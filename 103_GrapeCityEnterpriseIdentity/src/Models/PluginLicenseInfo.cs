using System;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// The licence state of one licensed module, as the "pluginLicense" claim carries it (JSON list).
    /// </summary>
    public class PluginLicenseInfo
    {
        public string PluginKey { get; set; }

        public PureLicenseStatus LicenseStatus { get; set; }

        public bool IsTrial { get; set; }

        public DateTime? ExpireDate { get; set; }

        public DateTime? AlertDate { get; set; }

        /// <summary>
        /// Licensed documents; -1 for no limit.
        /// </summary>
        public int DocumentCount { get; set; } = -1;

        /// <summary>
        /// Licensed concurrent users; -1 for no limit.
        /// </summary>
        public int ConcurrenceCount { get; set; } = -1;
    }
}
