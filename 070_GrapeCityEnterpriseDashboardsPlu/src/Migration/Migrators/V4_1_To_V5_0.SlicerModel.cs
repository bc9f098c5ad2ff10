/*
 * Rewrites every slicer scenario in a dashboard document so that its selection lives in an
 * options.sliceFilters array instead of under content.range. IterateScenarios calls the lambda
 * once per scenario, and only scenarios whose content.scenarioType is "slicer" are changed. Each
 * slicer type reads its old range data and bound column names, builds one filter object with a
 * column target, writes it, removes the old range keys, and then passes the column names and
 * slicer type to generateDataBinding. Slicer types not named in the switch are left as they are.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V4_1_To_V5_0 : DocumentMigratorBase
    {
        public void MigrateSlicerModel(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                var scenarioType = (string)JsonHelper.GetPropertyValue(scenario, "content.scenarioType");

                // A missing scenarioType reads as null, which is not equal to "slicer", so that
                // scenario is skipped as well.
                if (scenarioType != "slicer")
                {
                    return;
                }

                var slicerType = (string)JsonHelper.GetPropertyValue(scenario, "content.slicerType");

                switch (slicerType)
                {
                    case "treeSlicer":
                    case "comboBoxSlicer":
                    // The three list-style slicers share one conversion: a "tree" filter whose
                    // values are the old content.range.items list.
                    case "labelSlicer":
                        {
                            // The range and columns are read here, before content.range is removed
                            // further down.
                            var range = JsonHelper.GetPropertyValue(scenario, "content.range.items");
                            var columnNames = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.columnNames");
                            dynamic columnNameSetting = new JArray();

                            // The null-conditional makes a missing columnNames compare as null >
                            // 0, which is false. The target then stays an empty array.
                            if(columnNames?.Count > 0)
                            {
                                // Each bound column becomes its own target entry. For example,
                                // columnNames ["Region","City"] gives
                                // [{column:"Region"},{column:"City"}].
                                for (var i = 0; i < columnNames.Count; ++i) 
                                {
                                    dynamic columnName = columnNames[i];
                                    dynamic item = new JObject();
                                    item.column = columnName;
                                    columnNameSetting.Add(item);
                                }
                            }

                            dynamic sliceFilters = new JArray();
                            dynamic options = new JObject();

                            options.target = columnNameSetting;
                            options.filterType = "tree";
                            options.values = range;
                            sliceFilters.Add(options);

                            // The new filter is written first, and only then is the old range
                            // removed. Both steps work on the scenario that was read from.
                            JsonHelper.AssocPath(scenario, "options.sliceFilters", sliceFilters);
                            JsonHelper.Dissoc(scenario, "content.range");
                            generateDataBinding(scenario, columnNames, slicerType);
                        }
                        break;
                    // A numeric range becomes an "advanced" filter: two conditions joined by
                    // "And", one for each bound.
                    case "dataRangeSlicer":
                        {
                            var min = JsonHelper.GetPropertyValue(scenario, "content.range.min");
                            var max = JsonHelper.GetPropertyValue(scenario, "content.range.max");
                            // The inclusion flags are converted to bool so the ternaries below can
                            // choose the comparison operator.
                            bool maxIncluded = JsonHelper.GetPropertyValue(scenario, "content.range.maxIncluded");
                            bool minIncluded = JsonHelper.GetPropertyValue(scenario, "content.range.minIncluded");
                            var columnNames = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.columnNames");
                            // Unlike the tree case, only the first bound column is used, and the
                            // target is a single object rather than an array.
                            dynamic columnNameSetting = new JObject();

                            if (columnNames?.Count > 0)
                            {
                                columnNameSetting.column = columnNames[0];
                            }

                            dynamic sliceFilters = new JArray();
                            dynamic conditions = new JArray();
                            dynamic condition1 = new JObject();

                            dynamic value1 = new JObject();
                            value1.value = min;
                            // For example, min 10 with minIncluded true and max 20 with
                            // maxIncluded false give [{value:10, operator:"GreaterThanOrEqual"},
                            // {value:20, operator:"LessThan"}].
                            value1.@operator = minIncluded ? "GreaterThanOrEqual" : "GreaterThan";


                            dynamic value2 = new JObject();
                            value2.value = max;
                            value2.@operator = maxIncluded ? "LessThanOrEqual" : "LessThan";

                            conditions.Add(value1);
                            conditions.Add(value2);

                            condition1.target = columnNameSetting;
                            condition1.filterType = "advanced";
                            condition1.logicalOperator = "And";
                            condition1.conditions = conditions;
                            sliceFilters.Add(condition1);

                            JsonHelper.AssocPath(scenario, "options.sliceFilters", sliceFilters);
                            JsonHelper.Dissoc(scenario, "content.range");
                            generateDataBinding(scenario, columnNames, slicerType);

                        }
                        break;
                    // A date range keeps both the fixed range and the dynamic range inside the
                    // payload of a "dynamic" filter.
                    case "dateRangeSlicer":
                        {
                            var range = JsonHelper.GetPropertyValue(scenario, "content.range");
                            var dynamicRange = JsonHelper.GetPropertyValue(scenario, "content.dynamicRange");
                            var columnNames = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.columnNames");
                            dynamic columnNameSetting = new JObject();

                            if (columnNames?.Count > 0)
                            {
                                columnNameSetting.column = columnNames[0];
                            }

                            dynamic sliceFilters = new JArray();

                            dynamic payload = new JObject();
                            // The payload type is "dynamicRange" whenever content.dynamicRange is
                            // present and "range" otherwise. Both values are still copied into the
                            // payload.
                            payload.type = dynamicRange != null ? "dynamicRange" : "range";
                            payload.range = range;
                            payload.dynamicRange = dynamicRange;

                            dynamic advanced = new JObject();

                            advanced.target = columnNameSetting;
                            advanced.filterType = "dynamic";
                            advanced.payload = payload;
                            sliceFilters.Add(advanced);

                            JsonHelper.AssocPath(scenario, "options.sliceFilters", sliceFilters);
                            JsonHelper.Dissoc(scenario, "content.range");
                            // Both old keys are removed, so neither the fixed nor the dynamic date
                            // range stays under content.
                            JsonHelper.Dissoc(scenario, "content.dynamicRange");
                            generateDataBinding(scenario, columnNames, slicerType);
                        }
                        break;
                    // A relative date slicer splits its old range. The selected index goes into
                    // the filter payload, and the item list goes to options.properties.items.
                    case "relativeDateSlicer":
                        {
                            var items = JsonHelper.GetPropertyValue(scenario, "content.range.items");
                            var selectedIndex = JsonHelper.GetPropertyValue(scenario, "content.range.selectedIndex");
                            var columnNames = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.columnNames");
                            dynamic columnNameSetting = new JObject();

                            if (columnNames?.Count > 0)
                            {
                                columnNameSetting.column = columnNames[0];
                            }

                            dynamic sliceFilters = new JArray();
                            dynamic advanced = new JObject();
                            dynamic payload = new JObject();

                            advanced.target = columnNameSetting;
                            advanced.filterType = "dynamic";
                            payload.selectedIndex = selectedIndex;
                            advanced.payload = payload;
                            sliceFilters.Add(advanced);

                            JsonHelper.AssocPath(scenario, "options.sliceFilters", sliceFilters);
                            // The items are placed under options.properties rather than inside the
                            // filter. They are written before content.range, which held them, is
                            // removed.
                            JsonHelper.AssocPath(scenario, "options.properties.items", items);
                            JsonHelper.Dissoc(scenario, "content.range");
                            generateDataBinding(scenario, columnNames, slicerType);
                        }
                        break;
                }
            }));
        }
    }
}
