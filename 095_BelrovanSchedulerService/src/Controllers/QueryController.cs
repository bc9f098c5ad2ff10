/*
 * Exposes GET endpoints under the controller's route that fetch all tasks or all workers from the
 * injected schedule service and return them as JSON.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Belrovan.Scheduler.Service.Controllers
{
    [Route("[controller]")]
    public class QueryController : Controller
    {
        [HttpGet("all-tasks")]
        public async Task<IActionResult> QueryAllTasks([FromServices] IScheduleService schedule)
        {
            // Passing RequestAborted lets the query stop when the client disconnects.
            var tasks = await schedule.QueryAllTasks(HttpContext.RequestAborted);
            return Json(tasks);
        }

        [HttpGet("all-workers")]
        public async Task<IActionResult> QueryAllWorkers([FromServices] IScheduleService schedule)
        {
            var workers = await schedule.QueryAllWorkers(HttpContext.RequestAborted);
            return Json(workers);
        }
    }
}
