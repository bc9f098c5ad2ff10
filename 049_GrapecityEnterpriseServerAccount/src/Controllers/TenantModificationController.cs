/*
 * Models a tenant change notification (a change type plus the tenant's id, name, enabled flag and
 * name/value properties) and a route that accepts it from authenticated callers. The action
 * answers every request with 200 OK and an empty body.
 */
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Account.Controllers
{
    public class TenantModifyModel
    {
        /// <summary>
        /// Free-form string; no value is checked in the shown code.
        /// </summary>
        public string ModifyType { get; set; }
        public TenantModel Tenant { get; set; }
    }

    public class TenantModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Extra tenant attributes as a list of name/value string pairs.
        /// </summary>
        public List<PropModel> Props { get; set; }
    }

    public class PropModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    [Route("api/tenantmodifications")]
    [Authorize]
    public class TenantModificationController : NoCacheControllerBase
    {
        [HttpPost]
        public IActionResult TenantModified([FromBody] TenantModifyModel model, [FromServices] INotifyCenter notify)
        {
            return Ok();
        }
    }
}
