/*
 * Exposes the portal startup data through an anonymous GET request, so clients can load it before
 * signing in. The query flag picks the admin or regular portal, and the service builds the whole
 * result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server.Controllers
{
    [Route("api/portalinitdata")]
    public class PortalInitDataController : BaseController<PortalInitDataController>
    {
        /// <summary>
        /// Returns whatever the service produces, including null when the portal plugin or its
        /// settings group is missing.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public async Task<PortalInitData> GetInitInfo([FromServices]IPortalInitDataService portalInitDataService, [FromQuery] bool isAdminPortal)
        {
            var initData = await portalInitDataService.GetInitDataAsync(isAdminPortal, true);
            return initData;
        }
    }
}
