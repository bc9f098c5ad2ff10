/*
 * Requires ColumnId to be non-null and at least one character long; other members of
 * ColumnIdentifier are not checked.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class ColumnIdentifierValidator : AbstractValidator<ColumnIdentifier>
    {
        public ColumnIdentifierValidator()
        {
            RuleFor(c => c.ColumnId).NotNull().MinimumLength(1);
        }
    }
}
