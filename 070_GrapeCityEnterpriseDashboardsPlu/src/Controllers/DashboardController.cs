namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    /// <summary>
    /// The log category of the dashboard controllers; dashboards are migrated to the format the
    /// last migrator produces.
    /// </summary>
    public class DashboardController
    {
        public const string CurrentVersion = "6.0.3";
    }
}
