/*
 * Migrates map scenarios in a dashboard document from V1.6 to V4.0, editing each scenario in place
 * through JsonHelper path calls. Scenarios are supplied by MigratorHelpers.IterateScenarios. For
 * an online mapInfo, adcode becomes nodeId and a fixed hierarchyId is added; title and adcode are
 * then removed from any mapInfo. Pivot values after the first move into content.drillDown.items,
 * and drillDown.type is set to path.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// Migration V1.6 CN to V4.0
    /// 
    /// Map 区域地图：新增China-online的定位信息。 map.mapInfo: 增加 { nodeId, hierarchyId }，删除 { adcode, title }
    /// Pivot 透视表：单表格式转多表格式。 content.dataBinding.pivotSetting.location.values[] 多值转为 content.drillDown.items[] { name, display }
    /// Map 区域地图：下钻换路径。content.drillDown: { type, items[] }
    /// 
    /// </summary>
    public partial class V1_6_CN_To_V4_0: DocumentMigratorBase
    {
        public void MigrateMap(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                var chartType = GetChartType(scenario);
                // Non-map scenarios return here, so the pivot and drillDown steps below run only
                // for map charts.
                if (chartType != "map")
                {
                    return;
                }
                dynamic existedMapInfo = JsonHelper.GetPropertyValue(scenario, "options.properties.mapInfo");
                if (existedMapInfo != null)
                {
                    // online 数据
                    if (existedMapInfo.mode == "online")
                    {
                        // 处理 adcode
                        var adcode = existedMapInfo.adcode;
                        // adcode is read before the Dissoc calls below remove it; reversing that
                        // order would lose the value.
                        JsonHelper.AssocPath(scenario, "options.properties.mapInfo.nodeId", adcode);
                        // 增加 hierarchyId
                        JsonHelper.AssocPath(scenario, "options.properties.mapInfo.hierarchyId", "online-china-map");
                    }

                    // 删除 title
                    JsonHelper.Dissoc(scenario, "options.properties.mapInfo.title");
                    // 删除 adcode
                    JsonHelper.Dissoc(scenario, "options.properties.mapInfo.adcode");
                }
                // ------ 透视表多值 ---
                JObject[] items = new JObject[0];
                dynamic values = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting.location");
                if (values != null)
                {
                    dynamic valueItems = JsonHelper.GetPropertyValue(values, "values");
                    // With zero or one value, items stays empty, but drillDown.items is still
                    // written below as an empty array.
                    if (valueItems != null && valueItems.Count > 1)
                    {
                        var firstItem = (valueItems as JArray).Take(1).ToArray();
                        JsonHelper.AssocPath(scenario, "content.dataBinding.pivotSetting.location.values", new JArray(firstItem));
                        // The local reference still points at the original array, so after
                        // dropping the first entry it holds only the extra values: for [A, B, C],
                        // location.values becomes [A] and items are built from B and C.
                        valueItems.RemoveAt(0);
                        items = (valueItems as JArray).Select(item =>
                         {
                             JObject newItem = new JObject();
                             newItem["name"] = item["columnName"];
                             // name always comes from columnName, while display is copied only
                             // when it is present as a non-null string.
                             if (item.Value<string>("display") != null)
                             {
                                 newItem["display"] = item["display"];
                             }
                             return newItem;
                         }).ToArray();
                    }
                }
                JsonHelper.AssocPath(scenario, "content.drillDown.items", new JArray(items));
                // ---- 地图
                JsonHelper.AssocPath(scenario, "content.drillDown.type", "path");


            }));
        }
    }
}
