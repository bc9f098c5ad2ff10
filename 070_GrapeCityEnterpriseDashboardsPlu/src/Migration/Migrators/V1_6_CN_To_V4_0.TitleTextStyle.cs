/*
 * Moves each scenario's title font settings from options.appearance.titleTextStyle to
 * options.title.textStyle during the document upgrade. MigrateTitleTextStyle visits scenarios
 * through MigratorHelpers.IterateScenarios and edits each dynamic scenario in place with
 * JsonHelper.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 旧版（2.7及以前）仪表板文档迁移到 4.0 版格式所需要执行的升级操作,仅在中文环境下升级
    /// </summary>
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        #region 迁移方法

        public void MigrateTitleTextStyle(dynamic doc)
        {
            //标题配置迁移
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                // A scenario without the old style object is left unchanged.
                var titleTextStyle = JsonHelper.GetPropertyValue(scenario, "options.appearance.titleTextStyle");
                if (titleTextStyle != null)
                {
                    string path = "options.title.textStyle";
                    var fontSize = titleTextStyle.fontSize;
                    var color = titleTextStyle.color;
                    var fontStyle = titleTextStyle.fontStyle;
                    var fontWeight = titleTextStyle.fontWeight;
                    var fontFamily = titleTextStyle.fontFamily;
                    // Only non-null properties are copied, so a field missing from the old style
                    // does not overwrite a value already at the new path; for example, an old
                    // style holding only color sets just options.title.textStyle.color.
                    if (color != null)
                    {
                        JsonHelper.AssocPath(scenario, path + ".color", color);
                    }

                    if (fontFamily != null)
                    {
                        JsonHelper.AssocPath(scenario, path + ".fontFamily", fontFamily);
                    }

                    if (fontSize != null)
                    {
                        JsonHelper.AssocPath(scenario, path + ".fontSize", fontSize);
                    }

                    if (fontStyle != null)
                    {
                        JsonHelper.AssocPath(scenario, path + ".fontStyle", fontStyle);
                    }

                    if (fontWeight != null)
                    {
                        JsonHelper.AssocPath(scenario, path + ".fontWeight", fontWeight);
                    }

                    // The old object is removed only after copying, so the settings then live
                    // solely under the new path.
                    JsonHelper.Dissoc(scenario, "options.appearance.titleTextStyle");
                }

            }));
        }
        #endregion

    }
}
