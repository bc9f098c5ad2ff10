/*
 * Checks a single pivot with FluentValidation: a non-empty id, all three lists present, and each
 * measure, dimension and filter non-null and passed to its own validator.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    /// <summary>
    /// 基本的Pivot模型验证器
    /// </summary>
    public class PivotViewModelValidator : AbstractValidator<PivotViewModel>
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public PivotViewModelValidator()
        {
            RuleFor(p => p.Id).NotNull().MinimumLength(1);
            RuleFor(p => p.Values).NotNull();
            RuleForEach(p => p.Values).NotNull().SetValidator(new MeasureViewModelValidator());
            RuleFor(p => p.Dimensions).NotNull();
            RuleForEach(p => p.Dimensions).NotNull().SetValidator(new ColumnIdentifierValidator());
            RuleFor(p => p.FilterSettings).NotNull();
            // Filters inside a pivot use the filter validator built with true, the same form the
            // request applies to global filters.
            RuleForEach(p => p.FilterSettings).NotNull().SetValidator(new FilterViewModelValidator(true));
        }
    }
}
