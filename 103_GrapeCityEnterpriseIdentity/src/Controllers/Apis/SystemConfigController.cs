/*
 * Serves the system configuration record under api/v1/sysconfig and hands all reads and writes to
 * the injected ISystemConfigManagementService, the controller's only state. Single-field PUTs
 * carry their value as text in the body's Data, which the action checks or parses before calling
 * the matching service method. The bulk PUT loads the stored record, overwrites only the fields
 * the body supplies, and saves the record in one call. Write failures are caught and returned as
 * 400 responses carrying the exception message. The icon GET alone allows anonymous access, and it
 * decodes the stored base64 icon text into bytes.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

#region Supertenant

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Every action's route below is relative to this prefix, so "name" becomes
    /// api/v1/sysconfig/name.
    /// </summary>
    [Route("api/v1/sysconfig")]
    public class SystemConfigController : NoCacheControllerBase
    {
        /// <summary>
        /// Actions share no other state, so each request depends only on what this service returns
        /// or stores.
        /// </summary>
        private readonly ISystemConfigManagementService _sysConfigService;

        public SystemConfigController(ISystemConfigManagementService sysConfigService)
        {
            _sysConfigService = sysConfigService;
        }

        [HttpGet]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetSysConfig()
        {
            // The record goes back unchanged, with every section the service loads.
            var obj = await _sysConfigService.FirstOrDefaultAsync();
            return Ok(obj);
        }

        [HttpPut("name")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateName([FromBody] SysConfigDataModel model)
        {
            // Null and empty are both rejected, so this endpoint cannot clear the name, and the
            // bulk PUT skips empty names too.
            if (model == null || string.IsNullOrEmpty(model.Data))
                return BadRequest("Invalid parameter.");

            try
            {
                // On failure the exception message becomes the 400 body instead of a 500.
                await _sysConfigService.UpdateCompanyNameAsync(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("icon")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateSysIcon([FromBody] SysConfigDataModel model)
        {
            // Same rule as the name endpoint: an empty Data is rejected, so the icon cannot be
            // cleared here.
            if (model == null || string.IsNullOrEmpty(model.Data))
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateSysIconAsync(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("logo")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateLogo([FromBody] SysConfigDataModel model)
        {
            // Empty logo text is rejected, as with the icon.
            if (model == null || string.IsNullOrEmpty(model.Data))
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateLogoAsync(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("bgimage")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateBgImage([FromBody] SysConfigDataModel model)
        {
            // Empty background-image text is rejected, as with the logo.
            if (model == null || string.IsNullOrEmpty(model.Data))
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateBgImageAsync(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// This read uses the "OrgAdmin" policy rather than "AdminOnly", so it is authorized
        /// differently from every other action here.
        /// </summary>
        [Authorize("OrgAdmin")]
        [HttpGet("passwordPolicy")]
        public async Task<IActionResult> GetPasswordPolicy()
        {
            // If the service returns no settings, the null-conditional makes the response {
            // PasswordPolicy: null } instead of throwing.
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            return Ok(new
            {
                PasswordPolicy = securitySettings?.PasswordPolicy
            });
        }

        [HttpPut("passwordPolicy")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdatePasswordPolicy([FromBody] SysConfigDataModel model)
        {
            // The parse ignores case, so "strong" and "STRONG" both match a member named Strong.
            // Numeric text such as "2" also parses, to the value 2.
            if (model == null || string.IsNullOrEmpty(model.Data) || !Enum.TryParse(model.Data, true, out PasswordPolicy policy))
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdatePasswordPolicyAsync(policy);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet("lockedTime")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetLockedTime()
        {
            // Same null handling as the password-policy read: missing settings yield LockedTime
            // null.
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            return Ok(new
            {
                LockedTime = securitySettings?.LockedTime
            });
        }

        [HttpGet("global-organization")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetGlobalTenantSetting()
        {
            // Only the ShowGlobalTenant flag is taken from the preferences and returned.
            var p = await _sysConfigService.GetPreferencesAsync();
            return Ok(new
            {
                ShowGlobalTenant = p.ShowGlobalTenant
            });
        }

        [HttpPut("lockedTime")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateLockedTime([FromBody] SysConfigDataModel model)
        {
            // Only whole-number text passes: "30" parses, while "30.5", "abc" or "" return 400. No
            // range check is made here, so "-1" reaches the service.
            if (model == null || string.IsNullOrEmpty(model.Data) || !int.TryParse(model.Data, out int lockedTime))
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateLockedTimeAsync(lockedTime);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("css")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateCss([FromBody] SysConfigDataModel model)
        {
            // Unlike the image endpoints, only null is rejected, so sending "" clears the stored
            // CSS.
            if (model == null || model.Data == null)
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateCss(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut("html")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateHtml([FromBody] SysConfigDataModel model)
        {
            // Same as CSS: an empty string is accepted and clears the HTML.
            if (model == null || model.Data == null)
                return BadRequest("Invalid parameter.");

            try
            {
                await _sysConfigService.UpdateHtml(model.Data);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPut]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateSysConfig([FromBody] SystemConfigBizModel model)
        {
            // A null body, for example from a missing or unreadable JSON body, is rejected before
            // any lookup.
            if (model == null)
                return BadRequest("Invalid parameter.");

            // The stored record is loaded first so that fields the body omits keep their current
            // values.
            var sysConfig = await _sysConfigService.FirstOrDefaultAsync();
            if (sysConfig == null)
                return BadRequest("No system configuration record found.");

            try
            {
                // For text fields, both null and empty mean "leave unchanged", so these fields
                // cannot be cleared through this action.
                if (!string.IsNullOrEmpty(model.CompanyName))
                {
                    // The null-forgiving operator assumes the Preferences section exists; if it is
                    // null, the NullReferenceException is caught below and returned as a 400.
                    sysConfig.Preferences!.CompanyName = model.CompanyName;
                }

                if (!string.IsNullOrEmpty(model.SysIcon))
                {
                    sysConfig.Preferences!.SysIcon = model.SysIcon;
                }


                // For nullable flags and numbers, null means "leave unchanged", while false or 0
                // is written, so { ShowGlobalTenant: false } turns the flag off.
                if (model.ShowGlobalTenant != null)
                {
                    sysConfig.Preferences!.ShowGlobalTenant = (bool)model.ShowGlobalTenant!;
                }
                if (!string.IsNullOrEmpty(model.Logo))
                {
                    sysConfig.ViewDecorations!.Logo = model.Logo;
                }
                if (!string.IsNullOrEmpty(model.BgImage))
                {
                    sysConfig.ViewDecorations!.BgImage = model.BgImage;
                }
                // CSS, HTML and the login tip are checked only against null, so "" clears them
                // here, unlike the company name or images.
                if (model.Css != null)
                {
                    sysConfig.CustomView!.Css = model.Css;
                }
                if (model.Html != null)
                {
                    sysConfig.CustomView!.Html = model.Html;
                }
                if (model.LoginPageTip != null)
                {
                    sysConfig.CustomView!.LoginPageTip = model.LoginPageTip;
                }
                if (model.PasswordPolicy != null)
                {
                    // The value is cast directly to PasswordPolicy without checking that it
                    // matches a defined member.
                    sysConfig.SecuritySettings!.PasswordPolicy = (PasswordPolicy)model.PasswordPolicy;
                }
                if (model.LockedTime != null)
                {
                    // No range check is made on the lock time before it is stored.
                    sysConfig.SecuritySettings!.LockedTime = (int)model.LockedTime;
                }
                if (model.AllowUserResetPassword != null)
                {
                    sysConfig.SecuritySettings!.AllowUserResetPassword = (bool)model.AllowUserResetPassword;
                }
                // The cookie lifetimes follow the same null-means-skip rule and are copied as
                // given.
                if (model.DefaultCookieLifetime != null)
                {
                    sysConfig.SecuritySettings!.DefaultCookieLifetime = (int)model.DefaultCookieLifetime!;
                }
                if (model.CookieLifetimeForRememberLogin != null)
                {
                    sysConfig.SecuritySettings!.CookieLifetimeForRememberLogin = (int)model.CookieLifetimeForRememberLogin!;
                }
                // The whole record is saved in one call only after every field is applied. If an
                // earlier assignment throws, this call is never reached.
                await _sysConfigService.UpdateAsync(sysConfig);

                // The response is the modified in-memory record, not a fresh read from storage.
                return Ok(sysConfig);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Get system icon.
        /// This api should be anonymous so users are even able to see the page icon while unauthenticated.
        /// </summary>
        [ResponseCache(NoStore = true)]
        [AllowAnonymous]
        [HttpGet("icon")]
        public async Task<IActionResult> GetIcon()
        {
            // The icon is read from preferences on every request, with no authentication required.
            var p = await _sysConfigService.GetPreferencesAsync();
            // Everything after the first comma is kept, so "data:...;base64,XYZ" yields "XYZ".
            // With no comma, IndexOf returns -1, the start index becomes 0, and the whole string
            // is used.
            var b64Str = p.SysIcon.Substring(p.SysIcon.IndexOf(',') + 1);
            // Text that is not valid base64 makes this call throw FormatException, which this
            // action does not catch.
            var base64 = Convert.FromBase64String(b64Str);
            // The content type is always image/x-icon, whatever media type the stored prefix
            // names.
            return File(base64, "image/x-icon");
        }

        [HttpPut("email-settings")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateEmailSettings([FromBody] EmailSettingSMTPSettings model)
        {
            // This action and the two below report errors through the base-class helpers instead
            // of BadRequest with a string.
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            try
            {
                // The service either adds the SMTP settings or replaces the existing ones.
                await _sysConfigService.AddOrUpdateEmailSettingsAsync(model);
                // The submitted model is echoed back, not whatever the service stored.
                return Ok(model);
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }
        }

        [HttpGet("security-settings")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetSecuritySettings()
        {
            // Settings are returned as the service provides them, including a null result.
            var model = await _sysConfigService.GetSecuritySettingsAsync();
            return Ok(model);
        }

        [HttpPut("security-settings")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateSecuritySettings([FromBody] SystemConfigSecuritySettings model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }
            try
            {
                // The whole security-settings object is passed on, unlike the bulk PUT, which
                // copies only fields that are present.
                await _sysConfigService.UpdateSecuritySettingsAsync(model);
                return Ok(model);
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }

        }

        [HttpPut("global-organization")]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> UpdateGlobalTenantSetting([FromBody] GlobalTenantUpdateModel model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            try
            {
                // Only the ShowGlobalTenant value from the body is passed to the service, and the
                // body is echoed back on success.
                await _sysConfigService.UpdateGlobalTenantSettingAsync(model.ShowGlobalTenant);
                return Ok(model);
            }
            catch (Exception ex)
            {
                return ExceptionErrorResult(ex);
            }
        }
    }

#endregion Supertenant
}
