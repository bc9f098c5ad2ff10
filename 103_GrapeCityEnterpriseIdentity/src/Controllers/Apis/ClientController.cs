/*
 * Admin-only REST endpoints under api/v1/clients that search, read, create, update, enable or
 * disable, delete and re-secret clients through the client management service. After each
 * successful write, the IdentityServer4 client cache entry for that client id is overwritten with
 * a freshly converted Client, so cached reads match the stored data. Deletion does the reverse and
 * replaces any cached entry with null using the instant expiration. Bad input returns 400 with a
 * fixed message, an unknown id returns 404, and exceptions inside the write blocks become 500 with
 * the exception message.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.IdentityServer;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Client = IdentityServer4.Models.Client;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/clients")]
    [Authorize(Policy = "AdminOnly")]
    public class ClientController : NoCacheControllerBase
    {
        private readonly IClientManagementService _clientService;
        /// <summary>
        /// Cache of IdentityServer4 Client objects keyed by client id; this controller writes it
        /// after every change it makes.
        /// </summary>
        private readonly IdentityServer4.Services.ICache<Client> _cache;

        /// <summary>
        /// Shared response texts for 400 and 404 results across the actions.
        /// </summary>
        private readonly string _invalidParameter = "Invalid parameter.";
        private readonly string _notFound = "Client not found.";

        public ClientController(IClientManagementService clientService,
            IdentityServer4.Services.ICache<Client> cache)
        {
            _clientService = clientService;
            _cache = cache;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll(SearchModel model)
        {
            var clients = await _clientService.SearchBizModelsAsync(model);
            return Ok(clients);
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest(_invalidParameter);
            }
            var client = await _clientService.FindBizModelAsync(id);
            if (client != null)
            {
                return Ok(new SingleModelResponse<ClientBizModel> { Model = client });
            }
            return NotFound(_notFound);
        }

        [HttpPost]
        public async Task<IActionResult> AddClient([FromBody] ClientBizModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.ClientName))
            {
                return BadRequest(_invalidParameter);
            }
            // The duplicate check runs only when the caller supplies a ClientId. With an empty
            // ClientId the check is skipped, and the id returned by AddClientUsingBizModelAsync is
            // used as the cache key.
            if (!string.IsNullOrEmpty(model.ClientId) && await _clientService.FindAsync(model.ClientId) != null)
            {
                return BadRequest("Client already exists.");
            }

            // Reads the caller's "sub" claim, outside the try block, and records it as the creator
            // along with a UTC creation time.
            var userId = HttpContext.User.FindFirst("sub").Value;
            model.CreatorId = userId;
            model.CreationTime = DateTime.UtcNow;
            try
            {
                var clientId = await _clientService.AddClientUsingBizModelAsync(model);
                // Caches the converted model under the id the service returned, using the default
                // expiration.
                await _cache.SetAsync(clientId, model.ToIdentity4Client(), IdentityCacheHelper.DefaultExpiration);
                return Created("/api/v1/clients/" + model.ClientId, new SingleModelResponse<ClientBizModel> { Model = model });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateClient(string id, [FromBody] ClientBizModel model)
        {
            // The route id must equal the body's ClientId exactly; string inequality is ordinal,
            // so "abc" and "ABC" do not match.
            if (string.IsNullOrEmpty(id) || model == null || id != model.ClientId)
            {
                return BadRequest(_invalidParameter);
            }
            var client = await _clientService.FindAsync(id);
            if (client == null)
            {
                return NotFound(_notFound);
            }
            try
            {
                // Both the stored entity and the incoming model are handed to the service, which
                // applies the model to the entity.
                await _clientService.UpdateClientUsingBizModelAsync(client, model);
                await _cache.SetAsync(id, model.ToIdentity4Client(), IdentityCacheHelper.DefaultExpiration);
                return Ok(new SingleModelResponse<ClientBizModel> { Model = model });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteClient(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest(_invalidParameter);
            }
            var client = await _clientService.FindAsync(id);
            if (client == null)
            {
                return NotFound(_notFound);
            }
            try
            {
                await _clientService.DeleteAsync(id);
                // The cache is only touched when it holds an entry. Overwriting that entry with
                // null and the instant expiration stops a cached copy from outliving the deleted
                // client.
                var cachedClient = await _cache.GetAsync(id);
                if (cachedClient != null)
                {
                    await _cache.SetAsync(id, null, IdentityCacheHelper.InstantlyExpiration);
                }
                // Returns the entity loaded before deletion, since it no longer exists in storage.
                return Ok(new SingleModelResponse<ClientModel> { Model = client });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpPut("{id}/enable")]
        public async Task<IActionResult> EnableClient(string id, [FromBody] bool enable)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest(_invalidParameter);
            }
            var client = await _clientService.FindAsync(id);
            if (client == null)
            {
                return NotFound(_notFound);
            }
            try
            {
                client.Enabled = enable;
                await _clientService.UpdateAsync(client);
                // Reloads the business model after saving and converts it, so the cache holds the
                // same shape that AddClient and UpdateClient store.
                await _cache.SetAsync(id, (await _clientService.FindBizModelAsync(id)).ToIdentity4Client(), IdentityCacheHelper.DefaultExpiration);
                return Ok();
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        [HttpPut("{id}/secret")]
        public async Task<IActionResult> UpdateSecret(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest(_invalidParameter);
            }
            var client = await _clientService.FindAsync(id);
            if (client == null)
            {
                return NotFound(_notFound);
            }
            try
            {
                // The generated secret is stored on the client and returned in the response body
                // under the secret property.
                var secret = Services.SecretGenerator.RandomSecret(32);
                client.ClientSecret = secret;
                await _clientService.UpdateAsync(client);
                await _cache.SetAsync(id, (await _clientService.FindBizModelAsync(id)).ToIdentity4Client(), IdentityCacheHelper.DefaultExpiration);
                return Ok(new SingleModelResponse<object> { Model = new { secret } });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }
    }

    /// <summary>
    /// Request body shape carrying an array of candidate values.
    /// </summary>
    public class CheckAvailableValuesModel
    {
        public string[] AvailableValues { get; set; }
    }
}
