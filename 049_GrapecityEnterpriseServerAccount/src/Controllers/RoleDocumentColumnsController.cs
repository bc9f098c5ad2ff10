/*
 * Exposes routes under api/documentcolumns to list, read, replace, bulk-import and delete the
 * document columns each role may see. Each action gets IRoleDocumentColumnServices and the
 * request's IStorageSession injected and passes all storage work to the service. Results come back
 * wrapped as { success, data } or { success }, and no-store caching is inherited from the base
 * controller.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Account.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Account.Controllers
{
    [Route("api/documentcolumns")]
    public class RoleDocumentColumnsController : NoCacheControllerBase
    {
        #region Administrator

        [HttpGet("list")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> GetDocumentColumns([FromServices] IRoleDocumentColumnServices roleDocumentColumnServices,
            [FromServices] IStorageSession session)
        {
            // Returns every role's column set, not filtered by role.
            var columns = await roleDocumentColumnServices.GetRoleDocumentColumnsAsync(session);
            return Ok(new { success = true, data = columns });
        }

        [HttpGet("{role}")]
        public async Task<IActionResult> GetRoleDocumentColumns(string role,
            [FromServices] IRoleDocumentColumnServices roleDocumentColumnServices,
            [FromServices] IStorageSession session)
        {
            // The role comes from the path segment, so a request such as GET
            // api/documentcolumns/Admin reads the columns for "Admin".
            var columns = await roleDocumentColumnServices.GetRoleDocumentColumnByRoleAsync(session, role);
            return Ok(new { success = true, data = columns });
        }

        [HttpPut]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> UpdateRoleDocumentColumns([FromBody] RoleControlColumnViewModel model,
            [FromServices] IRoleDocumentColumnServices roleDocumentColumnServices,
            [FromServices] IStorageSession session)
        {
            // Rejects the whole update if any requested column is outside AllowedColumn. For
            // example, ["type","foo"] gives 400 when "foo" is not allowed, and nothing is written.
            if (model.Columns.Any(c => !roleDocumentColumnServices.AllowedColumn.Contains(c)))
            {
                return BadRequest("Column invalid.");
            }
            // Replaces the role's column set with model.Columns; the service's boolean result is
            // returned as success.
            var success = await roleDocumentColumnServices.UpdateRoleDocumentColumnsAsync(
                session, model.Role, model.Columns);
            return Ok(new { success = success });
        }

        [HttpPost("import")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> ImportRoleDocumentColumns([FromBody] RolesColumnImportModel model,
            [FromServices] IRoleDocumentColumnServices roleDocumentColumnServices,
            [FromServices] IStorageSession session)
        {
            // A body that cannot be bound gives null here, which is answered with 400.
            if (model == null)
                return BadRequest("Role Control Columns invalid.");
            // A missing or empty Roles array returns a bare 200 with no body, and the service is
            // never called.
            if (model.Roles == null || model.Roles.Length < 1)
                return Ok();
            // This action does not check columns against AllowedColumn, unlike the PUT action.
            var success = await roleDocumentColumnServices.ImportRoleDocumentColumnsAsync(session, model);
            return Ok(new { success = success });
        }

        [HttpDelete("{role}")]
        [Authorize(Policy = "AdminOnly")]
        public async Task<IActionResult> RemoveRoleDocumentColumns(string role,
            [FromServices] IRoleDocumentColumnServices roleDocumentColumnServices,
            [FromServices] IStorageSession session)
        {
            // The role to remove is taken from the path; success reports the service's result.
            var success = await roleDocumentColumnServices.RemoveRoleDocumentColumnsAsync(session, role);
            return Ok(new { success = success });
        }
        #endregion
    }
}
