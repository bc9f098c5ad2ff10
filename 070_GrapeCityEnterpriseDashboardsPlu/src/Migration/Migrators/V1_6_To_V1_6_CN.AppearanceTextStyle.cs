/*
 * Copies a scenario's shared appearance text color and font family into the text-style
 * sub-properties of its individual parts, choosing the targets by scenario type and, for pivot
 * charts, by chart type. Both values are read once from options.appearance.textStyle, and the font
 * family is first passed through ConvertNumberFontFamily. Every target is named relative to
 * options.properties and written through AssocColorAndFontFamily or
 * AssocColorAndFontFamilyByProps. The scenario type strings being compared are all distinct, so at
 * most one scenario branch applies.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        void MoveAppearanceTextStyleToSubProperty(dynamic scenario)
        {
            var scenarioType = GetScenarioType(scenario);
            var chartType = GetChartType(scenario);
            // Every write below goes into this properties object, while the source values come
            // from the sibling appearance section.
            var options = JsonHelper.GetPropertyValue(scenario, "options.properties");
            var optionsTextStyleColor = JsonHelper.GetPropertyValue(scenario, "options.appearance.textStyle.color");
            var optionsTextStyleFontFamily = JsonHelper.GetPropertyValue(scenario, "options.appearance.textStyle.fontFamily");
            // Only the font family is converted; the color is passed on exactly as it was read.
            var fontFamily = ConvertNumberFontFamily(optionsTextStyleFontFamily);
            // Chart's dataLabelTextStyle/legendTextStyle/axisTextStyle
            if (scenarioType == "pivotChart") {
                // None of the table or map chart types appear in this list, so for any pivot chart
                // at most one of the three chart branches runs.
                if (System.Array.Exists(new string[] {
                    "column",
                    "stackedColumn",
                    "percentStackedColumn",
                    "bar",
                    "stackedBar",
                    "percentStackedBar",
                    "line",
                    "area",
                    "stackedArea",
                    "percentStackedArea",
                    "radialStackedBar",
                    "barInPolar",
                    "stackedBarInPolar",
                    "radar",
                    "filledRadar",
                    "pie",
                    "donut",
                    "rose",
                    "funnel",
                    "sunburst",
                    "treeMap",
                    "scatter",
                    "bubble",
                    "combined",
                    "gauge",
                    "indicator",
                    "KPI"
                    }, e => (bool)(e == chartType))) {
                    var textStyleProps = new string[]{
                        "dataLabelTextStyle",
                        "legendTextStyle",
                        "axisTextStyle"
                    };

                    AssocColorAndFontFamilyByProps(options, textStyleProps, optionsTextStyleColor, fontFamily);
                    // These three types are also in the list above, so they receive the three
                    // shared text styles plus these three, six in all.
                    if (chartType == "gauge" || chartType == "indicator" || chartType == "KPI") {
                        var sparklineProps = new string[]{
                            "valueCustomUnitTextStyle",
                            "subTitleTextStyle",
                            "deltaLabelTextStyle"
                        };

                    AssocColorAndFontFamilyByProps(options, sparklineProps, optionsTextStyleColor, fontFamily);
                    }
                }

                // Table's contentTextStyle/headerTextStyle
                if (chartType == "dataTable" || chartType == "pivotTable" || chartType == "kpiMatrix") {
                    // The header gets null in place of the color, unlike contentTextStyle, which
                    // gets both values.
                    AssocColorAndFontFamily(options, "headerTextStyle", null, fontFamily);

                    string[] textStyleProps = new string[]{
                        "contentTextStyle"
                    };

                    AssocColorAndFontFamilyByProps(options, textStyleProps, optionsTextStyleColor, fontFamily);
                }

                // Map's dataLabelTextStyle
                if (chartType == "map") {

                    // Maps have two data label styles, one for the tile layer and one for the
                    // scatter layer, and both get the same values.
                    AssocColorAndFontFamily(options, "mapTile.dataLabelTextStyle", optionsTextStyleColor, fontFamily);
                    AssocColorAndFontFamily(options, "scatter.dataLabelTextStyle", optionsTextStyleColor, fontFamily);
                }
            }

            if (scenarioType == "container") {
                AssocColorAndFontFamily(options, "header.textStyle", optionsTextStyleColor, fontFamily);
            }

            if (scenarioType == "tabContainer") {
                // A tab container is handled like a plain container but also styles its tab strip.
                AssocColorAndFontFamily(options, "header.textStyle", optionsTextStyleColor, fontFamily);
                AssocColorAndFontFamily(options, "tabStrip.textStyle", optionsTextStyleColor, fontFamily);
            }

            string[] fieldProps = new string[]{
                "treeSlicer",
                "dateRangeSlicer",
                "comboBoxSlicer",
                "labelSlicer",
                "relativeDateSlicer",
                "dataRangeSlicer"
            };

            // The slicer types in this list all take the values in their single contentTextStyle.
            if (System.Array.Exists(fieldProps, e => (bool)(e == scenarioType))) {
                AssocColorAndFontFamily(options, "contentTextStyle", optionsTextStyleColor, fontFamily);
            }
            //rich editor的contentTextStyle
            if (scenarioType == "richEditor") {
                AssocColorAndFontFamily(options, "contentTextStyle", optionsTextStyleColor, fontFamily);
            }
        }
    }
}
