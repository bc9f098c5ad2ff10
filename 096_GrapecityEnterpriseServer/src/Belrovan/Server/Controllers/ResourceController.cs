/*
 * Restricts every action of this controller to users in the view-resource-portal role and hands
 * configuration to the shared base controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Server.Controllers
{
    [Authorize(Roles = "view-resource-portal")]
    public class ResourceController : BaseController<ResourceController>
    {
        public ResourceController(IConfiguration config): base(config)
        {
        }
    }
}
