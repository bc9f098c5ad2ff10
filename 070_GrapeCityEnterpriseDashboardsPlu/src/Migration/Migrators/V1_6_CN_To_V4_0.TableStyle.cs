/*
 * Upgrades the style settings of table-like scenarios in a dashboard document. Each scenario is
 * visited once, and its chart type picks how to handle it: data tables, KPI matrices and pivot
 * tables each have their own branch, and other types are left as they were. Each branch moves flat
 * keys from "options.properties", such as the shared header and content text styles and the
 * "foreColor" values, into "textStyle" objects on the table's regions, such as the column header,
 * corner, stripes and totals. It then deletes the old keys. Each handled scenario also gets the
 * same border color on its "whole" region.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_CN_To_V4_0 : DocumentMigratorBase
    {
        /// <summary>
        /// Changes the document in place through the JsonHelper path setters and returns nothing.
        /// </summary>
        public void MigrateTableStyle(dynamic doc)
        {
            // The callback runs once for each scenario that IterateScenarios yields, so each
            // scenario is changed on its own.
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                // Only the values "dataTable", "kpiMatrix" and "pivotTable" match a case below,
                // and the switch has no default.
                var type = this.GetChartType(scenario);
                const string options = "options.properties";
                // Both shared styles are read once, before any branch writes to the scenario, so a
                // null here means the key was absent and the branches skip it.
                var headerTextStyle = JsonHelper.GetPropertyValue(scenario, "options.properties.headerTextStyle");
                var contentTextStyle = JsonHelper.GetPropertyValue(scenario, "options.properties.contentTextStyle");
                // Every handled table type gets this color on "whole.border.color", whether or not
                // a border color was already set.
                const string newColor = "#dfe8e8";


                switch (type)
                {
                    case "dataTable":
                        {
                            // A column header background that is already set is kept, and the
                            // theme accent expression below is written only when the value is
                            // missing.
                            var colHeaderBackColor = JsonHelper.GetPropertyValue(scenario, options + ".colHeader.backColor");
                            if (colHeaderBackColor == null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".colHeader.backColor", "=Theme.Colors!Accent1");
                            }

                            // The header style moves to the column header, and the old flat key is
                            // removed so the shared style is not left in two places.
                            if (headerTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".colHeader.textStyle", headerTextStyle);
                                JsonHelper.Dissoc(scenario, options + ".headerTextStyle");
                            }

                            // The single content style is copied to the whole table and to both
                            // data stripes, so alternating rows start with the same text style.
                            if (contentTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".whole.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".firstDataStripe.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".secondDataStripe.textStyle", contentTextStyle);

                                JsonHelper.Dissoc(scenario, options + ".contentTextStyle");
                            }

                            // This is set last, after all style moves, and overwrites any color
                            // already at this path.
                            JsonHelper.AssocPath(scenario, options + ".whole.border.color", newColor);

                        }
                        break;
                    case "kpiMatrix":
                        {
                            // For a KPI matrix, the corner cell gets the same text style as the
                            // column header, so the two look alike.
                            if (headerTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".colHeader.textStyle", headerTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".corner.textStyle", headerTextStyle);
                                JsonHelper.Dissoc(scenario, options + ".headerTextStyle");
                            }

                            // This reads the column header background after the header style move,
                            // and it copies the background to the corner only when one is set.
                            var colHeaderBackColor = JsonHelper.GetPropertyValue(scenario, options + ".colHeader.backColor");
                            if (colHeaderBackColor != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".corner.backColor", colHeaderBackColor);
                            }

                            if (contentTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".whole.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".firstDataStripe.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".secondDataStripe.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".rowHeader.textStyle", contentTextStyle);
                                JsonHelper.Dissoc(scenario, options + ".contentTextStyle");
                            }

                            JsonHelper.AssocPath(scenario, options + ".whole.border.color", newColor);

                        }
                        break;
                    case "pivotTable":
                        {
                            if (headerTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".colHeader.textStyle", headerTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".corner.textStyle", headerTextStyle);
                                JsonHelper.Dissoc(scenario, options + ".headerTextStyle");
                            }

                            // Both row header values are read before any write in this branch, so
                            // the checks below see the original values.
                            var rowHeaderBackColor = JsonHelper.GetPropertyValue(scenario, options + ".rowHeader.backColor");
                            var rowHeaderTextColor = JsonHelper.GetPropertyValue(scenario, options + ".rowHeader.foreColor");

                            // A row header background other than "transparent" moves to the
                            // corner, and the row header becomes transparent. For example,
                            // "#ffffff" gives corner.backColor "#ffffff" and rowHeader.backColor
                            // "transparent". A second run finds "transparent" and leaves the
                            // corner alone.
                            if (rowHeaderBackColor != null && rowHeaderBackColor != "transparent")
                            {
                                JsonHelper.AssocPath(scenario, options + ".corner.backColor", rowHeaderBackColor);
                                JsonHelper.AssocPath(scenario, options + ".rowHeader.backColor", "transparent");
                            }

                            // This runs after corner.textStyle was replaced by the header style,
                            // so the row header's foreColor wins for the corner text color.
                            if (rowHeaderTextColor != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".corner.textStyle.color", rowHeaderTextColor);
                                JsonHelper.Dissoc(scenario, options + ".rowHeader.foreColor");
                            }

                            // The column header foreColor is written into the textStyle that was
                            // just set from headerTextStyle, so it overrides that style's color.
                            var colHeaderTextColor = JsonHelper.GetPropertyValue(scenario, options + ".colHeader.foreColor");

                            if (colHeaderTextColor != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".colHeader.textStyle.color", colHeaderTextColor);
                                JsonHelper.Dissoc(scenario, options + ".colHeader.foreColor");
                            }

                            // Pivot tables also spread the content style to the row header,
                            // subtotals and grand totals.
                            if (contentTextStyle != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".whole.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".firstDataStripe.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".secondDataStripe.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".rowHeader.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".subTotals.textStyle", contentTextStyle);
                                JsonHelper.AssocPath(scenario, options + ".grandTotals.textStyle", contentTextStyle);
                                JsonHelper.Dissoc(scenario, options + ".contentTextStyle");
                            }

                            // This comes after the content style copy, so a subtotal foreColor
                            // becomes the color inside the copied style instead of being replaced
                            // by it. The grand totals below work the same way.
                            var subTotals = JsonHelper.GetPropertyValue(scenario, options + ".subTotals.foreColor");
                            if (subTotals != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".subTotals.textStyle.color", subTotals);
                                JsonHelper.Dissoc(scenario, options + ".subTotals.foreColor");
                            }

                            var grandTotal = JsonHelper.GetPropertyValue(scenario, options + ".grandTotals.foreColor");
                            if (grandTotal != null)
                            {
                                JsonHelper.AssocPath(scenario, options + ".grandTotals.textStyle.color", grandTotal);
                                JsonHelper.Dissoc(scenario, options + ".grandTotals.foreColor");
                            }

                            // The border color is applied here too, matching the other two table
                            // types.
                            JsonHelper.AssocPath(scenario, options + ".whole.border.color", newColor);
                        }
                        break;
                }
            }));

        }
    }
}
