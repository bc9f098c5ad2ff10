/*
 * Returns to any signed-in user the summarized license status, limited to the Report, Dashboard
 * and DataMonitoring entries and keyed by service name.
 */
using GrapeCity.Enterprise.Identity.Services.License;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// The out value from GetSummarizedLicenseInfo is discarded, and keys other than the three
    /// listed are dropped before the dictionary is built.
    /// </summary>
    public class LicenseSummarisedController : NoCacheControllerBase
    {   
        /// <summary>
        /// Gets the summarised status.
        /// </summary>
        /// <param name="licenseInfoService">Utilize the <see cref="ILicenseInfoService"/> service.</param>
        /// <returns>The summarised licensed services status.</returns>
        [HttpGet]
        [Route("api/v1/license/summarised")]        
        [Authorize]
        public IActionResult GetSummarisedStatus([FromServices] ILicenseInfoService licenseInfoService)
            => Ok(licenseInfoService.GetSummarizedLicenseInfo(out var _)
                .Where(s => s.Key == "Report" || s.Key == "Dashboard" || s.Key == "DataMonitoring")
                .ToDictionary(s => s.Key, s => s.Value));
    }
}
