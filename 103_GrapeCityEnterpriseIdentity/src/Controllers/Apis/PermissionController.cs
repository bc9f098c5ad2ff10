/*
 * Serves read-only permission lists at api/v1/permissions, limited to callers who pass the
 * OrgAdmin policy. Each action asks the injected service for permissions, sorts them by Order
 * ascending and wraps them in a ModelListResponse.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// 权限接口
    /// </summary>
    [Route("api/v1/permissions")]
    [Authorize("OrgAdmin")]
    public class PermissionController : NoCacheControllerBase
    {
        private readonly IPermissionManagementService _permissionService;

        public PermissionController(IPermissionManagementService permissionService)
        {
            _permissionService = permissionService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllPermissions()
        {
            var permissions = await _permissionService.GetAllAsync(null);
            // OrderBy is a stable sort, so permissions with equal Order keep the order the service
            // returned them in.
            return Ok(new ModelListResponse<PermissionModel>
            {
                Models = permissions.OrderBy(p => p.Order).ToList()
            });
        }

        /// <summary>
        /// Same as the action above, except that only enabled permissions come back.
        /// </summary>
        [HttpGet("enabled")]
        public async Task<IActionResult> GetEnabledPermissions()
        {
            var permissions = await _permissionService.FindEnabledPermissionsAsync();
            return Ok(new ModelListResponse<PermissionModel>
            {
                Models = permissions.OrderBy(p => p.Order).ToList()
            });
        }
    }
}
