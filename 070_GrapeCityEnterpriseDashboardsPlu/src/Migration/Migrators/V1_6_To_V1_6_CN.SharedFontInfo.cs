/*
 * Moves the scenario's shared text color and font family onto separate title and content text
 * styles, then deletes the shared style once either value was moved. The font family is converted
 * by ConvertNumberFontFamily before being written.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN: DocumentMigratorBase
    {
        private void MoveShareFontInfo(dynamic doc)
        {
            var fontInfo = JsonHelper.GetPropertyValue(doc, "options.scenario.textStyle");
            var color = JsonHelper.GetPropertyValue(fontInfo, "color");
            var fontFamily = JsonHelper.GetPropertyValue(fontInfo, "fontFamily");
            if (color != null)
            {
                JsonHelper.AssocPath(doc, "options.scenario.titleTextStyle.color", color);
                JsonHelper.AssocPath(doc, "options.scenario.contentTextStyle.color", color);
            }
            if (fontFamily != null)
            {
                // Converted once, so the title and content styles receive the same value.
                fontFamily = this.ConvertNumberFontFamily(fontFamily);
                JsonHelper.AssocPath(doc, "options.scenario.titleTextStyle.fontFamily", fontFamily);
                JsonHelper.AssocPath(doc, "options.scenario.contentTextStyle.fontFamily", fontFamily);
            }

            // This removes the whole textStyle node, including any other properties it held; with
            // neither value present it stays untouched.
            if (color!= null || fontFamily != null)
            {
                JsonHelper.Dissoc(doc, "options.scenario.textStyle");
            }
        }
    }
}
