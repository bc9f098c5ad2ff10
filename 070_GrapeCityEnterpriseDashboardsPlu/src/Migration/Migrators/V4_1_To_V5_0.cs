/*
 * Upgrades a dashboard document from format 4.1 to 5.0 by running eight migration steps, one after
 * another, on the same dynamic document. Each step changes the document in place, and the same
 * object is returned.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        public override string Version => "5.0";
        /// <summary>
        /// Only documents at version 4.1 qualify for this migrator.
        /// </summary>
        public override List<string> MigratesFrom => new List<string> { "4.1" };

        protected override dynamic MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        public dynamic MigrateInternal(dynamic doc)
        {
            MigratePictureDataBinding(doc);
            MigratePivotChartDataRoles(doc);
            MigrateRenameRelativeSlicerProperty(doc);
            MigrateSlicerModel(doc);
            MigrateDataRoleItemOption(doc);
            MigrateDateRangeModeIsExpanded(doc);
            MigrateConditionalFormatStyle(doc);
            MigrateShowDataOnTooltip(doc);
            return doc;
        }

        /// <summary>
        /// When the setting has no role under the given name (null), adds an empty role under that
        /// name with an empty "options" object and an empty "values" array. Existing roles are left
        /// unchanged.
        /// </summary>
        private void fixDataRole(dynamic pivotSetting, string name)
        {
            dynamic pivotRole = JsonHelper.GetPropertyValue(pivotSetting, name);
            if (pivotRole == null)
            {
                JsonHelper.AssocPath(pivotSetting, name, new JObject
                {
                    { "options", new JObject() },
                    { "values", new JArray() },
                });
            }
        }
    }
}
