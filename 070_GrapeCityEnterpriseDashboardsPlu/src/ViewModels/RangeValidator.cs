/*
 * Requires every entry in a range's Items to be non-null and to pass FilterItemValidator, so no
 * item has a null child.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using Range = GrapeCity.Enterprise.Dashboards.Core.Models.Range;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class RangeValidator : AbstractValidator<Range>
    {
        public RangeValidator()
        {
            RuleForEach(r => r.Items).NotNull();
            RuleForEach(r => r.Items).SetValidator(new FilterItemValidator());
        }
    }
}
