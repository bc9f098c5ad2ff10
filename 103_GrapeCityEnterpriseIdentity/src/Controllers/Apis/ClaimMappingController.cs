/*
 * Admin-only REST endpoints under api/v1/claim-mappings that list, read, create, rename and delete
 * claim mappings, each pairing a mapping name with the name of a customizable property. Every
 * write path trims the incoming names and checks them before touching storage. Name uniqueness is
 * checked through the claim mapping service, and the target property's existence through the
 * customize property service, both ignoring case. Built-in mappings can be listed but are refused
 * on modify and delete, and storage exceptions are returned as error code "100".
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/claim-mappings")]
    [Authorize(Policy = "AdminOnly")]
    public class ClaimMappingController : NoCacheControllerBase
    {
        private readonly IClaimMappingManagementService _claimMappingService;
        private readonly ICustomizePropertyManagementService _customizePropService;
        private readonly IStringLocalizer<ClaimMappingController> _localizer;

        public ClaimMappingController(IClaimMappingManagementService claimMappingService, ICustomizePropertyManagementService customizePropService, IStringLocalizer<ClaimMappingController> localizer)
        {
            _claimMappingService = claimMappingService;
            _customizePropService = customizePropService;
            _localizer = localizer;
        }

        [HttpGet]
        public async Task<IActionResult> GetAllClaimMappings()
        {
            var claimMappings = await _claimMappingService.GetAllAsync();
            // OrderBy is a stable sort, so built-in mappings come first and each group keeps the
            // order the service returned. For example, [custom A, built-in B, custom C] becomes
            // [B, A, C].
            var results = claimMappings.OrderBy(m => m.IsBuiltIn ? 0 : 1).ToList();
            return Ok(new ModelListResponse<ClaimMappingModel> { Models = results });
        }

        [HttpGet("/api/v1/available-claims")]
        public async Task<IActionResult> GetAllClaims()
        {
            // Serves its own absolute route, /api/v1/available-claims, rather than a path under
            // the controller's route prefix.
            var claims = await _claimMappingService.AvailableClaimsAsync();
            return Ok(new ModelListResponse<string> { Models = claims.ToList() });
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetClaimMapping(string id)
        {
            // No lookup failure is signalled here: an unknown id still returns 200, with whatever
            // FindAsync produced as the model.
            var mapping = await _claimMappingService.FindAsync(id);
            return Ok(new SingleModelResponse<ClaimMappingModel> { Model = mapping });
        }

        [HttpPost]
        public async Task<IActionResult> AddClaimMapping([FromBody] ClaimMappingModel model)
        {
            // The null and empty checks must come before Trim, because Trim on a null Name or
            // PropName would throw.
            if (model == null || string.IsNullOrEmpty(model.Name) || string.IsNullOrEmpty(model.PropName))
            {
                return InvalidParameterErrorResult();
            }
            var name = model.Name.Trim();
            var propName = model.PropName.Trim();
            // Checked again after trimming, because a value such as "   " passes the first check
            // but trims to an empty string.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(propName))
            {
                return InvalidParameterErrorResult();
            }
            if (!Util.IsValidCustomPropertyName(name))
            {
                return ErrorResult("3006", _localizer["CMC_InvalidClaimMappingName"], null);
            }
            // Duplicate names are compared ignoring case, so "Dept" is rejected when "dept"
            // already exists.
            if (await _claimMappingService.ExistsAsync((c) => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("3001", _localizer["CMC_ClaimMappingAlreadyExists"], new { name });
            }
            if (!await _customizePropService.ExistsAsync((c) => c.Name.Equals(propName, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("3003", _localizer["CMC_CustomizePropertyNotExist"], new { propName });
            }

            try
            {
                // A fresh model is built from only the trimmed name and property name, so any
                // other fields in the posted body are dropped. This new instance is what gets
                // stored and returned.
                var claimMapping = new ClaimMappingModel(name, propName, false);
                await _claimMappingService.AddAsync(claimMapping);
                return Ok(claimMapping);
            }
            catch (Exception ex)
            {
                // Any failure from storage becomes error code "100", carrying the exception
                // message.
                return ErrorResult("100", ex.Message, null);
            }
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> ModifyClaimMapping(string id, [FromBody] ClaimMappingModel model)
        {
            // Trimming happens only after these checks, for the same reason as in AddClaimMapping.
            if (string.IsNullOrEmpty(id) || model == null || string.IsNullOrEmpty(model.Name) || string.IsNullOrEmpty(model.PropName))
            {
                return InvalidParameterErrorResult();
            }
            var name = model.Name.Trim();
            var propName = model.PropName.Trim();
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(propName))
            {
                return InvalidParameterErrorResult();
            }

            var claimMapping = await _claimMappingService.FindAsync(id);
            if (claimMapping == null)
            {
                return ErrorResult("3002", _localizer["CMC_ClaimMappingNotExist"], new { id });
            }
            if (claimMapping.IsBuiltIn)
            {
                return ErrorResult("3004", _localizer["CMC_BuiltInClaimMappingModifyError"], null);
            }

            // The uniqueness lookup runs only when the name really changes, ignoring case.
            // Renaming "Dept" to "dept" skips it; otherwise the lookup would find the mapping
            // itself and reject the rename.
            var isNameChanged = !claimMapping.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
            if (isNameChanged && await _claimMappingService.ExistsAsync((c) => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("3001", _localizer["CMC_ClaimMappingAlreadyExists"], new { name });
            }
            // The property's existence is re-checked only when the property name changes, so an
            // unchanged PropName is accepted even if that property is no longer found.
            var isPropNameChanged = !claimMapping.PropName.Equals(propName, StringComparison.OrdinalIgnoreCase);
            if (isPropNameChanged && !await _customizePropService.ExistsAsync((c) => c.Name.Equals(propName, StringComparison.OrdinalIgnoreCase)))
            {
                return ErrorResult("3003", _localizer["CMC_CustomizePropertyNotExist"], new { propName });
            }
            // The loaded mapping is changed in place and then passed to UpdateAsync, so fields not
            // sent in the body keep their stored values.
            claimMapping.Name = name;
            claimMapping.PropName = propName;
            try
            {
                await _claimMappingService.UpdateAsync(claimMapping);
                return Ok(claimMapping);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message, null);
            }
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteClaimMapping(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return InvalidParameterErrorResult();
            }
            var claimMapping = await _claimMappingService.FindAsync(id);
            if (claimMapping == null)
            {
                return ErrorResult("3002", _localizer["CMC_ClaimMappingNotExist"], new { id });
            }
            if (claimMapping.IsBuiltIn)
            {
                // Deletion of a built-in mapping has its own code, 3005, separate from the 3004
                // used for modify.
                return ErrorResult("3005", _localizer["CMC_BuiltInClaimMappingDeleteError"], null);
            }
            try
            {
                await _claimMappingService.DeleteAsync(claimMapping);
                return Ok(claimMapping);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message, null);
            }
        }
    }

    /// <summary>
    /// Request body shape holding a sequence of strings in Items.
    /// </summary>
    public class UpdateStringItemsModel
    {
        public IEnumerable<string> Items { get; set; }
    }
}
