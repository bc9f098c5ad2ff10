/*
 * Models a dashboard as lists of scenarios, pages and parameters plus loosely typed content,
 * options and dataset profiles, and validates it with FluentValidation. DashboardModelValidator
 * checks the top-level members for presence, then hands each list element to its own validator:
 * ScenarioModelValidator, DashboardPageModelValidator, or DashboardParameterValidator from the
 * parameter model. Content, Options and DatasetProfiles are plain objects, so only their presence
 * is checked, never their shape.
 */
using FluentValidation;
using FluentValidation.Results;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Models
{
    public class Dashboard
    {
        public List<Scenario> Scenarios { get; set; }

        public List<DashboardPage> Pages { get; set; }

        public object Content { get; set; }

        public object Options { get; set; }

        public string Version { get; set; }

        public object DatasetProfiles { get; set; }

        public List<DashboardParameter> Parameters { get; set; }
    }

    public class Scenario
    {
        public string Id { get; set; }

        public object Content { get; set; }

        public object Options { get; set; }

        public string PageId { get; set; }

        public string Name { get; set; }
    }

    public class DashboardPage
    {
        public string Id { get; set; }

        public object Content { get; set; }

        public object Options { get; set; }
    }

    public class DashboardModelValidator : AbstractValidator<Dashboard>
    {
        public DashboardModelValidator()
        {
            // Each list gets three rules: NotNull on the list itself, NotNull on each element, and
            // the element validator for the element's own fields.
            RuleFor(d => d.Scenarios).NotNull();
            RuleForEach(d => d.Scenarios).NotNull();
            RuleForEach(d => d.Scenarios).SetValidator(new ScenarioModelValidator());

            RuleFor(d => d.Pages).NotNull();
            RuleForEach(d => d.Pages).NotNull();
            RuleForEach(d => d.Pages).SetValidator(new DashboardPageModelValidator());

            RuleFor(d => d.Parameters).NotNull();
            RuleForEach(d => d.Parameters).NotNull();
            RuleForEach(d => d.Parameters).SetValidator(new DashboardParameterValidator());

            RuleFor(d => d.Content).NotNull();
            RuleFor(d => d.Options).NotNull();
            RuleFor(d => d.DatasetProfiles).NotNull();
        }
    }

    public class ScenarioModelValidator : AbstractValidator<Scenario>
    {
        public ScenarioModelValidator()
        {
            // Id, PageId and Name must each be non-null and at least one character long; PageId is
            // checked for presence only, not matched against the ids in Pages.
            RuleFor(s => s.Id).NotNull().MinimumLength(1);
            RuleFor(s => s.Content).NotNull();
            RuleFor(s => s.Options).NotNull();
            RuleFor(s => s.PageId).NotNull().MinimumLength(1);
            RuleFor(s => s.Name).NotNull().MinimumLength(1);
        }
    }

    public class DashboardPageModelValidator : AbstractValidator<DashboardPage>
    {
        public DashboardPageModelValidator()
        {
            RuleFor(p => p.Id).NotNull().MinimumLength(1);
            RuleFor(s => s.Content).NotNull();
            RuleFor(s => s.Options).NotNull();
        }
    }
}
