using Belrovan.SharedResources.Plugin.Models;

namespace Belrovan.SharedResources.Plugin.Services
{
    /// <summary>
    /// A visual's licence status and licence type (a CVLicenseType value), as ICustomVisualService
    /// validates them.
    /// </summary>
    public class ValidateModel
    {
        public ValidateModel(CVLicenseStatus licenseStatus, string licenseType)
        {
            LicenseStatus = licenseStatus;
            LicenseType = licenseType;
        }

        public CVLicenseStatus LicenseStatus { get; }

        public string LicenseType { get; }
    }
}
