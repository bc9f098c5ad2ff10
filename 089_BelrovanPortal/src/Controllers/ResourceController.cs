/*
 * Only users signed in through OpenIdConnect who hold the view-resource-portal role can reach this
 * controller; it declares no actions of its own.
 */
using Belrovan.Portal.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Portal.Controllers
{
    [Authorize(AuthenticationSchemes = "OpenIdConnect", Roles = "view-resource-portal")]
    public class ResourceController : BaseController<ResourceController>
    {
        public ResourceController(IConfiguration config) : base(config)
        {
        }
    }
}
