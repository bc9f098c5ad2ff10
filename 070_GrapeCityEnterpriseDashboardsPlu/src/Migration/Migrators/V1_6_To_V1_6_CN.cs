/*
 * Upgrades a dashboard document from version 1.6 to 1.6-CN by running a fixed sequence of in-place
 * transformations on the dynamic document and then returning that same object. One shown step
 * moves each scenario's options.properties.gapBarWidth value to categoryGapWidth.
 * RemoveOldAndAddNew does the same kind of move for any pair of paths and can append a suffix to
 * the value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        /// <summary>
        /// Set only by the second constructor, so it stays null when the parameterless constructor
        /// is used.
        /// </summary>
        private ICOTAnalyzer _cotAnalyzer;
        private const string DATE_STRING_FORMAT = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// Instance-level, so its entries persist across every migration run on the same migrator.
        /// </summary>
        private Dictionary<string, Dictionary<string, COTEntryColumnType>> _dataSetColumnTypeCache = new Dictionary<string, Dictionary<string, COTEntryColumnType>>();

        public V1_6_To_V1_6_CN()
        {
        }

        public V1_6_To_V1_6_CN(ICOTAnalyzer cotAnalyzer)
        {
            _cotAnalyzer = cotAnalyzer;
        }
        
        public override string Version => "1.6-CN";

        /// <summary>
        /// A new list is built on each access, and "1.6" is the only source version it accepts.
        /// </summary>
        public override List<string> MigratesFrom => new List<string> { "1.6" };

        protected override object MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        public object MigrateInternal(dynamic doc)
        {
            RemoveExtraResizeInfoInKPIMatrix(doc);
            MigrateTextStyle(doc);
            MigrateCategoryGapWidth(doc);
            MigratePivotSettingItemUserDisplayAndDateHierarchyType(doc);
            MigrateDateRangeFilter(doc);
            MigrateUnAssociatedScenariosProperties(doc);
            return doc;
        }

        public void MigrateCategoryGapWidth(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                var gapBarWidth = JsonHelper.GetPropertyValue(scenario, "options.properties.gapBarWidth");
                // Scenarios without the old property are left untouched, so running this again
                // after the rename changes nothing.
                if (gapBarWidth == null)
                {
                    return;
                }
                // The new path is written before the old one is removed, so the value is never
                // lost in between.
                JsonHelper.AssocPath(scenario, "options.properties.categoryGapWidth", gapBarWidth);
                JsonHelper.Dissoc(scenario, "options.properties.gapBarWidth");
            }));
        }

        private void RemoveOldAndAddNew(string oldPath, dynamic originObj, string newPath, string suffix)
        {
            var originValue = JsonHelper.GetPropertyValue(originObj, oldPath);
            if (originValue != null)
            {
                // With a null suffix the value moves unchanged. Otherwise the dynamic +
                // concatenates, so a value of 10 with suffix "px" becomes "10px".
                JsonHelper.AssocPath(originObj, newPath, suffix == null ? originValue : originValue + suffix);
                JsonHelper.Dissoc(originObj, oldPath);
            }
        }
    }
}
