/*
 * Migrates a dashboard document from version 1.5 to 1.5-CN by changing values in place on the same
 * object, which MigrateImpl then returns. The desktop layout and the mobile layout of each
 * scenario have their left, top, width and height multiplied by 20. Each dataset profile's
 * reloadData interval is multiplied by 60. Both layout steps use IterateScenarios, which walks
 * doc.scenarios by index and passes each scenario to a callback.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 从 1.5 升级到 1.5-CN
    /// </summary>
    public class V1_5_To_V1_5_CN : DocumentMigratorBase
    {
        public override string Version => "1.5-CN";
        /// <summary>
        /// Only documents at version 1.5 are taken as the source.
        /// </summary>
        public override List<string> MigratesFrom => new List<string>() { "1.5" };

        protected override object MigrateImpl(object doc)
        {
            // The three steps touch separate parts of the document, so their order does not change
            // the result.
            ConvertLayout(doc);
            ConvertMobileLayout(doc);
            ConvertDatasetAutoRefreshInterval(doc);
            return doc;
        }

        /// <summary>
        /// 调整布局数据：left、top、width、height 均乘以 20
        /// </summary>
        /// <param name="doc"></param>
        public void ConvertLayout(dynamic doc)
        {
            // Casting doc to object binds the call statically, because C# rejects a lambda
            // argument in a dynamically dispatched call.
            IterateScenarios((object)doc, (scenario) =>
            {
                dynamic layout = scenario.content.layout;
                layout.left *= 20;
                layout.top *= 20;
                layout.width *= 20;
                layout.height *= 20;
                // The scaled layout is assigned back onto the scenario's content.
                scenario.content.layout = layout;
            });
        }

        /// <summary>
        /// 调整移动端布局数据：left、top、width、height 均乘以 20
        /// </summary>
        /// <param name="doc"></param>
        public void ConvertMobileLayout(dynamic doc)
        {
            IterateScenarios((object)doc, (scenario) =>
            {
                dynamic mobileLayout = scenario.content.mobileLayout;
                mobileLayout.left *= 20;
                mobileLayout.top *= 20;
                mobileLayout.width *= 20;
                mobileLayout.height *= 20;
                scenario.content.mobileLayout = mobileLayout;
            });
        }


        /// <summary>
        /// 数据自动刷新间隔乘以 60
        /// </summary>
        /// <param name="doc"></param>
        public void ConvertDatasetAutoRefreshInterval(dynamic doc)
        {
            JObject datasetProfiles = JsonHelper.GetPropertyValue(doc, "datasetProfiles");
            if (datasetProfiles == null)
            {
                return;
            }
            foreach (JProperty datasetProfile in datasetProfiles.Properties())
            {
                // The null default makes a profile without content.reloadData skip to the next
                // one.
                JToken reloadData = JsonHelper.PathValueOr(datasetProfiles, null, datasetProfile.Name, "content", "reloadData");
                if (reloadData == null)
                {
                    continue;
                }

                JToken interval = JsonHelper.PathValueOr(reloadData, null, "interval");
                if (interval == null)
                {
                    continue;
                }

                // An interval of 5 becomes 300.
                reloadData["interval"] = interval.Value<int>() * 60;
            }
        }

        /// <summary>
        /// 迭代场景
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="action">对每个场景操作的动作</param>
        private void IterateScenarios(dynamic doc, System.Action<dynamic> action)
        {
            dynamic scenarios = JsonHelper.GetPropertyValue(doc, "scenarios");

            // The null-conditional check skips the loop when scenarios is absent or empty.
            if (scenarios?.Count > 0)
            {
                int scenarioCount = doc.scenarios.Count;

                for (int scenarioIndex = 0; scenarioIndex < scenarioCount; scenarioIndex++)
                {
                    dynamic scenario = doc.scenarios[scenarioIndex];
                    action(scenario);
                }
            }
        }
    }
}
