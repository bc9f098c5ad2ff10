/*
 * Fails when any entry in a FilterItem's Children is null; the children's own contents are not
 * validated here.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class FilterItemValidator : AbstractValidator<FilterItem>
    {
        public FilterItemValidator()
        {
            RuleForEach(f => f.Children).NotNull();
        }
    }
}
