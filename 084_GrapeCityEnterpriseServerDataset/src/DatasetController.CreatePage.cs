/*
 * Serves the dataset designer page for creating a new dataset: it puts the licensed-plugin value
 * and the requested type into ViewBag, fills the designer's initial data and renders the shared
 * dataset index view. Only callers in the create-dataset role can reach it.
 */
using System;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        /// <summary>
        /// Create UI
        /// </summary>
        /// <param name="type">type create</param>
        /// <param name="env">env</param>
        /// <param name="config">config</param>
        /// <param name="themeService">theme service</param>
        /// <param name="supportLanguageService">language service</param>
        /// <param name="licenseService">license service</param>
        /// <returns>view</returns>
        [Authorize(Roles = "create-dataset")]
        [HttpGet("/datasets/create")]
        public async Task<IActionResult> Create([FromQuery] string type, [FromServices] IHostEnvironment env, [FromServices] IConfiguration config, [FromServices] ICustomThemeService themeService, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] ILicenseService licenseService)
        {
            // The licensed plugin value is cast to int so the view receives a plain number.
            ViewBag.LicensedPlugins = (int)licenseService.GetLicensedPlugins();
            // A missing or empty type becomes an empty string, so the view never sees null.
            ViewBag.Type = string.IsNullOrEmpty(type) ? string.Empty : type;
            // The empty first argument is passed along with the environment, configuration, theme
            // and language services that set up the designer.
            SetDesignerInitData(string.Empty, env, config, themeService, supportLanguageService);
            return View("Views/Dataset/Index.cshtml");
        }
    }
}
