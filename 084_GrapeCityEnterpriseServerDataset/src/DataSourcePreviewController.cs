/*
 * Serves the preview page for one data source at datasources/view/{id}. The GET action loads the
 * data source through the storage session and turns permission and not-found failures into
 * redirects to the shared error page. Otherwise it puts the document title in ViewBag, passes the
 * id and injected services to the base class's designer setup, and renders the default view.
 */
using System;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// 数据源库预览设计器
    /// </summary>
    [Route("datasources/view")]
    public class DataSourcePreviewController : NoCacheControllerBase<DataSourcePreviewController>
    {
        /// <summary>
        /// Takes no dependencies of its own and passes configuration and loopback straight to the
        /// base controller.
        /// </summary>
        public DataSourcePreviewController(IConfiguration configuration, IHttpLoopback2 httpLoopback2)
            : base(configuration, httpLoopback2)
        {

        }

        /// <summary>
        /// 加载数据源预览
        /// </summary>
        [HttpGet("{id}")]
        public async Task<IActionResult> Index(
            string id,
            [FromServices] IHostEnvironment env,
            [FromServices] IStorageSession documentSession,
            [FromServices] IConfigurationService settings,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] ICustomThemeService themeService)
        {
            // A null or empty id gets a 400 before any storage lookup is attempted.
            if (string.IsNullOrEmpty(id))
            {
                return new BadRequestResult();
            }
            // Starts as null so that a lookup which returns nothing without throwing still reaches
            // the null check below.
            var document = default(Revision<Storage.Document>);
            try
            {
                document = await documentSession.GetDatasourceAsync(id);
            }
            catch (NoEntityPermissionException)
            {
                return Redirect("/error/?errorid=common_10002&hidebackbtn=true");//无权访问
            }
            catch (EntityNotFoundException)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");//无此资源
            }

            // A null revision is treated the same as EntityNotFoundException and gets the same
            // error redirect.
            if (document == null)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");//无此资源
            }

            ViewBag.DocName = document.Value.Title;
            // Runs only after the data source was found and readable, so designer data is prepared
            // only for documents that can be shown.
            SetDesignerInitData(id, env, settings, themeService, supportLanguageService);
            return View();
        }
    }
}
