using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        /// <summary>
        /// 将文档中的已弃用的 enableCrossFilter 属性（仅 true、false 时有效），替换为 crossFilterMode（在 off 和 singleSource 之间转换）。
        /// </summary>
        public void MigrateDashboardEnableCrossFilter(dynamic doc)
        {
            // Only an explicit false maps to "off"; a missing options object, missing setting,
            // true or any other value falls through to "singleSource", since the null-conditional
            // yields null and null == false is false.
            if (doc.options?.enableCrossFilter == false)
            {
                // AssocPath is given the dotted path "options.crossFilterMode", so the new mode
                // lives under options, beside the old setting removed below.
                JsonHelper.AssocPath(doc, "options.crossFilterMode", "off");
            }
            else
            {
                JsonHelper.AssocPath(doc, "options.crossFilterMode", "singleSource");
            }

            // Clear old prop.
            JsonHelper.Dissoc(doc, "options.enableCrossFilter");
        }
    }
}
