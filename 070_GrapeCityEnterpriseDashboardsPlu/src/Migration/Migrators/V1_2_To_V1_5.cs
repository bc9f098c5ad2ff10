/*
 * Turns a 1.2 dashboard document into a new 1.5 JSON object, assembling it from separately
 * converted dashboard, pages, scenarios and dataset profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// Migration script from version 1.2 to version 1.5.
    /// </summary>
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        /// <inheritdoc />
        public override string Version => "1.5";

        /// <inheritdoc />
        public override List<string> MigratesFrom => new List<string>() { "1.2" };


        /// <inheritdoc />
        protected override dynamic MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        public dynamic MigrateInternal(dynamic doc)
        {
            var newDoc = new JObject();
            // Only the content and options of the converted dashboard are kept; any other
            // properties it carries are dropped.
            dynamic dashboard = MigrateDashboard(doc);

            newDoc["content"] = dashboard["content"];
            newDoc["options"] = dashboard["options"];
            // Each remaining section is converted from the original input, not from the partly
            // built result.
            newDoc["pages"] = MigratePages(doc);
            newDoc["scenarios"] = MigrateScenarios(doc);
            newDoc["datasetProfiles"] = MigrateDatasetProfiles(doc);

            return newDoc;
        }
    }
}
