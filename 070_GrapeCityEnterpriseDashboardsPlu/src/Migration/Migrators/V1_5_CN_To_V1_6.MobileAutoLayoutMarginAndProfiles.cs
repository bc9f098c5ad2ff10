/*
 * Helpers for migrating a dashboard document's JSON. One reads whether a page uses mobile auto
 * layout, one turns the old scenario margin flag into a margin size, and one strips dataset
 * profiles down to their content.
 */
using GrapeCity.Enterprise.Dashboards.Core;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        #region 是否移动端自适应

        /// <summary>
        /// Scans the pages for a matching id. A page without the mobileAutoLayout option, or no
        /// matching page at all, counts as auto layout on.
        /// </summary>
        private bool isPageInMobileAutoLayout(dynamic doc, dynamic pageId)
        {
            dynamic pages = JsonHelper.GetPropertyValue(doc, "pages");
            foreach (dynamic page in pages)
            {
                if (page.id == pageId)
                {
                    if (page.options.mobileAutoLayout == null)
                        return true;

                    return (bool)page.options.mobileAutoLayout;
                }
            }

            return true;
        }
        #endregion

        // The margin will be 0 if old margin setting is false.

        private dynamic getMarginSize(dynamic doc)
        {
            dynamic margin = JsonHelper.GetPropertyValue(doc, "options.showScenarioMargin");

            // An absent setting counts as enabled, so it also gives 6.
            if (margin == null
                || margin == true)
            {
                return 6;
            }

            return 0;
        }

        #region 移除数据集的档案内容

        public void RemoveProfileContent(dynamic doc)
        {
            var datasetProfiles = (JObject)JsonHelper.GetPropertyValue(doc, "datasetProfiles");

            // A document without profiles has nothing to strip.
            if (datasetProfiles is null)
                return;

            // Each profile becomes its own content value, or null when it has none; for example
            // {"a":{"content":X,"k":Y}} becomes {"a":X}.
            foreach (var profile in datasetProfiles.Properties())
            {
                var content = JsonHelper.PathValueOr(datasetProfiles, null, profile.Name, "content");

                datasetProfiles[profile.Name] = content;
            }
        }

        #endregion
    }
}
