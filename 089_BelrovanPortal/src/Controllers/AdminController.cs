/*
 * Serves the admin portal page and two admin-only endpoints that handle certificate files. Index
 * first checks that proxy endpoints exist and that the backend is not initializing. It then copies
 * portal settings and configuration values into ViewBag and renders the view with the startup
 * assets. The upload endpoint stores a posted file in a certificate folder beside the running
 * assembly. The domain endpoint later opens a file from that same folder with a password to read
 * its DNS name, and both endpoints reject names that resolve outside the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Belrovan.Portal.Backend;
using Belrovan.Portal.Backend.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace Belrovan.Portal.Controllers
{
    public class AdminController : BaseController<AdminController>
    {
        public AdminController(IConfiguration config)
            : base(config)
        {
        }

        [Authorize("OrgAdmin")]
        public async Task<IActionResult> Index(
           [FromServices] IHostEnvironment env,
           [FromServices] IConfiguration config,
           [FromQuery] bool? hideAvatarMenu,
           [FromQuery] bool? hideWelcomeScreen)
        {
            // When there are no proxy endpoints (null or an empty collection), nothing else is
            // attempted and the user is sent to the no-connection page.
            if (Startup.ProxyEndpoints == null || Startup.ProxyEndpoints.Count < 1)
            {
                return Redirect(_pathBase + "/no-connection");
            }

            var serverStatus = await BackendClient.GetServerStatus();
            // A null status counts as not initializing, so the page still renders when the status
            // call returns nothing.
            if (serverStatus?.ServerInitializing == true)
            {
                // Server initializing, redirect to initializing page
                return Redirect(_pathBase + "/initializing");
            }

            SetEdition();

            var portalSettings = await BackendClient.PortalSettings(HttpContext, true);
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Language = portalSettings.Language;
            ViewBag.Version = GetType().GetTypeInfo().Assembly.GetName().Version;
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.IdentityServerProvider = config["IdentityServer:Provider"];
            ViewBag.IdentityServerUrl = config["IdentityServer:Url"];
            string showSyConfig = config["ShowSysConfig"];
            // Only the text "true", in any letter case, turns this on; a missing value or any
            // other value leaves it false.
            ViewBag.ShowSysConfig = string.Equals(showSyConfig, "true", StringComparison.OrdinalIgnoreCase);
            ViewBag.AllowEditPersonalInformation = portalSettings.AllowEditPersonalInformation;
            ViewBag.AllowEditPersonalTheme = portalSettings.AllowEditPersonalTheme;
            // A value given in the query string overrides the portal setting; without one, the
            // setting is used.
            ViewBag.HideWelcomeScreen = hideWelcomeScreen ?? portalSettings.HideWelcomeScreen;
            ViewBag.WCAGCompatibility = portalSettings.WCAGCompatibility;
            ViewBag.AutoDismissNotifications = portalSettings.AutoDismissNotifications;
            ViewBag.DurationOfNotifications = portalSettings.DurationOfNotifications;
            ViewBag.ShowGlobalTenant = portalSettings.ShowGlobalTenant;
            ViewBag.EnableWebPageDocument = portalSettings.EnableWebPageDocument;
            ViewBag.EnableNewCreationPanel = portalSettings.EnableNewCreationPanel;
            SetHideAvatarMenu(portalSettings, hideAvatarMenu);
            SetFavicon(portalSettings);
            SetLogos(portalSettings);

            return View(Startup.Assets);
        }

        [Authorize("AdminOnly")]
        [HttpPost]
        [Route("admin/api/portal/certificate/upload")]
        public async Task<IActionResult> UploadCetificateFile()
        {
            IFormCollection form;

            if (HttpContext.Request.HasFormContentType)
            {
                form = await HttpContext.Request.ReadFormAsync();
            }
            else
            {
                return BadRequest("Invalid parameter.");
            }

            if (!form.ContainsKey("fileName"))
            {
                return BadRequest("Invalid parameter.");
            }

            var fileName = form["fileName"].ToString();
            if (form.Files.Count() == 0)
            {
                return Ok("No any file");
            }
            // Only the first posted file is stored, and any other files in the form are ignored.
            var file = form.Files[0];

            // Makes sure the folder exists before the file stream opens; calling this when the
            // folder already exists does nothing.
            Directory.CreateDirectory(_certificateFolderPath);
            var absoluteFilePath = Path.Combine(_certificateFolderPath, fileName);
            // A fileName such as "../x.pfx" resolves to a path outside the folder and is rejected
            // here, before anything is written.
            if (!IsInCertificateFolder(absoluteFilePath))
            {
                return BadRequest("Invalid parameter.");
            }
            if (file.Length > 0)
            {
                // FileMode.Create replaces any file already stored under the same name.
                var fileStream = new FileStream(absoluteFilePath, FileMode.Create);
                using (fileStream)
                {
                    await file.CopyToAsync(fileStream);
                }
            }
            else
            {
                Logger.Error("Uploaded certificate file '" + file.FileName + "' length error.");
                // An empty upload reports error code 5001 in a JSON body with a success status,
                // not as an HTTP error status.
                return Json(new { Code = 5001, Message = "Upload certificate file error." });
            }

            return Json(new { Url = absoluteFilePath });
        }

        [Authorize("AdminOnly")]
        [HttpPost]
        [Route("admin/api/portal/certificate/domain/get")]
        public async Task<IActionResult> GetDomainNameFromCertificate([FromBody] CerificateModel cerificateModel)
        {
            if (cerificateModel == null)
            {
                return BadRequest("Invalid parameter");
            }

            try
            {
                var certificatePath = Path.Combine(_certificateFolderPath, cerificateModel.FileName);
                if (!IsInCertificateFolder(certificatePath))
                {
                    return BadRequest("Invalid parameter");
                }
                // A wrong password or an unreadable file throws here, and the catch below turns
                // that into error code 5002.
                var certificate = new X509Certificate2(certificatePath, cerificateModel.Password);
                // Passing false asks for the DNS name from the subject rather than from the
                // issuer.
                var domainName = certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.DnsName, false);
                return Json(new { Domain = domainName });
            }
            catch (Exception e)
            {
                Logger.Error("Get domain name from certificate error. " + e.Message);
                return Json(new { Code = 5002, Message = "The certificate or password is incorrect." });
            }
        }

        private static bool IsInCertificateFolder(string path)
        {
            // The added trailing separator makes the prefix test match whole folder names. With
            // the base "/app/certificate/", the path "/app/certificate-old/a.pfx" does not match,
            // and neither does the folder path itself.
            var basePath = Path.GetFullPath(_certificateFolderPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Both sides are fully resolved first, so "." and ".." segments cannot get past the
            // ordinal prefix comparison.
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
        }

        private static string GetCurrentPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Set once per process from the executing assembly's directory, and shared by both
        /// endpoints and the containment check.
        /// </summary>
        private static string _certificateFolderPath = Path.Combine(GetCurrentPath(), "certificate");
    }
}
