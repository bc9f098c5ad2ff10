/*
 * Validates a raw table request. It requires an Id, and columns and filter settings with no null
 * entries. Each entry goes through its own validator, and filters use the default range checking.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class RawTableDataViewModelValidator : AbstractValidator<RawTableDataViewModel>
    {
        public RawTableDataViewModelValidator()
        {
            RuleFor(r => r.Id).NotNull().MinimumLength(1);

            RuleFor(r => r.Columns).NotNull();
            RuleForEach(r => r.Columns).NotNull();
            RuleForEach(r => r.Columns).SetValidator(new ColumnIdentifierValidator());

            RuleFor(r => r.FilterSettings).NotNull();
            RuleForEach(r => r.FilterSettings).NotNull();
            RuleForEach(r => r.FilterSettings).SetValidator(new FilterViewModelValidator());

            // SortBy is not required; the sort validator checks its column only when a value is
            // present.
            RuleFor(r => r.SortBy).SetValidator(new SortOptionsValidator());
        }
    }
}
