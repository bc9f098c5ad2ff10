using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// Base of the server's controllers: the MVC helpers (ViewBag, Json, Ok, NotFound...) plus a
    /// request-aware logger named after the controller and, where handed in, the configuration.
    /// </summary>
    public abstract class BaseController<T> : Controller where T : BaseController<T>
    {
        protected readonly IConfiguration _config;
        private CustomLogger<T> _logger;

        protected BaseController()
        {
        }

        protected BaseController(IConfiguration config)
        {
            _config = config;
        }

        protected CustomLogger<T> Logger =>
            _logger ??= new CustomLogger<T>(() => HttpContext, () => ControllerContext?.ActionDescriptor);
    }
}
