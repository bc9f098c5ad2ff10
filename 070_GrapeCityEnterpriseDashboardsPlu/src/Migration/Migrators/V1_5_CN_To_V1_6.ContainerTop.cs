/*
 * Finds where a container's content begins vertically by adding the heights of any visible header
 * and top tab strip to its layout top.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6: DocumentMigratorBase
    {

        #region Migrate from V1_5 to V1_6

        private dynamic findContainerTop(dynamic container)
        {
            var top = container.content.layout.top;
            if (JsonHelper.GetPropertyValue(container, "options.properties.header.visible") == true)
            {
                var height = JsonHelper.GetPropertyValue(container, "options.properties.header.height");
                if (height == null)
                {
                    // A visible header with no height set counts as 40, so a top of 100 becomes
                    // 140.
                    top += 40;
                }
                else
                {
                    top += height;
                }
            }

            // A tab strip adds height only when it is visible and not at the bottom, and it falls
            // back to 40 in the same way.
            if (JsonHelper.GetPropertyValue(container, "options.properties.tabStrip.position") != "bottom"
                && JsonHelper.GetPropertyValue(container, "options.properties.tabStrip.visible") == true)
            {
                var height = JsonHelper.GetPropertyValue(container, "options.properties.tabStrip.height");
                if (height == null)
                {
                    top += 40;
                }
                else
                {
                    top += height;
                }
            }
            return top;
        }

        #endregion
    }
}
