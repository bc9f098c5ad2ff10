/*
 * Provides an admin-only REST API that lists, edits, deletes, enables, reorders, reloads, exports,
 * imports and tests security providers. Stored provider records are read and changed through the
 * management service. Runnable provider instances come from the load service, which the reload,
 * import and testing endpoints use. Enable, move, reload and import answer with the full provider
 * list so the client can redraw it. Testing checks that the provider is enabled, parses custom
 * parameters, signs in to get a token and validates it, then packs the user's descriptor, context,
 * roles and organizations into a result model; every testing failure is sent as HTTP 200 with
 * Success false and a numeric error code.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Request body for the move endpoint: the name and Offset are passed unchanged to MoveAsync,
    /// which decides how the provider's position changes.
    /// </summary>
    public class SecurityProviderMoveModel
    {
        public string ProviderName { get; set; }
        public int Offset { get; set; }
    }

    /// <summary>
    /// Request body that switches every listed provider to the same Enable value in one call.
    /// </summary>
    public class SecurityProviderEnableModel
    {
        public IEnumerable<string> ProviderNames { get; set; }
        public bool Enable { get; set; }
    }

    public class SecurityProvidersImportModel
    {
        public List<SecurityProviderModel> SecurityProviders { get; set; }
    }

    /// <summary>
    /// Request body for a test sign-in; Settings goes to the load service with the name, and each
    /// CustomParameter entry is a "name:value" string parsed by TestSecurityProvider.
    /// </summary>
    public class SecurityProviderTestingModel
    {
        public string ProviderName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<ConfigurationItem> Settings { get; set; }
        public List<string> CustomParameter { get; set; }
    }

    public class ExceptionResult
    {
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Source { get; set; }
        public ExceptionResult InnerException { get; set; }

        /// <summary>
        /// Copies the exception chain recursively, so an exception with two nested inner exceptions
        /// becomes three nested ExceptionResult objects, ending where InnerException is null.
        /// </summary>
        public ExceptionResult(Exception e)
        {
            Message = e.Message;
            StackTrace = e.StackTrace;
            Source = e.Source;
            InnerException = e.InnerException == null ? null : new ExceptionResult(e.InnerException);
        }
    }

    public class SecurityProviderTestingResultModel
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public ExceptionResult Exception { get; set; }

        // Provider name
        public string ProviderName { get; set; }

        // User distinct identifier (Id of third-party authentication service or ldap path).
        public string UserId { get; set; }

        // User login name provided by security provider.
        public string UserName { get; set; }

        // context of user provided by security provider.
        public Dictionary<string, List<string>> UserContext { get; set; }

        // user roles.
        public List<string> Roles { get; set; }

        // user organizations.
        public List<string> Organizations { get; set; }

        /// <summary>
        /// Not public, so callers build instances through one of the two constructors below.
        /// </summary>
        protected SecurityProviderTestingResultModel() { }

        /// <summary>
        /// Failure result: only the error fields are set, and every user field stays null.
        /// </summary>
        public SecurityProviderTestingResultModel(string errorCode, string error, Exception e = null)
        {
            Success = false;
            ErrorCode = errorCode;
            ErrorMessage = error;
            Exception = e == null ? null : new ExceptionResult(e);
        }

        /// <summary>
        /// Success result; userDescriptor must not be null because it is dereferenced, while null
        /// roles or organizations stay null instead of becoming empty lists.
        /// </summary>
        public SecurityProviderTestingResultModel(
            IExternalUserDescriptor userDescriptor,
            Dictionary<string, List<string>> userContext,
            string[] roles,
            string[] organizations
        )
        {
            Success = true;
            ProviderName = userDescriptor.ExternalProvider;
            UserId = userDescriptor.ExternalUserId;
            UserName = userDescriptor.ExternalUserName;
            UserContext = userContext;
            Roles = roles?.ToList();
            Organizations = organizations?.ToList();
        }
    }

    /// <summary>
    /// The AdminOnly policy covers every action in this controller.
    /// </summary>
    [Route("api/v1/securityproviders")]
    [Authorize("AdminOnly")]
    public class SecurityProviderController : NoCacheControllerBase
    {
        private readonly ISecurityProviderManagementService _spmService;
        private readonly ISecurityProviderLoadService _splService;
        private readonly ILogger<SecurityProviderController> _logger;

        public SecurityProviderController(ISecurityProviderManagementService spmService, ISecurityProviderLoadService splService, ILogger<SecurityProviderController> logger)
        {
            _spmService = spmService;
            _splService = splService;
            _logger = logger;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllSecurityProviders()
        {
            var securityProviders = await _spmService.GetAllAsync();
            return Ok(securityProviders.ToList());
        }

        [HttpGet("available")]
        public async Task<IActionResult> GetAvailableSecurityProviders()
        {
            var securityProviders = await _spmService.FindEnabledAsync();
            // Enabled providers are sorted by ascending Ordinal here, while the list endpoints
            // return GetAllAsync results without sorting.
            var orderedSecurityProviders = securityProviders.OrderBy(p => p.Ordinal).ToList();
            return Ok(orderedSecurityProviders);
        }

        [HttpPut("{name}")]
        public async Task<IActionResult> UpdateSecurityProviderSettings(string name, [FromBody] SecurityProviderModel model)
        {
            if (string.IsNullOrEmpty(name) || model == null)
            {
                return BadRequest("Invalid parameters detected.");
            }

            // string.Equals is ordinal and case-sensitive, so a route name of "ldap" with a body
            // name of "LDAP" is rejected.
            if (!name.Equals(model.ProviderName))
            {
                return BadRequest("Security provider name can not be modified.");
            }

            var securityProvider = await _spmService.FindAsync(name);
            if (securityProvider is null)
            {
                return BadRequest($"Security provider '{name}' does not exist.");
            }

            // Only Description and Settings are copied onto the stored record, so its other
            // fields, such as enabled state and order, are kept; the response echoes the request
            // model, not the saved record.
            securityProvider.Description = model.Description;
            securityProvider.Settings = model.Settings;

            await _spmService.UpdateAsync(securityProvider);
            return Ok(model);
        }

        [HttpDelete("{name}")]
        public async Task<IActionResult> RemoveSecurityProvider(string name)
        {
            // An empty name throws instead of returning 400 as the other checks do.
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("Security provider name can not be empty.");
            }

            var securityProvider = await _spmService.FindAsync(name);

            if (securityProvider is null)
            {
                return BadRequest($"Security provider '{name}' does not exist.");
            }

            await _spmService.DeleteAsync(name);
            // Returns the record read before deletion, so the caller sees what was removed.
            return Ok(securityProvider);
        }

        [HttpPost("enable")]
        public async Task<IActionResult> EnableSecurityProvider([FromBody] SecurityProviderEnableModel model)
        {
            if (model == null)
            {
                // A missing body throws instead of returning an error result; the same holds in
                // MoveSecurityProvider.
                throw new ArgumentNullException(nameof(model));
            }

            try
            {
                // Any failure while changing state or re-reading the list becomes a 500 response
                // that carries only the exception message.
                await _spmService.EnableRangeAsync(model.ProviderNames, model.Enable);
                var allSecurityProviders = await _spmService.GetAllAsync();
                return Ok(allSecurityProviders.ToList());
            }
            catch (Exception e)
            {
                return StatusCode(500, e.Message);
            }
        }

        [HttpPost("move")]
        public async Task<IActionResult> MoveSecurityProvider([FromBody] SecurityProviderMoveModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            try
            {
                // After the move, the whole list is re-read so the response shows the new
                // ordinals.
                await _spmService.MoveAsync(model.ProviderName, model.Offset);
                var allSecurityProviders = await _spmService.GetAllAsync();
                return Ok(allSecurityProviders.ToList());
            }
            catch (Exception e)
            {
                return StatusCode(500, e.Message);
            }
        }

        [HttpPost("reload")]
        public async Task<IActionResult> ReloadSecurityProviders()
        {
            try
            {
                // Rebuilds the loaded providers through the load service, then returns the stored
                // records, not the loaded instances.
                await _splService.LoadProvidersAsync(true);
                var allSecurityProviders = await _spmService.GetAllAsync();
                return Ok(allSecurityProviders.ToList());
            }
            catch (Exception e)
            {
                return StatusCode(500, e.Message);
            }
        }

        [HttpGet("export")]
        public async Task<IActionResult> ExportSecurityProviders()
        {
            var allSecurityProviders = await _spmService.GetAllAsync();
            return Ok(allSecurityProviders.ToList());
        }

        [HttpPost("import")]
        public async Task<IActionResult> ImportSecurityProviders([FromBody] SecurityProvidersImportModel model)
        {
            if (model == null)
            {
                return InvalidParameterErrorResult();
            }

            // A null or empty list returns 200 with no body and imports nothing.
            if (model.SecurityProviders.IsNullOrEmpty())
            {
                return Ok();
            }

            try
            {
                // The load service is handed to ImportAsync, and its returned collection is sent
                // back as the new full list.
                var allSecurityProviders = await _spmService.ImportAsync(model.SecurityProviders, _splService);
                return Ok(allSecurityProviders.ToList());
            }
            catch (Exception e)
            {
                return ExceptionErrorResult(e);
            }
        }

        [HttpPost("testing")]
        public async Task<IActionResult> TestSecurityProvider([FromBody] SecurityProviderTestingModel model)
        {
            if (model == null)
            {
                // Testing always answers 200, and the code tells failures apart: 7005 no body,
                // 7004 missing credentials, 7001 not enabled, 7002 load returned null, 7003 bad
                // token, 7006 exception.
                return Ok(new SecurityProviderTestingResultModel("7005", "Parameter can not be null."));
            }

            if (string.IsNullOrEmpty(model.Username) || string.IsNullOrEmpty(model.Password))
            {
                return Ok(new SecurityProviderTestingResultModel("7004", "User name and password are required."));
            }

            // check the provider is enabled at first.
            var securityProviders = await _spmService.FindEnabledAsync();

            // Exact ordinal name match against enabled providers only, so a disabled or unknown
            // name both give 7001.
            if (!securityProviders.Any(p => p.ProviderName == model.ProviderName))
            {
                return Ok(new SecurityProviderTestingResultModel("7001", $"Security provider '{model.ProviderName}' is not enabled."));
            }

            // analyse the custom parameters
            IDictionary<string, string> customParam = null;

            if (!model.CustomParameter.IsNullOrEmpty())
            {
                customParam = new Dictionary<string, string>();
                var queryString = model.CustomParameter.Where(p => !string.IsNullOrEmpty(p) && p.Contains(':'));
                foreach (var singleQueryString in queryString)
                {
                    var index = singleQueryString.IndexOf(':');
                    if (index <= 0) continue;

                    var paramName = singleQueryString.Substring(0, index).Trim();
                    if (string.IsNullOrEmpty(paramName) || customParam.ContainsKey(paramName)) continue;

                    var paramValue = singleQueryString.Substring(index + 1).Trim();
                    customParam.Add(paramName, paramValue);
                }
            }

            try
            {
                // The settings from the request are used to build the provider instance being
                // tested.
                var provider = await _splService.GetProviderAsync(model.ProviderName, model.Settings);
                if (provider is null)
                {
                    return Ok(new SecurityProviderTestingResultModel("7002", $"Load security provider '{model.ProviderName}' failed."));
                }

                // make sure the user name and password are correct and the user can be accessed.
                var token = await provider.GenerateTokenAsync(model.Username, model.Password, customParam);
                // The token is validated only when it is non-empty; an empty token or a failed
                // validation both give 7003.
                if (string.IsNullOrEmpty(token) || !(await provider.ValidateTokenAsync(token)))
                {
                    return Ok(new SecurityProviderTestingResultModel("7003", $"Invalid username or password."));
                }

                // The four lookups run one after another, all with the same validated token.
                var userDescriptor = await provider.GetUserDescriptorAsync(token);
                var userContext = await provider.GetUserContextAsync(token);
                var userRoles = await provider.GetUserRolesAsync(token);
                var userOrgs = await provider.GetUserOrganizationsAsync(token);
                var userContextDict = new Dictionary<string,List<string>>();
                foreach (var key in userContext.Keys)
                {
                    // TryAdd keeps the first value for a repeated key, and a key whose values come
                    // back null is stored with a null list.
                    userContextDict.TryAdd(key, (await userContext.GetValuesAsync(key))?.ToList());
                }

                return Ok(new SecurityProviderTestingResultModel(userDescriptor, userContextDict, userRoles, userOrgs));
            }
            catch (Exception e)
            {
                // The null-conditional call lets the controller work without a logger; the message
                // includes the provider and user names but not the password.
                _logger?.LogError(e, $"Testing security provider '{model.ProviderName}' with user '{model.Username}' failed.");

                // The result carries the whole exception chain, including stack traces, back to
                // the client.
                var exception = new SecurityProviderTestingResultModel("7006", $"Testing security provider '{model.ProviderName}' with user '{model.Username}' failed.", e);
                return Ok(exception);
            }
        }
    }
}
