/*
 * Rewrites a dashboard document's font settings in place. MigrateTextStyle first adds a fixed
 * default text style under content.docTheme when a theme exists, and moves the document's base
 * title and content font sizes under options.scenario. It then walks the scenarios through
 * MigratorHelpers.IterateScenarios. For each one it moves size, color and family into title or
 * header text styles depending on scenario type, and applies extra moves for map, KPI and tabular
 * chart types. It also converts rich editor fonts, then deletes the old appearance.textStyle, so
 * every read of that object must come before the deletion.
 */
using System;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators {
    public partial class V1_6_To_V1_6_CN :DocumentMigratorBase {

        
        public void MigrateTextStyle(dynamic doc) {
            dynamic options = JsonHelper.GetPropertyValue(doc, "options");
            dynamic docTheme = JsonHelper.GetPropertyValue(doc, "content.docTheme");
            // The default style is added only when a theme object already exists, so documents
            // without content.docTheme get no textStyle. Every major and minor value is a fixed
            // literal and does not depend on the document.
            if (docTheme != null){
                dynamic textStyle = new JObject();
                textStyle["majorFontSize"] = "15.6px";
                textStyle["minorFontSize"] = "13px";
                textStyle["majorFontStyle"] = "Normal";
                textStyle["minorFontStyle"] = "Normal";
                textStyle["majorFontFamily"] = "Arial";
                textStyle["minorFontFamily"] = "Arial";
                textStyle["majorFontWeight"] = "Normal";
                textStyle["minorFontWeight"] = "Normal";
                JsonHelper.AssocPath(doc, "content.docTheme.textStyle", textStyle);
            }
            // The last argument is a unit string passed along with each move: "px" for the
            // pixel-based base sizes, "x" for the scale-based title sizes below, and null for the
            // color move.
            RemoveOldAndAddNew("options.baseTitleFontSize", doc, "options.scenario.titleTextStyle.fontSize", "px");
            RemoveOldAndAddNew("options.baseContentFontSize", doc, "options.scenario.contentTextStyle.fontSize", "px");
            MoveShareFontInfo(doc);
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) => {
                PutFontSizeInObj(scenario, "options.properties");
                dynamic properties = JsonHelper.GetPropertyValue(scenario, "options.properties");
                MoveAppearanceTextStyleToSubProperty(scenario);
                dynamic scenarioType = GetScenarioType(scenario);
                // Rich editor and picture scenarios get no title style moves. Container and tab
                // container scenarios put the title size into the header text style, and all other
                // types use appearance.titleTextStyle.
                if (scenarioType != "richEditor" && scenarioType != "picture") {
                    if (scenarioType != "container" && scenarioType != "tabContainer") {
                        RemoveOldAndAddNew("options.title.fontSizeScale", scenario, "options.appearance.titleTextStyle.fontSize", "x");
                        // Color and fontFamily are taken from appearance.textStyle here, before
                        // the final step removes that object; moving this code after the removal
                        // would lose both values.
                        RemoveOldAndAddNew("options.appearance.textStyle.color", scenario, "options.appearance.titleTextStyle.color", null);
                        dynamic fontFamily = JsonHelper.GetPropertyValue(scenario, "options.appearance.textStyle.fontFamily");
                        if (fontFamily != null) {
                            dynamic replacedFontFamily = this.ConvertNumberFontFamily(fontFamily);
                            JsonHelper.AssocPath(scenario, "options.appearance.titleTextStyle.fontFamily", replacedFontFamily);
                        }
                    } else {
                        RemoveOldAndAddNew("options.title.fontSizeScale", scenario, "options.properties.header.textStyle.fontSize", "x");
                    }
                }

                // Chart types not listed fall through with no change.
                switch ((string)GetChartType(scenario)) {
                    case "map":
                        PutFontSizeInObj(properties, "mapTile");
                        PutFontSizeInObj(properties, "scatter");
                        break;
                    case "KPI":
                        PutFontWeightAndFontStyleInObj(properties);
                        break;
                    case "kpiMatrix":
                    case "pivotTable":
                    case "dataTable":
                        // The column header color moves only when it is present, so a missing
                        // foreColor leaves headerTextStyle untouched.
                        dynamic foreColor = JsonHelper.GetPropertyValue(properties, "colHeader.foreColor");
                        if (foreColor != null)
                        {
                            JsonHelper.AssocPath(properties, "headerTextStyle.color", foreColor);
                            JsonHelper.Dissoc(properties, "colHeader.foreColor");
                        }
                        break;
                }

                if (GetScenarioType(scenario) == "tabContainer")
                {
                    PutFontSizeInObj(properties, "tabStrip");
                }
                //文本编辑器处理base字体
                if (GetScenarioType(scenario) == "richEditor"){
                    dynamic ops = JsonHelper.GetPropertyValue(scenario, "content.editorContent.delta.ops");
                    if (ops != null){
                        // Each op's font is replaced in place. Ops without attributes.font are
                        // skipped.
                        foreach (var op in ops)
                        {
                            dynamic font = JsonHelper.GetPropertyValue(op, "attributes.font");
                            if (font != null)
                            {
                                op.attributes.font = ConvertRichEditorFontFamily(font);
                            }
                        }
                    }
                }
                // The null check means scenarios that never had appearance.textStyle are not
                // passed to Dissoc.
                if (JsonHelper.GetPropertyValue(scenario, "options.appearance.textStyle") != null) {
                    JsonHelper.Dissoc(scenario as JObject, "options.appearance.textStyle");
                }
            }));
        }

    }

}
