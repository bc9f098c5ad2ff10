/*
 * Static license checks: a region-dependent product number, the entry assembly's version, version
 * matching for US-style and CN-style licenses, and a day-based expiry test. The region is read
 * from IdentityRegionHolder unless the caller passes it to IsVersionValid.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services.License.Utilities;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal static class LicenseValidator
    {
        private static int CurrentVersion => 1;

        /// <summary>
        /// Computed once, when the class is first used, so a later change of region does not alter
        /// it. ProductNumber is BaseVersion - 1 + CurrentVersion; with CurrentVersion 1 this gives
        /// 40000 for US and 30000 otherwise.
        /// </summary>
        private static readonly int BaseVersion = IdentityRegionHolder.IdentityRegion == IdentityRegion.US ? 40000 : 30000;
        internal static int ProductNumber => BaseVersion - 1 + CurrentVersion;

        private static Version _productVersion;
        /// <summary>
        /// Read from the entry assembly's version on first access and cached after that.
        /// </summary>
        internal static Version ProductVersion
        {
            get
            {
                if (_productVersion == null)
                {
                    _productVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                }
                return _productVersion;
            }
        }

        internal static bool IsVersionValid(LicenseInfoEx licenseInfo)
        {
            if (IdentityRegionHolder.IdentityRegion == IdentityRegion.US)
            {
                return IsVersionValid_US(licenseInfo);
            }
            else
            {
                return IsVersionValid_CN(licenseInfo);
            }
        }

        internal static bool IsVersionValid(LicenseInfoEx licenseInfo, IdentityRegion identityRegion)
        {
            if (identityRegion == IdentityRegion.US)
            {
                return IsVersionValid_US(licenseInfo);
            }
            else
            {
                return IsVersionValid_CN(licenseInfo);
            }
        }

        /// <summary>
        /// A missing license item means invalid, and a license with no CheckMajorVersion passes any
        /// product version. Otherwise the major versions must match: product version 5.2 passes
        /// with a CheckMajorVersion of 5 and fails with 4.
        /// </summary>
        internal static bool IsVersionValid_US(LicenseInfoEx licenseInfo)
        {
            LicenseItemInfo licenseItemInfo = licenseInfo?.SerialKey?.LicenseItemInfo;
            if (licenseItemInfo == null)
            {
                return false;
            }
            var version = ProductVersion;
            if (!licenseItemInfo.CheckMajorVersion.HasValue)
            {
                return true;
            }

            return version.Major == licenseItemInfo.CheckMajorVersion.Value;
        }

        /// <summary>
        /// Requires both the major and the minor part of the product version to equal those of the
        /// license's Version.
        /// </summary>
        internal static bool IsVersionValid_CN(LicenseInfoEx licenseInfo)
        {
            var licenseVersion = licenseInfo.Version;
            var version = ProductVersion;
            return version.Major == licenseVersion.Major && version.Minor == licenseVersion.Minor;
        }

        internal static string CPUInfo => "Fake CPUInfo";
        internal static string HDInfo => "Fake HDInfo";

        /// <summary>
        /// A null date never expires. Otherwise the date counts as expired only once today's UTC
        /// date is past it, so the expiry day itself is still valid.
        /// </summary>
        internal static bool IsDateExpired(DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                return DateTime.UtcNow.Date > dateTime.Value.Date;
            }
            return false;
        }
    }
}
