/*
 * Pairs a license's parsed information with the date it was installed.
 */
using System;
namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class LicenseInstallationInfo
    {
        public LicenseInfoEx LicenseInfoEx { get; set; }
        public DateTime InstallationDate { get; set; }
    }
}
