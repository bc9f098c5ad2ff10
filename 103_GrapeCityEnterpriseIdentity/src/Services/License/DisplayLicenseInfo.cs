/*
 * Defines the display shape of one installed license and its typed items.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class DisplayLicenseInfo
    {
        public string Key { get; set; }
        /// <summary>
        /// Serializers that honor IgnoreDataMember leave this out, while Key is still written.
        /// </summary>
        [IgnoreDataMember]
        public string InternalKey { get; set; }
        public string Identity { get; set; }
        public DateTime InstallationDate { get; set; }
        public DisplayLicenseItem[] LicenseItems { get; set; }
        public bool VersionExpired { get; set; }
        public bool PeriodExpired { get; set; }
        public DateTime? ExpireDate { get; set; }
        public string Version { get; set; }
        public bool IsTrialVersion { get; set; }

        public KeyTypeUS? KeyTypeUS { get; set; }
    }

    public class DisplayLicenseItem
    {
        public string Type { get; set; }
        public Int32? Option { get; set; }
    }
}
