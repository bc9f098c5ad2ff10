/*
 * Pairs license content with an installation date that may be null.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class LicenseInfoPack
    {
        public string Content { get; set; }

        public DateTime? InstallationDate { get; set; }
    }
}
