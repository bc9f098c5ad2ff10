/*
 * Serves license endpoints: reading license status, activating, refreshing and deactivating
 * licenses online or in forced-offline mode, completing an offline activation, and managing
 * uploaded Custom Visual licenses. Activation work is handed to ILicenseInfoService, and Custom
 * Visual work to ICustomVisualLicenseService, which is injected per action. Refresh and deactivate
 * take a public license identity, look up its internal key in the displayed license info and pass
 * that key on. Outcomes, including failures and caught exceptions, come back as 200 responses
 * carrying an ActiveResult, so callers must read its Result field rather than the HTTP status.
 */
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services.License;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// This policy applies to the whole class; the AllowAnonymous actions below opt out of it, and
    /// the role-restricted actions must satisfy both the policy and the administrator role.
    /// </summary>
    [Route("api/v1/license")]
    [Authorize("AdminOnly")]
    public class LicenseController : NoCacheControllerBase
    {
        private ILicenseInfoService _licenseInfoService;
        public LicenseController(ILicenseInfoService licenseInfoService)
        {
            _licenseInfoService = licenseInfoService;
        }

        [HttpGet]
        public IActionResult GetLicenseStatus()
        {
            return Ok(_licenseInfoService.GetDisplayedLicenseInfo());
        }

        /// <summary>
        /// Open to unauthenticated callers, so a license can be activated without signing in; the
        /// forced-offline variant below still needs the AdminOnly policy.
        /// </summary>
        [HttpPost]
        [Route("active")]
        [AllowAnonymous]
        public async Task<IActionResult> ActiveAsync([FromBody]string key)
           => await ActiveImplAsync(key, false);

        [HttpPost]
        [Route("forceOffline/active")]
        public async Task<IActionResult> ForceOfflineActiveAsync([FromBody] string key)
            => await ActiveImplAsync(key, true);

        /// <summary>
        /// Shared by both activation routes: the region gate runs first, then the trimmed key goes
        /// to the service with the offline flag. A null body key is passed on as null.
        /// </summary>
        private async Task<IActionResult> ActiveImplAsync(string key, bool isForceOffline)
        {
            //Only US not allow active after active.
            if (!IsValidToActive())
            {
                return Ok(new ActiveResult() { Result = ActiveResulEnum.Failed, ErrorMessage = "License already exist." });
            }

            var result = await _licenseInfoService.ActiveAsync(key?.Trim(), isForceOffline);
            return Ok(result);
        }

        private bool IsValidToActive()
        {
            // Only the US region blocks a second activation: there, any entry in the displayed
            // license list makes activation fail. Every other region always returns true.
            if (IdentityRegionHolder.IdentityRegion == IdentityRegion.US)
            {
                var licenseModel = _licenseInfoService.GetDisplayedLicenseInfo();
                if (licenseModel.LicenseInfo != null && licenseModel.LicenseInfo.Any())
                {
                    return false;
                }
            }
            return true;
        }

        [HttpPost]
        [Route("offlineactive")]
        [AllowAnonymous]
        public IActionResult OfflineActive([FromBody] string responsedInfo)
        {
            // Also anonymous; the trimmed response text goes to the service without the region
            // check that online activation applies.
            var result = _licenseInfoService.OfflineActive(responsedInfo?.Trim());
            return Ok(result);
        }

        [HttpPut("{identity}")]
        public async Task<IActionResult> RefreshAsync(string identity)
            => await RefreshImplAsync(identity, false);

        [HttpPut("forceOffline/{identity}")]
        public async Task<IActionResult> ForceOfflineRefreshAsync(string identity)
            => await RefreshImplAsync(identity, true);

        /// <summary>
        /// Refresh re-activates the license's stored internal key. An identity with no match, or
        /// with a null or empty key, gives a Failed result without calling the service.
        /// </summary>
        private async Task<IActionResult> RefreshImplAsync(string identity, bool isForceOffline)
        {
            var key = TryGetKeyByIdentity(identity);
            ActiveResult result;
            if (string.IsNullOrEmpty(key))
            {                
                result = new ActiveResult() { Result = ActiveResulEnum.Failed, ErrorMessage = "Identity was not found." };
            }
            else
            {
                result = await _licenseInfoService.ActiveAsync(key, isForceOffline);
            }
            return Ok(result);
        }

        [HttpDelete("{identity}")]
        public async Task<IActionResult> DeactiveAsync(string identity)
            => await DeactiveImplAsync(identity, false);

        [HttpDelete("forceOffline/{identity}")]
        public async Task<IActionResult> ForceOfflineDeleteAsync(string identity)
            => await DeactiveImplAsync(identity, true);

        private async Task<IActionResult> DeactiveImplAsync(string identity, bool isForceOffline)
        {
            var key = TryGetKeyByIdentity(identity);
            ActiveResult result;
            if (string.IsNullOrEmpty(key))
            {
                result = new ActiveResult() { Result = ActiveResulEnum.Failed, ErrorMessage = "Identity was not found." };
            }
            else
            {
                result = await _licenseInfoService.DeactiveAsync(key, isForceOffline);
            }
            return Ok(result);
        }

        private string TryGetKeyByIdentity(string identity)
        {
            // Exact, case-sensitive match on Identity; the first matching entry wins, and null is
            // returned when none matches.
            var licenseInfo = _licenseInfoService.GetDisplayedLicenseInfo().LicenseInfo
                .FirstOrDefault(s => s.Identity == identity);
            return licenseInfo?.InternalKey;
        }

        /// <summary>
        /// Upload Custom Visual license file.
        /// </summary>
        [HttpPost("custom-visual/upload")]
        [Authorize(Roles = "administrator")]
        public async Task<IActionResult> UploadCVLicenseFile([FromServices] ICustomVisualLicenseService cvLicenseService)
        {
            var result = new ActiveResult() { Result = ActiveResulEnum.Failed };
            try
            {
                var contentLength = HttpContext.Request.ContentLength.Value;
                if (contentLength <= 0)
                {
                    result.ErrorMessage = "Content is empty.";
                    return Ok(result);
                }
                // The whole request body is buffered in memory before the service parses it into a
                // file signature and the licenses it contains.
                var stream = new MemoryStream();
                HttpContext.Request.Body.CopyTo(stream);
                var (signiture, CVLicenses) = await cvLicenseService.AnalysisCVLicenseFileContent(stream);
                var CVLicenseViewModels = CVLicenses.Select(m => CVLicenseViewModel.FromBizModel(m)).ToList();
                foreach (var item in CVLicenseViewModels)
                {
                    // Keys are masked before they leave the server: hyphens are removed, then
                    // SecureDisplayKey formats the bare key. The same is done to any stored
                    // license that matches.
                    item.LicenseKey = item.LicenseKey.Replace("-", "").SecureDisplayKey();
                    if (item.ExistedLicense is not null)
                    {
                        item.ExistedLicense.LicenseKey = item.ExistedLicense.LicenseKey.Replace("-", "").SecureDisplayKey();
                    }
                }
                // These property names, including the spelling filesignitrue, form the JSON the
                // client reads; only the signature and the masked license views are returned.
                return Ok(new { filesignitrue = signiture, licenses = CVLicenseViewModels });
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                return Ok(result);
            }
        }

        /// <summary>
        /// Import Custom Visual license.
        /// </summary>
        [HttpPost("custom-visual/import/{sessionId}")]
        [Authorize(Roles = "administrator")]
        public async Task<IActionResult> ImportCVLicenseInfos(string sessionId, [FromServices] ICustomVisualLicenseService cvLicenseService, [FromBody] CVLicenseImportViewModel importViewModel)
        {
            var result = new ActiveResult() { Result = ActiveResulEnum.Failed };
            try
            {
                // A null model, a null list or an empty list is thrown as an exception, so the
                // shared catch reports it as a Failed result with the message "Parameter is
                // invalid."
                if (importViewModel == null || importViewModel.CustomVisualList == null || !importViewModel.CustomVisualList.Any())
                {
                    throw new Exception("Parameter is invalid.");
                }
                // The session id from the route goes to the service unchanged; success returns an
                // empty 200.
                await cvLicenseService.ImportCustomVisualLicenses(sessionId, importViewModel.CustomVisualList);
                return Ok();
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                return Ok(result);
            }
        }

        /// <summary>
        /// Get Custom Visual license information list.
        /// </summary>
        [HttpGet("custom-visual")]
        [Authorize(Roles = "administrator")]
        public async Task<IActionResult> GetCVLicenseInfos([FromServices] ICustomVisualLicenseService cvLicenseService)
        {
            var result = new ActiveResult() { Result = ActiveResulEnum.Failed };
            try
            {
                var dbModels = await cvLicenseService.GetCVLicenseModelsAsync();
                var licenses = dbModels.Select(m => CVLicenseViewModel.FromBizModel(m)).ToList();
                foreach (var item in licenses)
                {
                    item.LicenseKey = item.LicenseKey.Replace("-", "").SecureDisplayKey();
                }
                // Success returns a bare JSON array of masked licenses, while failure returns an
                // ActiveResult object, so clients must handle both shapes.
                return new JsonResult(licenses);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                return Ok(result);
            }
        }

        /// <summary>
        /// Delete Custom Visual license.
        /// </summary>
        [HttpDelete("custom-visual/{cvLicenseId}")]
        [Authorize(Roles = "administrator")]
        public async Task<IActionResult> DeleteCVLicenseInfo([FromServices] ICustomVisualLicenseService cvLicenseService, string cvLicenseId)
        {
            var result = new ActiveResult() { Result = ActiveResulEnum.Failed };
            try
            {
                var success = await cvLicenseService.DeleteAsync(cvLicenseId);
                // The service's boolean becomes Succeed or Failed; an exception also adds its
                // message.
                result.Result = success ? ActiveResulEnum.Succeed : ActiveResulEnum.Failed;
                return Ok(result);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                return Ok(result);
            }
        }

        /// <summary>
        /// Check Custom Visual license.
        /// </summary>
        [HttpGet("custom-visual/{id}/{version}")]
        public async Task<IActionResult> CheckCVLicense([FromServices] ICustomVisualLicenseService cvLicenseService, string id, string version)
        {
            try
            {
                // There is no role restriction here, so only the class-level AdminOnly policy
                // applies; the service result is returned as it is.
                var result = await cvLicenseService.CheckCVLicenseAsync(id, version);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return Ok(new ActiveResult() { Result = ActiveResulEnum.Failed, ErrorMessage = ex.Message });
            }
        }
    }
}
