using System.Collections.Generic;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    /// <summary>
    /// 看板视图模型: a dashboard document as the designer saves it, with its title.
    /// </summary>
    public class DashboardViewModel
    {
        public string Title { get; set; }

        public List<Scenario> Scenarios { get; set; }

        public List<DashboardPage> Pages { get; set; }

        public object Content { get; set; }

        public object Options { get; set; }

        public object DatasetProfiles { get; set; }

        public List<DashboardParameter> Parameters { get; set; }
    }
}
