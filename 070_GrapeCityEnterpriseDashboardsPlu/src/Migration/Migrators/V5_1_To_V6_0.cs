/*
 * Upgrades a 5.1 dashboard document to 6.0 by changing its JSON in place in two passes over the
 * scenarios. The first pass sets includeAllDimensions on pivot charts whose dataset profile has
 * type "dataset". The second pass rewrites date range slicer options. It turns the legacy mode and
 * expansion settings into dateMode and rangeMode, and it moves the first slice filter into
 * options.defaultValue.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public class V5_1_To_V6_0 : DocumentMigratorBase
    {
        public override string Version => "6.0";
        public override List<string> MigratesFrom => new List<string>() { "5.1" };

        protected override dynamic MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        /// <summary>
        /// Runs the pivot chart pass and then the slicer pass on the same object, and returns it.
        /// </summary>
        public dynamic MigrateInternal(dynamic doc)
        {
            MigrateCotIncludeAllDimensions(doc);
            MigrateDateRangeSlicer(doc);
            return doc;
        }

        /// <summary>
        /// Looks for the profile property whose name equals datasetId. It returns true only when
        /// that profile's datasetType is "dataset". It returns false when either argument is null
        /// or no name matches.
        /// </summary>
        private bool IsCotDataset(string datasetId, Newtonsoft.Json.Linq.JObject profiles)
        {
            var result = false;
            if (datasetId != null && profiles != null) {
                foreach (var p in profiles.Properties()) {
                    if (p.Name == datasetId) {
                        string datasetType = GrapeCity.Enterprise.Dashboards.Plugin.Utils.JsonHelper.GetPropertyValue(p.Value, "datasetType");
                        return datasetType == "dataset";
                    }
                }
            }
            return result;
        }

        public dynamic MigrateCotIncludeAllDimensions(dynamic doc) {
            // The profiles are read once and shared by every scenario callback, so a document
            // without datasetProfiles gets no pivot chart changes.
            var profiles = Utils.JsonHelper.GetPropertyValue(doc, "datasetProfiles");
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) => {
                string t = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (t == "pivotChart")
                {
                    string datasetId = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.datasetId");
                    if (IsCotDataset(datasetId, profiles)) {
                        JsonHelper.AssocPath(scenario, "content.dataBinding.aggregationOptions.includeAllDimensions", true);
                    }
                }
            }));
            return doc;
        }

        /// <summary>
        /// Maps a dynamic-range unit to a slicer date mode. For example, "month" stays "month",
        /// "week" becomes "date" and "minute" becomes "second". An unknown value or null falls to
        /// default and gives "date".
        /// </summary>
        private string ConvertDateUnitToDateMode(string dateUnit)
        {
            switch (dateUnit)
            {
                case "year":
                case "quarter":
                case "month":
                    return dateUnit;
                case "week":
                case "day":
                    return "date";
                case "hour":
                case "minute":
                case "second":
                    return "second";
                default:
                    return "date";
            }
        }

        public dynamic MigrateDateRangeSlicer(dynamic doc){
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) => {
                string t = JsonHelper.GetPropertyValue(scenario, "content.slicerType");
                if ( t == "dateRangeSlicer" ) {
                    /** Migrate defaultDateRangeMode to dateMode */
                    Newtonsoft.Json.Linq.JObject options = JsonHelper.GetPropertyValue(scenario, "options.properties");
                    string defaultDateRangeMode = JsonHelper.GetPropertyValue(options, "defaultDateRangeMode");
                    bool? defaultIsExpanded = JsonHelper.GetPropertyValue(options, "defaultIsExpanded");

                    // A legacy defaultDateRangeMode is moved to dateMode and the old key is
                    // removed. If it is absent, dateMode becomes "date".
                    if (defaultDateRangeMode != null)
                    {
                        JsonHelper.AssocPath(options, "dateMode", defaultDateRangeMode);
                        JsonHelper.Dissoc(options, "defaultDateRangeMode");
                    }
                    else
                    {
                        JsonHelper.AssocPath(options, "dateMode", "date");
                    }

                    // true gives "start-end"; false or a missing flag gives "basic".
                    if (defaultIsExpanded != null)
                    {
                        JsonHelper.AssocPath(options, "rangeMode", (defaultIsExpanded == true ? "start-end" : "basic"));
                        JsonHelper.Dissoc(options, "defaultIsExpanded");
                    }
                    else
                    {
                        JsonHelper.AssocPath(options, "rangeMode", "basic");
                    }

                    /** Migrate sliceFilters to defaultValue */
                    Newtonsoft.Json.Linq.JArray sliceFilters = JsonHelper.GetPropertyValue(scenario, "options.sliceFilters");
                    // Only the first filter is used; any others are dropped when sliceFilters is
                    // emptied at the end.
                    if (sliceFilters.Count > 0)
                    {
                        dynamic sliceFilter = sliceFilters[0];
                        var payload = sliceFilter.payload;
                        if (payload != null)
                        {
                            string oldType = payload.type;
                            // A "range" payload's own mode and isExpanded override the dateMode
                            // and rangeMode just set from the legacy options. They are then
                            // removed from the payload.
                            if (oldType == "range")
                            {
                                string mode = payload.mode;
                                bool? isExpanded = payload.isExpanded;
                                if (mode != null)
                                {
                                    JsonHelper.AssocPath(options, "dateMode", mode);
                                }   
                                if (isExpanded != null)
                                {
                                    JsonHelper.AssocPath(options, "rangeMode", (isExpanded == true ? "start-end" : "basic"));
                                }
                                JsonHelper.Dissoc(payload, "mode");
                                JsonHelper.Dissoc(payload, "isExpanded");
                            }
                            else
                            {
                                // Any other payload type copies dynamicRange into range and
                                // derives dateMode from its dateUnit, so "hour" gives "second".
                                // rangeMode is forced to "start-end".
                                var dynamicRange = payload.dynamicRange;
                                
                                JsonHelper.AssocPath(payload, "range", dynamicRange);
                                JsonHelper.AssocPath(options, "dateMode", ConvertDateUnitToDateMode((dynamicRange.dateUnit as Newtonsoft.Json.Linq.JValue).ToString()));
                                JsonHelper.AssocPath(options, "rangeMode", "start-end");
                            }
                            // dynamicRange is removed in both branches. In the non-range branch
                            // its content remains under range.
                            JsonHelper.Dissoc(payload, "dynamicRange");
                        }
                        // The reworked filter becomes the slicer's default value. sliceFilters is
                        // then replaced with an empty array, so the filter appears only under
                        // defaultValue.
                        JsonHelper.AssocPath(options, "defaultValue", sliceFilter);
                        JsonHelper.AssocPath(scenario, "options.sliceFilters", new Newtonsoft.Json.Linq.JArray());
                    }
                }
            }));
            return doc;
        }
    }
}
