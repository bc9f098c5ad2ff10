/*
 * Gives admin-only read access to all API scopes at GET api/v1/api-scopes, returning the scope
 * service's business models as one list; this is its only action and it makes no writes.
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
    [Route("api/v1/api-scopes")]
    [Authorize("AdminOnly")]
    public class ApiScopeController : NoCacheControllerBase
    {
        private readonly IApiScopeManagementService _scopeService;

        public ApiScopeController(IApiScopeManagementService scopeService)
        {
            _scopeService = scopeService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllScopes()
        {
            var models = await _scopeService.GetAllBizModelsAsync();

            // ToList materialises the service result before it is wrapped in the response.
            return Ok(new ModelListResponse<ApiScopeBizModel> { Models = models.ToList() });
        }
    }
}
