using System;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A custom visual licence as read from a licence file or the store: the signed content, its
    /// parsed form and what the check of it found (<see cref="CVLicenseValidityType"/>).
    /// </summary>
    public class CustomVisualLicenseBizModel
    {
        public string Content { get; set; }

        public string Signature { get; set; }

        public string Validity { get; set; }

        public CVLicenseBizModelContent LicenseContent { get; set; }

        /// <summary>
        /// The stored licence of the same custom visual, when there is one.
        /// </summary>
        public CustomVisualLicenseBizModel ExistedLicense { get; set; }

        [JsonIgnore]
        public bool IsValid => string.Equals(Validity, CVLicenseValidityType.Valid, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The signed content of a custom visual licence.
    /// </summary>
    public class CVLicenseBizModelContent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string LicenseKey { get; set; }

        public string LicenseType { get; set; }

        /// <summary>
        /// The server licence the custom visual licence was issued for.
        /// </summary>
        public string CyravexLicenseKey { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime RegistrationTime { get; set; }

        public Version GetVersion() => System.Version.TryParse(Version, out var version) ? version : new Version(0, 0);

        /// <summary>
        /// Only trial licences expire; the day of expiry still counts.
        /// </summary>
        public bool IsExpired()
        {
            return string.Equals(LicenseType, CVLicenseType.Trial, StringComparison.OrdinalIgnoreCase)
                   && DateTime.UtcNow.Date > ExpirationDate.Date;
        }
    }

    /// <summary>
    /// Answer to "may this custom visual version run": empty (Status None) when it is not licensed.
    /// </summary>
    public class CVLicenseCheckResult
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Type { get; set; }

        public CVLicenseStatus Status { get; set; }
    }
}
