/*
 * Renders the Index view with no model for requests routed to this controller.
 */
using Microsoft.AspNetCore.Mvc;

namespace Grapecity.Enterprise.Server.Controllers
{
    public class HomeController : BaseController<HomeController>
    {
        public IActionResult Index()
        {
            return View();
        }
    }
}
