using System.Threading.Tasks;
using Belrovan.SharedResources.Plugin.Models;

namespace Belrovan.SharedResources.Plugin.Services
{
    /// <summary>
    /// The licence lookup of custom visuals that need authorisation. The visual's licence service
    /// cannot be reached from here, so no licence is ever found: such a visual is refused (the
    /// visual route answers its licence error). A visual that needs no authorisation never asks.
    /// </summary>
    public class CustomVisualService : ICustomVisualService
    {
        public Task<CustomVisualLicenseModel> GetLicenseStatusAsync(string visualId, string visualVersion, string token)
        {
            return Task.FromResult<CustomVisualLicenseModel>(null);
        }

        /// <summary>
        /// A running licence is Licensed when perpetual and Trial when a trial; an expired trial is
        /// TrialExpired; anything else is NoLicense.
        /// </summary>
        public CVLicenseValidateStatus GetValidateStatus(ValidateModel model)
        {
            switch (model.LicenseStatus)
            {
                case CVLicenseStatus.Normal when model.LicenseType == CVLicenseType.Perpetual:
                    return CVLicenseValidateStatus.Licensed;
                case CVLicenseStatus.Normal when model.LicenseType == CVLicenseType.Trial:
                    return CVLicenseValidateStatus.Trial;
                case CVLicenseStatus.Expired when model.LicenseType == CVLicenseType.Trial:
                    return CVLicenseValidateStatus.TrialExpired;
                default:
                    return CVLicenseValidateStatus.NoLicense;
            }
        }
    }
}
