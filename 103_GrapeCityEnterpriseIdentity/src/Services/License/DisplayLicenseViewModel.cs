/*
 * Groups license data for display: each license's details, the summarised items, and a status with
 * expiry and alert dates.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class DisplayLicenseViewModel
    {
        public DisplayLicenseInfo[] LicenseInfo { get; set; }
        public DisplayLicenseItem[] SummarisedLicenseItems { get; set; }
        public LicenseInfoModel USLicenseInfoModel { get; set; }
    }

    public class LicenseInfoModel
    {
        public LicenseStatus LicenseStatus { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? AlertDate { get; set; }
    }

}
