/*
 * Handles GET api/modeldrafts/{id}/personal and returns the draft envelope from IModelDraftsApi as
 * JSON.
 */
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using Microsoft.AspNetCore.Http;

using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;

namespace Grapecity.Enterprise.Server.Dataset.Controllers
{
    [Route("api/modeldrafts")]
    public class ModelDraftsController : NoCacheControllerBase<ModelDraftsController>
    {
        public ModelDraftsController(IConfiguration configuration, IHttpLoopback2 httpLoopback2)
            : base(configuration, httpLoopback2)
        {
        }

        [Route("{id}/personal")]
        [HttpGet]
        [ProducesResponseType(typeof(Envelope<ModelDraft>), StatusCodes.Status200OK)]
        public IActionResult Draft(string id,[FromServices] IModelDraftsApi modelDraftsApi)
        {
            var envelope = modelDraftsApi.Draft(id);
            // Serializes with ModelDraftsApi.JsonSettings and not the default settings, so the
            // output uses the JSON shape that API defines.
            return this.Json(envelope, ModelDraftsApi.JsonSettings);
        }
    }
}
