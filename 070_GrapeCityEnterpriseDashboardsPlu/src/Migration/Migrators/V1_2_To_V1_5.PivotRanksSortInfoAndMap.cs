/*
 * Converts pivot-chart rank and sort settings, and colour-gradient or bubble map scenarios, from
 * the V1.2 scenario JSON shape into the V1.5 shape. Each Migrate method takes the original V1.2
 * scenario and the V1.5 scenario being built, writes into the V1.5 object and returns it;
 * scenarios outside its filter come back unchanged. Item helpers build a new JObject for each rank
 * or sort entry. MigrateMap reads location and values from the V1.5 pivot setting rather than from
 * V1.2, so those must already be there or they come through as null.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        private dynamic MigratePivotRanks(JObject scenarioV12, JObject scenarioV15)
        {
            // Only pivot charts that are not data tables are migrated; anything else returns the
            // V1.5 scenario untouched.
            if (GetScenarioType(scenarioV12) != "pivotChart" ||
                GetChartType(scenarioV12) == "dataTable")
            {
                return scenarioV15;
            }
            // A missing pivotRanks falls back to an empty array, so V1.5 still gets an empty ranks
            // array rather than no key.
            var ranksV12 = JsonHelper.PathValueOr(scenarioV12, new JArray(), "content.pivotRanks");
            var ranksV15 = ranksV12.Select(rankItemV12 =>
            {
                return MigratePivotRankItem(rankItemV12 as JObject);
            }).ToList();
            JsonHelper.AssocPath(scenarioV15, "content.dataBinding.ranks", JArray.FromObject(ranksV15));

            return scenarioV15;
        }

        private dynamic MigratePivotRankItem(JObject rankItemV12)
        {
            var migratedItem = GetPivotRankItemConfig();
            JObject rankItemV15 = new JObject();
            // MoveProperties, driven by the rank-item config, builds the base item; any along it
            // produced is overwritten below.
            rankItemV15 = MoveProperties(rankItemV12, rankItemV15, migratedItem);

            var alongV12 = JsonHelper.PathValueOr(rankItemV12, new JObject(), "along");
            var alongV15 = new JObject();
            // For example, along {type:"dimension", name:"Region"} becomes {dimension:"Region",
            // type:"dimension"}, while {type:"t", name:"n", advance:a} becomes {type:"n",
            // advanced:a}. A missing along gives a null type and takes the else branch.
            if ((string)alongV12["type"] == "dimension")
            {
                alongV15["dimension"] = alongV12["name"];
                alongV15["type"] = alongV12["type"];
            }
            else
            {
                alongV15["type"] = alongV12["name"];
                if (!JsonHelper.IsNull(alongV12["advance"]))
                {
                    alongV15["advanced"] = alongV12["advance"];
                }
            }
            rankItemV15["along"] = alongV15;

            return rankItemV15;
        }

        private dynamic MigratePivotSortInfo(JObject scenarioV12, JObject scenarioV15)
        {
            if (GetScenarioType(scenarioV12) != "pivotChart" ||
                GetChartType(scenarioV12) == "dataTable")
            {
                return scenarioV15;
            }

            // A missing pivotSortInfo gives an empty object; each key is kept and its value is
            // converted on its own.
            var sortInfoV12 = JsonHelper.PathValueOr(scenarioV12, new JObject(), "content.pivotSortInfo") as JObject;
            var sortInfoV15 = new JObject();
            foreach (var sortInfoItemRef in sortInfoV12)
            {
                sortInfoV15[sortInfoItemRef.Key] = MigratePivotSortInfoItem(sortInfoItemRef.Value as JObject);
            }
            JsonHelper.AssocPath(scenarioV15, "content.dataBinding.sortInfo", sortInfoV15);

            return scenarioV15;
        }

        private dynamic MigratePivotSortInfoItem(JObject pivotSortInfoItemV12)
        {
            // Type and order are copied as they are; sortBy keeps only the measure's name, method
            // and valueType, and manual is added only when it is not null.
            var sortInfoV15 = JObject.FromObject(new
            {
                type = pivotSortInfoItemV12["type"],
                order = pivotSortInfoItemV12["order"]
            });
            var sortByV12 = JsonHelper.PathValueOr(pivotSortInfoItemV12, null, "sortBy.measure");
            if (!JsonHelper.IsNull(sortByV12))
            {
                sortInfoV15["sortBy"] = JObject.FromObject(new
                {
                    measure = new
                    {
                        name = sortByV12["name"],
                        method = sortByV12["method"],
                        valueType = sortByV12["valueType"]
                    }
                });
            }
            var manualV12 = pivotSortInfoItemV12["manual"];
            if (!JsonHelper.IsNull(manualV12))
            {
                sortInfoV15["manual"] = manualV12;
            }

            return sortInfoV15;
        }

        private JObject GetMapDefaultPivotSetting()
        {
            // The serialize and deserialize round trip yields a separate copy, so the edits in
            // MigrateMap do not change the shared MigrationConfig default.
            return JsonConvert.DeserializeObject<JObject>(
                JsonConvert.SerializeObject(
                    MigrationConfig["defaultPivotSettingV15"]["map"]
                )
            );
        }

        private dynamic MigrateMap(JObject scenarioV12, JObject scenarioV15)
        {
            var chartType = GetChartType(scenarioV12);
            if (chartType != "colorGradientMap" &&
                chartType != "bubbleMap")
            {
                return scenarioV15;
            }

            // migrate chart type
            JsonHelper.AssocPath(scenarioV15, "content.chartType", "map");

            var v15PivotSetting = GetMapDefaultPivotSetting();
            var locationField = JsonHelper.PathValueOr(scenarioV15, null, "content.dataBinding.pivotSetting.location");
            // When a location exists, it replaces the default and is forced to be exclusive.
            if (locationField != null)
            {
                JsonHelper.AssocPath(v15PivotSetting, "location", locationField);
                JsonHelper.AssocPath(v15PivotSetting, "location.options.exclusive", true);
            }
            var valuesField = JsonHelper.PathValueOr(scenarioV15, null, "content.dataBinding.pivotSetting.values");
            // Colour-gradient values fill the colour role of the first group and bubble values
            // fill the size role of the second, so this depends on the group order in the default
            // config.
            switch (chartType)
            {
                case "colorGradientMap":
                    v15PivotSetting["collection"]["groups"][0]["roles"]["color"] = valuesField;
                    break;

                case "bubbleMap":
                    v15PivotSetting["collection"]["groups"][1]["roles"]["size"] = valuesField;
                    break;
            }
            // The whole pivot setting is replaced, so keys in the earlier V1.5 pivot setting other
            // than location and values are dropped.
            JsonHelper.AssocPath(scenarioV15, "content.dataBinding.pivotSetting", v15PivotSetting);

            // migrate properites: some properites absent in V1.2
            if (JsonHelper.PathValueOr(scenarioV15, null, "options.properties.scatter.dataLabel") == null)
            {
                // Both data labels are set only when absent, but useLevelColor is always forced to
                // true.
                JsonHelper.AssocPath(scenarioV15, "options.properties.scatter.dataLabel", true);
            }
            if (JsonHelper.PathValueOr(scenarioV15, null, "options.properties.mapTile.dataLabel") == null)
            {
                JsonHelper.AssocPath(scenarioV15, "options.properties.mapTile.dataLabel", true);
            }
            JsonHelper.AssocPath(scenarioV15, "options.properties.mapTile.useLevelColor", true);
            return scenarioV15;
        }


    }
}
