/*
 * Exposes stored resources over HTTP. One action returns a single resource's bytes by module and
 * id, with long-lived cache headers. An admin-only action lists every stored resource's id, module
 * and type. The content type of a returned resource is chosen from its resource type through a
 * small mapping.
 */
namespace Grapecity.Enterprise.Server.Controllers
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Net.Mime;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using GrapeCity.Enterprise.Storage.Facade;

    using Grapecity.Enterprise.Server.Services;    
    using Grapecity.Enterprise.Server.Storage;

    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Net.Http.Headers;

    [Route("api/resource")]
    public class ResourceController : BaseController<ResourceController>
    {
        [HttpGet("{module}/{resourceId}")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public IActionResult GetResource(string module, string resourceId, [FromServices] IResourceService resourceService)
        {
            Logger.Info($"Enter endpoint api/resource/{module}/{resourceId}");

            // A resource is returned only when the id exists and its Module matches the route
            // segment, ignoring case. For example, module "Portal" matches a stored "portal". A
            // wrong module gets the same 404 with the id as a missing one.
            var resource = resourceService.GetResource(resourceId);
            if (resource is null)
            {
                Logger.Warning($"Resource {resourceId} not found");
                return NotFound(resourceId);
            }
            else if (!resource.Module.Equals(module, StringComparison.OrdinalIgnoreCase))
            {
                // The protection of resource access
                Logger.Warning($"The {module} resource {resourceId} not found. Please confirm right module");
                return NotFound(resourceId);
            }

            // Content is marked cacheable for a year: an Expires header one year ahead, and public
            // Cache-Control with a max-age of 365 days.
            Response.GetTypedHeaders().Expires = DateTimeOffset.Now.AddYears(1);
            Response.GetTypedHeaders().CacheControl =
                new CacheControlHeaderValue()
                {
                    Public = true,
                    MaxAge = TimeSpan.FromDays(365),
                    NoCache = false,
                    NoStore = false
                };

            return File(resource.Data, GetContentType(resource.ResourceType));
        }

        [Authorize("AdminOnly")]
        [HttpGet("resources")]
        public IActionResult GetResources([FromServices] IStorageSession storageSession)
        {
            Logger.Info("Enter endpoint api/resource/resources");

            // Only identifying fields are projected, so the listing never carries the resource
            // data itself.
            var result = storageSession.Query<ResourceModel>()
                                .Select(r => new { ResourceId = r.Id, r.Value.Module, r.Value.ResourceType })
                                .ToList();
            return Json(result);
        }

        private string GetContentType(ResourceType resourceType)
        {
            // Binary and any type not listed fall back to application/octet-stream.
            return resourceType switch
            {
                ResourceType.Binary => MediaTypeNames.Application.Octet,
                ResourceType.JavaScript => "application/javascript",
                ResourceType.CSS => "text/css",
                _ => MediaTypeNames.Application.Octet,
            };
        }
    }
}
