/*
 * Converts a v1.2 scenario's pivot setting into the v1.5 dataBinding.pivotSetting structure. A
 * schema is chosen by chart type, and that schema's mapping renames each source pivot property to
 * a target field path. Only scenarioV15.content is written, and any earlier
 * dataBinding.pivotSetting on it is replaced. The values property is rebuilt entry by entry, with
 * renamed keys and its format and scale moved into binding options, while every other mapped
 * property is copied as is. Chart types for leftValues and rightValues are carried over as
 * valueChartType.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;
using GrapeCity.Enterprise.Dashboards.Core.Caching;
using GrapeCity.Enterprise.Dashboards.Core;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 从v1.2升级到v1.5
    /// </summary>
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        private void TranslatePsBySchema(string chartType, dynamic scenarioV12, dynamic scenarioV15)
        {
            var psConfig = scenarioV12.content;
            var optionsV12 = scenarioV12.options;
            // Despite its name, this holds the v1.2 source pivotSetting object, and its properties
            // drive the loop below.
            JObject pivotSettingOptionsV15 = psConfig.pivotSetting;
            string schemaName = GetPivotSettiingSchemaConfig(chartType);
            var psMapping = GetPivotSettiingMappingConfig(schemaName);
            // Returns before touching scenarioV15 when the chart type has no schema or the schema
            // has no mapping, so the target is left unchanged.
            if (schemaName == null || psMapping == null) return;
            if (scenarioV15.content["dataBinding"] == null)
            {
                scenarioV15.content["dataBinding"] = new JObject();
            }
            // Always set to a new empty object, so bindings from an earlier run or earlier step
            // are discarded rather than merged.
            scenarioV15.content.dataBinding["pivotSetting"] = new JObject();
            foreach (JProperty psPropProp in pivotSettingOptionsV15.Properties())
            {
                string propName = psPropProp.Name;
                // Properties with no mapping entry, or whose entry maps to a null path, get no
                // binding in the output.
                if (psMapping[propName] == null)
                {
                    continue;
                }
                string fieldPath = psMapping[propName].Value;
                if (fieldPath == null)
                {
                    continue;
                }
                // Each mapped property gets its own binding object holding an options object and a
                // values list.
                scenarioV15.content.dataBinding.pivotSetting[fieldPath] = new JObject();
                var binding = scenarioV15.content.dataBinding.pivotSetting[fieldPath];
                binding["options"] = new JObject();
                if (propName == "values")
                {
                    if (JsonHelper.GetPropertyValue(psConfig, "pivotSettingOptions.formats.values") != null)
                    {
                        binding.options["valueFormat"] = psConfig.pivotSettingOptions.formats.values;
                    }
                    if (JsonHelper.GetPropertyValue(optionsV12, "valueScaleType") != null)
                    {
                        binding.options["valueScale"] = optionsV12.valueScaleType;
                    }
                    binding["values"] = new JArray();
                    // Each entry is read by index from psConfig.pivotSetting.values, which is the
                    // same array, so the count and the index always line up.
                    dynamic values = pivotSettingOptionsV15["values"];
                    for (int index = 0, count = values.Count; index < count; index++)
                    {
                        dynamic ps = new JObject();
                        var value = psConfig.pivotSetting.values[index];
                        foreach (JProperty valueProp in value.Properties())
                        {
                            string valuePropName = valueProp.Name;
                            if (valuePropName == "method")
                            {
                                ps["aggregationMethod"] = value[valuePropName];
                            }
                            else if (valuePropName == "along")
                            {
                                ps["along"] = new JObject();
                                // The method comes from along.option.type when that is present,
                                // and otherwise from along.method. The option's type key is then
                                // skipped when copying options so it is not duplicated. Example:
                                // {name:"x", option:{type:"t", n:3}} becomes {method:"t",
                                // type:"x", options:{n:3}}.
                                if (JsonHelper.GetPropertyValue(value, "along.option.type") != null)
                                {
                                    ps.along["method"] = value.along.option.type;
                                }
                                else if (JsonHelper.GetPropertyValue(value, "along.method") != null)
                                {
                                    ps.along["method"] = value.along.method;
                                }
                                if (JsonHelper.GetPropertyValue(value, "along.name") != null)
                                {
                                    ps.along["type"] = value.along.name;
                                }
                                if (JsonHelper.GetPropertyValue(value, "along.offset") != null)
                                {
                                    ps.along["offset"] = value.along.offset;
                                }
                                if (JsonHelper.GetPropertyValue(value, "along.subType") != null)
                                {
                                    ps.along["subType"] = value.along.subType;
                                }
                                ps.along["options"] = new JObject();
                                var alongOption = JsonHelper.GetPropertyValue(value, "along.option") as JObject;
                                if (!JsonHelper.IsNull(alongOption))
                                {
                                    foreach (JProperty optionProp in alongOption.Properties())
                                    {
                                        if (optionProp.Name == "type") continue;
                                        ps.along.options[optionProp.Name] = optionProp.Value;
                                    }
                                }
                            }
                            else if (valuePropName != "conditionFormatSettings" && valuePropName != "pivotItemIdx")
                            {
                                // conditionFormatSettings and pivotItemIdx are dropped, and every
                                // other key is copied unchanged under its own name.
                                ps[valuePropName] = value[valuePropName];
                            }
                        }
                        binding["values"].Add(ps);
                    }
                    // leftChartType is attached only when the mapping sends the values property to
                    // leftValues.
                    if (fieldPath == "leftValues")
                    {
                        if (psConfig?.leftChartType != null)
                        {
                            binding.options["valueChartType"] = psConfig.leftChartType;
                        }
                    }
                }
                else
                {
                    // Non-values properties are moved over whole, without rebuilding their items
                    // or renaming their keys.
                    binding["values"] = psPropProp.Value;
                    // rightValues can only be reached through a non-values property here, and it
                    // then takes rightChartType when the source has one.
                    if (fieldPath == "rightValues")
                    {
                        if (psConfig?.rightChartType != null)
                        {
                            binding.options["valueChartType"] = psConfig.rightChartType;
                        }
                    }
                }
            }
        }
    }
}
