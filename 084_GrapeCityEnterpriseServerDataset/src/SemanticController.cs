/*
 * Serves the semantic model designer page: a create route limited to the create-semantic-model
 * role, and an edit route that first loads the stored document by id. Both routes fill the ViewBag
 * through the base class's SetDesignerInitData and render the Semantic Index view, while failed
 * loads on the edit route redirect to the error page instead. The absolute action routes start
 * with "/", so they are not combined with the controller's /api/models prefix.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;

using Grapecity.Enterprise.Server.Dataset;

namespace Grapecity.Enterprise.Server.Dataset
{
    [Route("/api/models")]
    public class SemanticController : NoCacheControllerBase<SemanticController>
    {
        public SemanticController(IConfiguration configuration, IHttpLoopback2 httpLoopback2) : base(configuration, httpLoopback2)
        {
        }

        [Authorize(Roles = "create-semantic-model")]
        [HttpGet("/models/create")]
        public async Task<IActionResult> Create([FromServices]IHostEnvironment env,
            [FromServices]IConfiguration config, [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices]ICustomThemeService themeService)
        {
            // An empty id tells the shared view that no existing model is being edited.
            SetDesignerInitData(string.Empty, env, config, themeService, supportLanguageService);
            // The explicit path is needed because, by default, the view would be looked up under
            // this action's own name, Create.
            return View("Views/Semantic/Index.cshtml");
        }

        [HttpGet("/models/edit/{id?}")]
        public async Task<IActionResult> Index(string id, [FromServices]IStorageSession documentSession,
            [FromServices]IHostEnvironment env, [FromServices]IConfiguration config,
            [FromServices]ISupportLanguageService supportLanguageService, [FromServices]ICustomThemeService themeService)
        {
            Envelope<Grapecity.Enterprise.Server.Storage.Document> document;
            try
            {
                // A permission failure and a missing entity redirect with different error ids. A
                // null result below reuses the not-found id, so both cases look the same to the
                // user.
                document = await documentSession.GetAsync<Grapecity.Enterprise.Server.Storage.Document>(id);
            }
            catch (NoEntityPermissionException)
            {
                return Redirect("/error/?errorid=common_10002&hidebackbtn=true");
            }
            catch (EntityNotFoundException)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }

            if (document is null)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }

            //正常访问
            SetDesignerInitData(id, env, config, themeService, supportLanguageService);

            // The default view name is the action name, Index, which is the same view that Create
            // names explicitly.
            return View();
        }
    }
}
