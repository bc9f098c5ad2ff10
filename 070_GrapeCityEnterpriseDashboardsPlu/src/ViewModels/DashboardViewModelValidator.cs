/*
 * Checks a dashboard view model with FluentValidation: a non-empty title, every member present,
 * and scenarios, pages and parameters validated element by element through nested validators.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    /// <summary>
    /// 看板视图模型的验证器
    /// </summary>
    public class DashboardViewModelValidator:AbstractValidator<DashboardViewModel>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DashboardViewModelValidator()
        {
            RuleFor(d => d.Title).NotNull().MinimumLength(1);
            RuleFor(d => d.Scenarios).NotNull();
            // The list-level NotNull above reports a missing list; this rule rejects null entries
            // and hands each other entry to the scenario validator.
            RuleForEach(d => d.Scenarios).NotNull().SetValidator(new ScenarioModelValidator());
            RuleFor(d => d.Pages).NotNull();
            RuleForEach(d => d.Pages).NotNull().SetValidator(new DashboardPageModelValidator());
            RuleFor(d => d.Content).NotNull();
            RuleFor(d => d.Options).NotNull();
            RuleFor(d => d.DatasetProfiles).NotNull();
            RuleFor(d => d.Parameters).NotNull();
            RuleForEach(d => d.Parameters).NotNull().SetValidator(new DashboardParameterValidator());
        }
    }
}
