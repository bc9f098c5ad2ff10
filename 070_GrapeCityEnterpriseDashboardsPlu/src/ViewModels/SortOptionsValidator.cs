/*
 * Requires sort options to name a Column with a non-empty ColumnId; other sort settings are not
 * validated.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class SortOptionsValidator : AbstractValidator<SortOptions>
    {
        public SortOptionsValidator()
        {
            RuleFor(s => s.Column).NotNull().SetValidator(new ColumnIdentifierValidator());
        }
    }
}
