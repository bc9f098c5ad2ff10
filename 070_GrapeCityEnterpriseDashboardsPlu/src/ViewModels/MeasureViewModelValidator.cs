/*
 * Requires a measure to have a Column, and that column must have a non-empty ColumnId.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class MeasureViewModelValidator : AbstractValidator<MeasureViewModel>
    {
        public MeasureViewModelValidator()
        {
            RuleFor(m => m.Column).NotNull().SetValidator(new ColumnIdentifierValidator());
        }
    }
}
