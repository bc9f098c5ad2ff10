/*
 * Upgrades a dashboard document from 6.0.2 to 6.0.3 by rewriting its JSON in place. MigrateImpl
 * forwards to MigrateInternal, which runs two passes in order: picture scenarios get "focus" added
 * to their hidden actions, then parameters without a valueType get "static" or "dynamic". Both
 * passes mutate the same doc object and return it.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public class V6_0_2_To_V6_0_3 : DocumentMigratorBase
    {
        IMigreateExecuteSession _exeSession;

        public override string Version => "6.0.3";
        
        public override System.Collections.Generic.List<string> MigratesFrom => new System.Collections.Generic.List<string> { "6.0.2" };

        public V6_0_2_To_V6_0_3()
        {
            
        }

        protected override object MigrateImpl(dynamic doc)
        {
            return this.MigrateInternal(doc);
        }

        public object MigrateInternal(dynamic doc)
        {
            this.MigratePicture(doc);
            this.MigrateParametersValueType(doc);
            return doc;
        }

        public object MigratePicture(dynamic doc)
        {
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
            {
                string type = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
                if (type == "picture")
                {
                    JArray hiddenActions = JsonHelper.GetPropertyValue(scenario, "options.hiddenActions");
                    // A scenario with no hiddenActions list starts from an empty one; existing
                    // entries are kept and "focus" is appended after them.
                    if (hiddenActions == null)
                        hiddenActions = new JArray();
                    hiddenActions.Add("focus");
                    JsonHelper.AssocPath(scenario, "options.hiddenActions", hiddenActions);
                }
            }));
            return doc;
        }

        public object MigrateParametersValueType(dynamic doc)
        {
            var ValueTypePath = "valueType";
            Action<dynamic> processor = (parameter) =>
            {
                // A parameter that already has a valueType is left as it is, so this pass only
                // fills in missing values.
                bool processed = JsonHelper.GetPropertyValue(parameter, ValueTypePath) != null; //"" will convert to a null
                if (processed) return;
                string valueType = "static";

                Func<bool> isDynamic = () =>
                {
                    JToken token = JsonHelper.GetPropertyValue(parameter, "binding.valueType");
                    if (JsonHelper.IsNull(token))
                        return false;
                    JToken isDynamicBinding = JsonHelper.GetPropertyValue(parameter, "binding.isDynamicBinding");
                    // A binding with a non-null valueType counts as dynamic unless
                    // isDynamicBinding parses as false. A missing flag, or one like "yes" that
                    // fails bool.TryParse, therefore also yields dynamic.
                    if (!bool.TryParse(isDynamicBinding?.ToString(), out bool value) || value) //isDynamicBinding为true时，valueType需要替换为动态值
                        return true;
                    return false;
                };
                Func<bool> isDynamic2 = () =>
                {
                    JToken token = JsonHelper.GetPropertyValue(parameter, "defaultValue.logicValues");
                    if (JsonHelper.IsArray(token))
                    {
                        var jArray = token as JArray;
                        // A single logic value with valueType "dataSet" makes the parameter
                        // dynamic; an empty array gives false.
                        return jArray.Any(value => ((string)value.SelectToken("valueType")) == "dataSet");
                    }
                    return false;
                };
                // For example, binding.isDynamicBinding "False" makes isDynamic false, but a
                // logicValues entry {valueType: "dataSet"} still gives "dynamic".
                bool temp = isDynamic() || isDynamic2();
                if (temp)
                {
                    valueType = "dynamic";
                }
                JsonHelper.AssocPath(parameter, ValueTypePath, valueType);
            };
            MigratorHelpers.IterateParameters(doc, processor);
            return doc;
        }
    }
}
