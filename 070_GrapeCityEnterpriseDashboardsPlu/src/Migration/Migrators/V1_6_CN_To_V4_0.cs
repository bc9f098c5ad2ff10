/*
 * Converts a dashboard document from version 1.6-CN to 4.0 by passing the same document object
 * through a fixed sequence of migration steps and returning it. The base class reaches this
 * through MigrateImpl, which simply forwards to MigrateInternal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        public override string Version => "4.0";

        public override List<string> MigratesFrom => new List<string> { "1.6-CN" };

        /// <summary>
        /// Defaults to "ZH" when the parameterless constructor is used; the other constructor
        /// replaces it with the caller's value.
        /// </summary>
        private string _edition = "ZH";

        public V1_6_CN_To_V4_0() { }

        public V1_6_CN_To_V4_0(string edition)
        {
            _edition = edition;
        }

        protected override object MigrateImpl(object doc)
        {
            return MigrateInternal(doc);
        }

        /// <summary>
        /// Every step receives the same doc, and that same object is returned, so the caller gets
        /// whatever the steps left in it.
        /// </summary>
        public object MigrateInternal(dynamic doc)
        {
            MigrateMap(doc);

            AddNameToScenario(doc);
            MigratePictureChart(doc);
            MigrateChartProperty(doc);

            MigrateDefaultTableStyle(doc);
            MigrateTableStyle(doc);

            MigrateKPIMatrixPivotSetting(doc);
            MigrateMapPivotSetting(doc);
            MigrateGaugeKPICalculationMode(doc);

            MigrateCompareChartDisplayUnit(doc);

            MigrateTitleTextStyle(doc);

            return doc;
        }

        /// <summary>
        /// Reads content.scenarioType from the scenario, with string.Empty as the fallback value.
        /// </summary>
        private string GetScenarioType(JObject scenario)
        {
            return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.scenarioType");
        }

        private string GetChartType(JObject scenario)
        {
            return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.chartType");
        }
    }
}
