/*
 * Checks a pivot request with FluentValidation: all four lists must be present, and each entry
 * must be non-null and pass its nested validator.
 */
using FluentValidation;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    /// <summary>
    /// 基本的Pivot请求模型验证器
    /// </summary>
    public class PivotRequestViewModelValidator:AbstractValidator<PivotRequestViewModel>
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public PivotRequestViewModelValidator()
        {
            RuleFor(p=>p.GlobalFilters).NotNull();
            // Global filters use the filter validator built with true, while filters to update use
            // it built with false.
            RuleForEach(p=>p.GlobalFilters).NotNull().SetValidator(new FilterViewModelValidator(true));
            RuleFor(p=>p.PivotsForAggregation).NotNull();
            RuleForEach(p=>p.PivotsForAggregation).NotNull().SetValidator(new PivotViewModelValidator());
            RuleFor(p=>p.FiltersToUpdate).NotNull();
            RuleForEach(p=>p.FiltersToUpdate).NotNull().SetValidator(new FilterViewModelValidator(false));
            RuleFor(p=>p.Tables).NotNull();
            RuleForEach(p=>p.Tables).NotNull().SetValidator(new RawTableDataViewModelValidator());
        }
    }
}
