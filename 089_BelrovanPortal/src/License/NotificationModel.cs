using System;

namespace Belrovan.Portal.License
{
    /// <summary>
    /// Notification Model.
    /// </summary>
    public class NotificationModel
    {
        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        public int LicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets the license end time.
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// Gets or sets the license alert time.
        /// </summary>
        public DateTime? AlertDate { get; set; }

        /// <summary>
        /// Gets the server time.
        /// </summary>
        public DateTime ServerTime => DateTime.UtcNow;

        /// <summary>
        /// Gets or sets the licensed plugins.
        /// </summary>
        public LicensedPlugins LicensedPlugins { get; set; }
    }
}
