/*
 * Converts the per-column conditional-format settings of a pivotChart scenario into one flat
 * conditionalFormat array under options.properties of the newer scenario. MigrateConditionalFormat
 * picks the column list by chart type, and for each column turns every non-null setting into a
 * rule object with an id, style, field identifier, condition and, for table charts, extends. The
 * newer scenario is changed in place and returned, while the older one is only read. Other
 * scenario types pass through untouched.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        /// <summary>
        /// scenarioV15 must already hold options.properties whenever at least one column has a
        /// non-null setting, because the array is written there through chained indexers.
        /// </summary>
        private object MigrateConditionalFormat(dynamic scenarioV12, dynamic scenarioV15)
        {
            // Any scenario type other than pivotChart returns scenarioV15 exactly as it came in,
            // with no conditionalFormat added.
            if (GetScenarioType(scenarioV12) != "pivotChart")
            {
                return scenarioV15;
            }
            
            var content = scenarioV12.content;
            var chartType = GetChartType(scenarioV12);
            // Chart type "dataTable" reads its rules from pivotSetting.columns, and any other
            // chart type such as "pivotTable" reads them from pivotSetting.values.
            string columnsPath = chartType == "dataTable" ? "pivotSetting.columns" : "pivotSetting.values";
            var columnsV12 = JsonHelper.GetPropertyValue(content, columnsPath);
            // A missing path yields null, and the lifted comparison null > 0 is false, so such a
            // scenario is returned unchanged.
            if (columnsV12?.Count > 0)
            {
                dynamic conditionalFormat = null;
                for (int i = 0; i < columnsV12.Count; i++)
                {
                    var columnV12 = columnsV12[i];
                    var contentV12 = columnV12.conditionFormatSettings;
                    if (contentV12?.Count > 0)
                    {
                        for (int j = 0; j < contentV12.Count; j++)
                        {
                            var settingV12 = contentV12[j];
                            if (settingV12 != null)
                            {
                                // The array is created once, when the first non-null setting is
                                // found, and collects the rules of every column.
                                if (conditionalFormat == null)
                                {
                                    // Assigning through the indexers replaces any
                                    // conditionalFormat value scenarioV15 already had with the new
                                    // empty array.
                                    scenarioV15["options"]["properties"]["conditionalFormat"] = new JArray();
                                    // The array is read back as a dynamic value so later rules can
                                    // be appended to it with Add.
                                    conditionalFormat = scenarioV15.options.properties.conditionalFormat;
                                }

                                // This converts every non-null rule of the current column once;
                                // the j loop then stops.
                                for (int k = 0; k < contentV12.Count; k++)
                                {
                                    var ruleV12 = contentV12[k];
                                    if (ruleV12 == null)
                                        continue;
                                    dynamic ruleV15 = new JObject();

                                    // set id
                                    if (JsonHelper.GetPropertyValue(ruleV12, "conditionId") == null)
                                        ruleV15["id"] = System.Guid.NewGuid().ToString();
                                    else
                                        ruleV15["id"] = ruleV12["conditionId"];

                                    // set style
                                    var styleV12 = ruleV12["style"];
                                    if (styleV12 != null)
                                    {
                                        // The style object is created only when the old rule has a
                                        // style, so a rule without one carries no style key.
                                        ruleV15["style"] = new JObject();
                                        if (JsonHelper.GetPropertyValue(styleV12, "color") != null)
                                        {
                                            ruleV15.style["color"] = styleV12.color;
                                        }

                                        if (JsonHelper.GetPropertyValue(styleV12, "backColor") != null)
                                        {
                                            // backColor overwrites the value written from color.
                                            // For example, color "red" with backColor "blue"
                                            // leaves style.color as "blue".
                                            ruleV15.style["color"] = styleV12.backColor;
                                        }

                                        if (JsonHelper.GetPropertyValue(styleV12, "foreColor") != null)
                                        {
                                            ruleV15.style["secondaryColor"] = styleV12.foreColor;
                                        }
                                    }

                                    // set fieldIdentifier
                                    ruleV15["fieldIdentifier"] = new JObject();
                                    // fieldIdentifier is always present, and each of its keys is
                                    // copied only when the column itself has that property.
                                    if (JsonHelper.GetPropertyValue(columnV12, "name") != null)
                                    {
                                        ruleV15.fieldIdentifier["columnName"] = columnV12.name;
                                    }

                                    if (JsonHelper.GetPropertyValue(columnV12, "method") != null)
                                    {
                                        ruleV15.fieldIdentifier["aggregationMethod"] = columnV12.method;
                                    }

                                    if (JsonHelper.GetPropertyValue(columnV12, "valueType") != null)
                                    {
                                        ruleV15.fieldIdentifier["valueType"] = columnV12.valueType;
                                    }

                                    // set calculation
                                    if (columnV12["valueType"] == 2)
                                    {
                                        ruleV15.fieldIdentifier["calculation"] = new JObject();

                                        // along.option.type takes precedence, and along.method is
                                        // used only when the option type is absent.
                                        var tempOption = JsonHelper.GetPropertyValue(columnV12, "along.option.type");
                                        if (tempOption != null)
                                        {
                                            ruleV15.fieldIdentifier.calculation["method"] = tempOption;
                                        }
                                        else if (JsonHelper.GetPropertyValue(columnV12, "along.method") != null)
                                        {
                                            ruleV15.fieldIdentifier.calculation["method"] = columnV12.along.method;
                                        }

                                        // The calculation type comes from the column's own type
                                        // property, not from the rule.
                                        ruleV15.fieldIdentifier.calculation["type"] = columnV12?.type;
                                    }

                                    // 普通属性
                                    var keys = new string[] { "type", "range", "exclude", "operator", "value1", "value2" };
                                    dynamic symbolType = null, exclude = null, range = null, op = null, value1 = null, value2 = null;
                                    // Properties outside the six known keys are kept under extends
                                    // only when the content's scenarioType is pivotChart and its
                                    // chartType is pivotTable or dataTable. For any other chart
                                    // type they are dropped.
                                    foreach (JProperty item in ruleV12.condition.Properties())
                                    {
                                        if (!keys.Contains(item.Name))
                                        {
                                            if (JsonHelper.GetPropertyValue(content, "scenarioType") == "pivotChart"
                                                && (JsonHelper.GetPropertyValue(content, "chartType") == "pivotTable" || JsonHelper.GetPropertyValue(content, "chartType") == "dataTable"))
                                            {
                                                // extends is created on the first unknown property,
                                                // so rules without extra properties carry no extends
                                                // key.
                                                if (ruleV15["extends"] == null)
                                                {
                                                    ruleV15["extends"] = new JObject();
                                                }

                                                ruleV15.extends[item.Name] = item.Value;
                                            }
                                        }
                                        else if (item.Name == "type")
                                        {
                                            symbolType = item.Value;
                                        }
                                        else if (item.Name == "exclude")
                                        {
                                            exclude = item.Value;
                                        }
                                        else if (item.Name == "range")
                                        {
                                            range = item.Value;
                                        }
                                        else if (item.Name == "operator")
                                        {
                                            op = item.Value;
                                        }
                                        else if (item.Name == "value1")
                                        {
                                            value1 = item.Value;
                                        }
                                        else if (item.Name == "value2")
                                        {
                                            value2 = item.Value;
                                        }
                                    }

                                    // ruleV15 is new here, so this always creates condition. A
                                    // rule matching neither branch below keeps it as an empty
                                    // object.
                                    if (ruleV15["condition"] == null)
                                    {
                                        ruleV15["condition"] = new JObject();
                                    }

                                    // The type, exclude and range form wins when all three are
                                    // present. The operator form is used only when it is
                                    // incomplete.
                                    if (symbolType != null && exclude != null && range != null)
                                    {
                                        ruleV15["condition"]["range"] = range;
                                        // min and max are set again from the old range's own
                                        // values after the whole range is stored.
                                        ruleV15.condition.range["min"] = range.min;
                                        ruleV15.condition.range["max"] = range.max;
                                        // type must convert to int and exclude to bool for these
                                        // casts to succeed.
                                        ruleV15["condition"]["rule"] = GetRuleFormTypeAndExcludeAndRange((int)symbolType, (bool)exclude, range);
                                    }
                                    else if (op != null && value1 != null && value2 != null)
                                    {
                                        // The old operator becomes the rule as it stands. For
                                        // example, operator "between" with value1 10 and value2 20
                                        // gives rule "between" and range {min: 10, max: 20}.
                                        ruleV15["condition"]["rule"] = op;
                                        ruleV15["condition"]["range"] = new JObject();
                                        ruleV15.condition.range["min"] = value1;
                                        ruleV15.condition.range["max"] = value2;
                                    }

                                    // Rules are appended in column order, then in setting order
                                    // within each column.
                                    conditionalFormat.Add(ruleV15);
                                }
                                // This leaves the j loop after its first non-null setting, since
                                // the k loop above has already converted the whole column.
                                break;
                            }
                        }
                    }
                }
            }
            // The same scenarioV15 instance is returned whether or not any rule was added.
            return scenarioV15;
        }

    }

}
