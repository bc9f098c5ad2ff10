/*
 * Exposes an API under api/v1/customizeproperties to list, read, create, rename and delete custom
 * properties, and to test a proposed list of allowed values against values users already hold.
 * Property records come from the custom property service and user values from the user property
 * service. Claim mappings are keyed by property name, so create, rename and delete adjust them
 * after the property itself changes. Write paths validate input and name uniqueness first, and an
 * exception during the writes is returned as error code 100 with the exception message.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/customizeproperties")]
    public class CustomizePropertiesController : NoCacheControllerBase
    {
        private readonly ICustomizePropertyManagementService _propService;
        private readonly IUserPropertyManagementService _userPropService;
        private readonly IClaimMappingManagementService _claimMappingService;
        private readonly IStringLocalizer<CustomizePropertiesController> _localizer;

        public CustomizePropertiesController(
            ICustomizePropertyManagementService propService,
            IUserPropertyManagementService userPropService,
            IClaimMappingManagementService claimMappingService,
            IStringLocalizer<CustomizePropertiesController> localizer)
        {
            _propService = propService;
            _userPropService = userPropService;
            _claimMappingService = claimMappingService;
            _localizer = localizer;
        }

        [Authorize]
        [HttpGet]
        public async Task<IActionResult> GetCustomizeProperties()
        {
            var customizeProperties = await _propService.GetAllBizModelsAsync(null);
            // Sorting is ordinal and case-insensitive, so "age" and "Age" sort together whatever
            // the culture.
            return Ok(customizeProperties.OrderBy(s => s.Name, StringComparer.OrdinalIgnoreCase).ToList());
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpGet("{id}")]
        public async Task<IActionResult> GetCustomizeProperty(string id)
        {
            if (string.IsNullOrEmpty(id))
                return InvalidParameterErrorResult();

            var customizeProperty = await _propService.FindBizModelAsync(id);
            if (customizeProperty == null)
                return ErrorResult("4003", _localizer["CPC_CustomizePropertyNotExist"], new { id = id });

            return Ok(customizeProperty);
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpPost]
        public async Task<IActionResult> AddCustomizeProperty([FromBody] CustomizePropertyBizModel model)
        {
            // The body and a non-empty name are required before the format check and the duplicate
            // lookup run.
            if (model == null || string.IsNullOrEmpty(model.Name))
                return InvalidParameterErrorResult();

            if (!model.Name.IsValidCustomPropertyName())
                return ErrorResult("4004", _localizer["CPC_InvalidCustomizePropertyName"], null);

            var existedProp = await _propService.FindByNameAsync(model.Name);
            if (existedProp != null)
                return ErrorResult("4001", _localizer["CPC_CustomizePropertyAlreadyExists"], new { propName = model.Name });

            try
            {
                // The server assigns the id and overwrites any id sent in the body, so the
                // returned model carries the new id.
                model.Id = Guid.NewGuid().ToString();
                await _propService.AddAsync(model.ToCustomizePropertyModel());

                // A default mapping that uses the property name on both sides is added only when
                // no mapping with that name exists yet. If this step throws, the property added
                // above remains and the caller gets error 100.
                var claimMapping = await _claimMappingService.FindByNameAsync(model.Name);
                if(null==claimMapping)
                {
                    await _claimMappingService.AddAsync(new ClaimMappingModel(model.Name, model.Name, false));
                }

                return Ok(model);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message, null);
            }
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpPost("{id}/available-values-validation")]
        public async Task<IActionResult> CheckAvailableValues(string id, [FromBody] CheckAvailableValuesModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
                return InvalidParameterErrorResult();

            var property = await _propService.FindBizModelAsync(id);
            if (property == null)
                return ErrorResult("4003", _localizer["CPC_CustomizePropertyNotExist"], new { id = id });

            // Null and empty entries are dropped. When nothing is left or the list is absent, the
            // response reports no conflict and an empty list.
            var availableValues = model.AvailableValues?.Where(v => !string.IsNullOrEmpty(v));
            if (availableValues.IsNullOrEmpty())
                return Ok(new { result = false, inconsistentValues = new string[0] });

            var valuesInUse = (await _userPropService.GetPropertyValuesByIdAsync(id)).Distinct();
            // Matching uses the unfiltered AvailableValues with a case-sensitive Contains. For
            // example, values in use "A","B","A" and available "A","" give distinct "A","B", so
            // the inconsistent list is "B" and the result is true.
            var inconsistentValues = valuesInUse.Where(v => !model.AvailableValues.Contains(v));
            return Ok(new { result = inconsistentValues.Any(), inconsistentValues = inconsistentValues.ToList() });
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteCustomizeProperty(string id)
        {
            if (string.IsNullOrEmpty(id))
                return InvalidParameterErrorResult();

            // The stored record is loaded so its name can be used to find the mappings after the
            // property is deleted.
            var property = await _propService.FindAsync(id);
            if (property == null)
                return ErrorResult("4003", _localizer["CPC_CustomizePropertyNotExist"], new { id = id });

            try
            {
                await _propService.DeleteAsync(id);

                // Mappings are found by property name, not id, using the name captured before
                // deletion.
                var mappings = await _claimMappingService.FindByPropNameAsync(property.Name);

                await _claimMappingService.DeleteRangeAsync(mappings);

                return Ok(property);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message, null);
            }
        }

        [Authorize(Policy = "AdminOnly")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PartialUpdateCustomizeProperty(string id, [FromBody] CustomizePropertyBizModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
                return InvalidParameterErrorResult();

            var property = await _propService.FindAsync(id);
            if (property == null)
                return ErrorResult("4003", _localizer["CPC_CustomizePropertyNotExist"], new { id = id });

            // A blank name becomes null and any other name is trimmed before the validity check.
            model.Name = string.IsNullOrEmpty(model.Name) ? null : model.Name.Trim();
            if (!model.Name.IsValidCustomPropertyName())
                return ErrorResult("4004", _localizer["CPC_InvalidCustomizePropertyName"], new { propName = model.Name });

            // The comparison ignores case, so a case-only rename such as "Dept" to "dept" skips
            // the duplicate lookup.
            var nameChanged = !property.Name.Equals(model.Name, StringComparison.OrdinalIgnoreCase);
            if (nameChanged && await _propService.FindByNameAsync(model.Name) != null)
                return ErrorResult("4001", _localizer["CPC_CustomizePropertyAlreadyExists"], new { propName = model.Name });

            try
            {
                var oldPropName = property.Name;
                // The route id overrides any id in the body, so the patch always targets the
                // record checked above.
                model.Id = id;
                await _propService.PatchUpdateAsync(model);
                // This comparison is case-sensitive, so the "Dept" to "dept" rename still rewrites
                // the mappings even though it skipped the duplicate check.
                if (!oldPropName.Equals(model.Name))
                {
                    var mappings = await _claimMappingService.FindByPropNameAsync(oldPropName);
                    foreach (var mapping in mappings)
                    {
                        // Mappings are changed in memory and then saved together by the range
                        // update below.
                        mapping.PropName = model.Name;
                    }

                    await _claimMappingService.UpdateRangeAsync(mappings);
                }

                return Ok(model);
            }
            catch (Exception ex)
            {
                return ErrorResult("100", ex.Message, null);
            }
        }
    }
}
