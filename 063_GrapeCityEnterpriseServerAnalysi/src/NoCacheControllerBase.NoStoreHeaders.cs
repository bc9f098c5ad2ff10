/*
 * Adds no-store and no-cache headers to each response before a controller action runs, then
 * continues with the base Controller's own pre-action handling.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public class NoCacheControllerBase<T> : Controller where T : ControllerBase
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            this.Response.Headers["Cache-Control"] = "no-store";
            this.Response.Headers["Pragma"] = "no-cache";
            base.OnActionExecuting(context);
        }
    }
}
