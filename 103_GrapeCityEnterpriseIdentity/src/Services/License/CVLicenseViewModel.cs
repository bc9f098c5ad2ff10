using System;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// A custom visual licence as the licence page lists it.
    /// </summary>
    public class CVLicenseViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string LicenseKey { get; set; }

        public string LicenseType { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? RegistrationTime { get; set; }

        public string Validity { get; set; }

        public CVLicenseViewModel ExistedLicense { get; set; }

        public static CVLicenseViewModel FromBizModel(CustomVisualLicenseBizModel model)
        {
            if (model == null)
            {
                return null;
            }

            return new CVLicenseViewModel
            {
                Id = model.LicenseContent?.Id,
                Name = model.LicenseContent?.Name,
                Version = model.LicenseContent?.Version,
                LicenseKey = model.LicenseContent?.LicenseKey ?? string.Empty,
                LicenseType = model.LicenseContent?.LicenseType,
                ExpirationDate = model.LicenseContent?.ExpirationDate,
                RegistrationTime = model.LicenseContent?.RegistrationTime,
                Validity = model.Validity,
                ExistedLicense = FromBizModel(model.ExistedLicense)
            };
        }
    }

    public static class LicenseKeyExtensions
    {
        /// <summary>
        /// A licence key as shown on screen: only its first and last four characters.
        /// </summary>
        public static string SecureDisplayKey(this string key)
        {
            if (string.IsNullOrEmpty(key) || key.Length <= 8)
            {
                return key;
            }

            return key.Substring(0, 4) + new string('*', key.Length - 8) + key.Substring(key.Length - 4);
        }
    }
}
