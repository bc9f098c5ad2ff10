/*
 * Loads a JSON configuration file once, named after this class's namespace and name, and hands out
 * its sections to drive migration of older dashboard, page and scenario documents into the newer
 * layout. For scenarios, the scenarioType and chartType read from the old document pick which
 * sections are layered into one merged config. MoveProperties walks such a config alongside the
 * old document: an array value is a target path in the new document, and a nested object recurses
 * into the matching old child. MigrateCombineChart then adjusts the series axis of an
 * already-migrated combined chart.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        #region MigrationConfig

        /// <summary>
        /// Cache for the loaded configuration; it stays null until MigrationConfig is first read.
        /// </summary>
        static JObject _migrationConfig;
        static JObject MigrationConfig
        {
            get
            {
                // The file is loaded on first access only, and every later call returns the same
                // JObject.
                if (_migrationConfig == null)
                {
                    _migrationConfig = JsonHelper.LoadJson($"{typeof(V1_2_To_V1_5).Namespace}.{typeof(V1_2_To_V1_5).Name}.json");
                }
                return _migrationConfig;
            }
        }

        private static dynamic GetDashboardMigrationConfig()
        {
            return MigrationConfig["dashboard"];
        }

        private static dynamic GetPageMigrationConfig()
        {
            return MigrationConfig["page"];
        }

        /// <summary>
        /// Builds the scenario config by successive merges, where a later section overrides
        /// same-named properties from earlier ones. A picture gets only common plus its own
        /// section. A pivotChart whose chartType is pivotTable gets common, the three shared
        /// background, foreground and title sections, pivotChartCommon, then pivotTable. Any other
        /// chart type also gets pivotChartOptionsCommon before its own section. A scenarioType not
        /// listed in the switch gets only common and the three shared sections.
        /// </summary>
        private static dynamic GetScenarioMigrationConfig(string scenarioType, string chartType)
        {
            var scenarioCofig = MigrationConfig["scenario"];
            var commonConfig = (JObject)scenarioCofig["common"];
            var commonBackgroundImageConfig = (JObject)scenarioCofig["commonBackgroundImage"];
            var commonForegroundConfig = (JObject)scenarioCofig["commonForeground"];
            var commonTitleConfig = (JObject)scenarioCofig["commonTitle"];

            JObject migrationConfig = new JObject();
            migrationConfig.Merge(commonConfig);

            if (scenarioType == "picture")
            {
                migrationConfig.Merge(scenarioCofig[scenarioType]);
                return migrationConfig;
            }

            migrationConfig.Merge(commonBackgroundImageConfig);
            migrationConfig.Merge(commonForegroundConfig);
            migrationConfig.Merge(commonTitleConfig);

            switch (scenarioType)
            {
                case "pivotChart":
                    migrationConfig.Merge(scenarioCofig["pivotChartCommon"]);
                    if (chartType != "pivotTable" && chartType != "dataTable" && chartType != "webContent")
                    {
                        migrationConfig.Merge(scenarioCofig["pivotChartOptionsCommon"]);
                    }
                    // Replace makes arrays from the chart-type section overwrite earlier arrays
                    // instead of being concatenated onto them, which is the Newtonsoft default.
                    migrationConfig.Merge(scenarioCofig[chartType], new JsonMergeSettings() { MergeArrayHandling = MergeArrayHandling.Replace });
                    break;
                case "treeSlicer":
                case "dateRangeSlicer":
                case "comboBoxSlicer":
                case "labelSlicer":
                case "relativeDateSlicer":
                case "dataRangeSlicer":
                    migrationConfig.Merge(scenarioCofig["slicerCommon"]);
                    migrationConfig.Merge(scenarioCofig[scenarioType]);
                    break;
                case "container":
                case "richEditor":
                    migrationConfig.Merge(scenarioCofig[scenarioType]);
                    break;
            }

            return migrationConfig;
        }

        private static dynamic GetPivotSettiingMappingConfig(string chartTypeCategory)
        {
            return MigrationConfig["pivotSettingMapping"][chartTypeCategory];
        }


        private static dynamic GetPivotSettiingSchemaConfig(string chartType)
        {
            return MigrationConfig["pivotSettingSchema"][chartType];
        }


        private static dynamic GetPivotRankItemConfig()
        {
            return MigrationConfig["pivotRankItem"];
        }

        #endregion

        #region ScenarioMigration

        private string GetScenarioType(JObject scenarioV12)
        {
            // Passes string.Empty as the fallback value for the content.scenarioType path.
            return (string)JsonHelper.PathValueOr(scenarioV12, string.Empty, "content.scenarioType");
        }

        private string GetChartType(JObject scenarioV12)
        {
            return (string)JsonHelper.PathValueOr(scenarioV12, string.Empty, "content.chartType");
        }

        #region MigrateCombineChart
        private dynamic MigrateCombineChart(dynamic scenarioV12, dynamic scenarioV15)
        {
            // Only combined charts are touched; any other scenario is returned unchanged.
            if (GetChartType(scenarioV12) == "combined")
            {
                dynamic seriesAxis = JsonHelper.GetPropertyValue(scenarioV12, "options.seriesAxis");

                if (seriesAxis != null)
                {
                    if (JsonHelper.GetPropertyValue(scenarioV15, "content.dataBinding.pivotSetting.series.options") != null)
                    {
                        // "left" maps to leftValues, and any other value maps to rightValues.
                        string seriesAxisValues = seriesAxis == "left" ? "leftValues" : "rightValues";
                        scenarioV15.content.dataBinding.pivotSetting.series.options["seriesAxis"] = seriesAxisValues;
                    }
                }
            }

            // The same object that was passed in is returned, possibly modified in place.
            return scenarioV15;
        }
        #endregion

        #region 通用逻辑
        // oldDocに含まれる場合のみ、newDocに移動する。
        private static dynamic MoveProperties(JObject oldDoc, JObject newDoc, JObject config)
        {
            // Each config property mirrors a key of oldDoc; properties whose config value is empty
            // are skipped.
            foreach (var propertyConfig in config.Properties())
            {
                if (JsonHelper.IsNullOrEmpty(propertyConfig.Value))
                {
                    continue;
                }
                try
                {
                    // A key absent from oldDoc is skipped, except zIndex, whose config array gives
                    // the path where 0 is written.
                    if (!oldDoc.ContainsKey(propertyConfig.Name))
                    {
                        if (propertyConfig.Name == "zIndex")
                        {
                            JArray zIndexConfigs = (JArray)propertyConfig.Value;
                            string[] zIndexConfig = zIndexConfigs.Select(x => (string)x).ToArray();

                            //zIndexが存在しない旧ドキュメントのJsonを生成する場合には、zIndexに0を設定する。
                            JsonHelper.AssocPath(newDoc, zIndexConfig, 0);
                        }
                        continue;
                    }

                    //Object型の場合には、再帰処理を行う。
                    if (propertyConfig.Value is JObject childConfig)
                    {
                        // Recurses with the old child object and the same newDoc; if that child is
                        // not a JObject the cast throws, and the catch below skips just this
                        // property.
                        newDoc = MoveProperties((JObject)oldDoc[propertyConfig.Name], newDoc, childConfig);
                    }
                    //Array型の場合には、コピーを行う。
                    else if (propertyConfig.Value is JArray valueConfig)
                    {
                        string[] valueConfigs = valueConfig.Select(x => (string)x).ToArray();

                        // For example, a config entry "title": ["content","title"] copies
                        // oldDoc.title to newDoc.content.title.
                        JsonHelper.AssocPath(newDoc, valueConfigs, oldDoc[propertyConfig.Name]);
                    }
                }
                catch
                {
                }
            }

            // newDoc is the same instance that was passed in, modified in place, so the recursive
            // call above can reassign it without losing changes.
            return newDoc;
        }
        #endregion
        #endregion
    }
}
