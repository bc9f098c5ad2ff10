/*
 * Upgrades a dashboard document from format 4.0 to 4.1 by running a fixed series of migration
 * steps on the same document object. Each step changes the document in place, and the object that
 * was passed in is returned. The axis text style step copies each scenario's single axis text
 * style into value-axis-specific properties.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 4.0 to 4.1 document migrator
    /// </summary>
    public partial class V4_0_To_V4_1 : DocumentMigratorBase
    {
        public override string Version => "4.1";
        /// <summary>
        /// Only documents at version 4.0 are accepted as input, and they are labelled 4.1
        /// afterwards.
        /// </summary>
        public override System.Collections.Generic.List<string> MigratesFrom => new System.Collections.Generic.List<string> { "4.0" };

        protected override dynamic MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        /// <summary>
        /// The steps run in the order listed, each on the same document, so a later step sees the
        /// changes made by earlier ones.
        /// </summary>
        public dynamic MigrateInternal(dynamic doc)
        {
            SeparateAxistextStyle(doc);
            MigrateJumpToValue(doc);
            MigrateWordWrapInTable(doc);
            MigratePivotTableCellInfo(doc);
            MigrateDashboardEnableCrossFilter(doc);
            MigrateDatasetAutoRefresh(doc);
            MigrateDataLabel(doc);
            MigrateTooltip(doc);
            MigrateConditionalFormatFieldIdentifier(doc);
            MigrateTrellisPadding(doc);
            return doc;
        }

        #region migrate axis style
        public void SeparateAxistextStyle(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                dynamic axisTextStyle = Utils.JsonHelper.GetPropertyValue(scenario, "options.properties.axisTextStyle");
                // Scenarios without an axis text style are skipped, and no value-axis style is
                // written for them.
                if (axisTextStyle != null) // some charts may not have axisTextStyle
                {
                    // A combined chart gets the same style object under both valueAxis1TextStyle
                    // and valueAxis2TextStyle, while any other chart gets it under
                    // valueAxisTextStyle. The original axisTextStyle is not removed here.
                    if (MigratorHelpers.GetChartType(scenario) != "combined")
                    {
                        Utils.JsonHelper.AssocPath(scenario, "options.properties.valueAxisTextStyle", axisTextStyle);
                    }
                    else
                    {
                        Utils.JsonHelper.AssocPath(scenario, "options.properties.valueAxis1TextStyle", axisTextStyle);
                        Utils.JsonHelper.AssocPath(scenario, "options.properties.valueAxis2TextStyle", axisTextStyle);
                    }
                }
            }));
        }
        #endregion
    }
}
