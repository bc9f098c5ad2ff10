using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Services.License.Utilities;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// The licence claims of a token: "license" for each licensed module or platform item, and
    /// "pluginLicense" with the modules' licence state as JSON.
    /// </summary>
    public class LicenseInfoClaimsExtractor : IClaimExtractor
    {
        private readonly ILicenseInfoService _licenseInfoService;
        private readonly IEnumerable<Claim> _claims;

        public LicenseInfoClaimsExtractor(ILicenseInfoService licenseInfoService, IEnumerable<Claim> claims)
        {
            _licenseInfoService = licenseInfoService;
            _claims = claims;
        }

        public Task<IEnumerable<Claim>> ExtractClaimsAsync()
        {
            var summary = _licenseInfoService.GetSummarizedLicenseInfo(out var infoModel);
            var claims = new List<Claim>();
            if (infoModel.LicenseStatus == LicenseStatus.Licensed || infoModel.LicenseStatus == LicenseStatus.InTrial)
            {
                claims.AddRange(Utils._platformItems.Concat(Utils._moduleItems.Keys)
                    .Where(k => summary.TryGetValue(k, out var count) && count != 0)
                    .Select(k => new Claim("license", k)));
            }

            claims.Add(new Claim("pluginLicense", JsonConvert.SerializeObject(_licenseInfoService.ExtractPluginLicenseClaim())));
            return Task.FromResult<IEnumerable<Claim>>(claims);
        }
    }
}
