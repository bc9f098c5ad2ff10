/*
 * Rewrites padding and margin settings in a dashboard document from the 1.5 form to the 1.6 form,
 * where a single number becomes an object with equal top, right, bottom and left values.
 * AdjustPadding converts the document-level scenario options and then each scenario's appearance.
 * ConvertMargin turns a boolean flag into a scenario margin object and then deletes the flag.
 */
using System;

using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        public void AdjustPadding(dynamic doc)
        {
            AdjustPaddingInternal(JsonHelper.GetPropertyValue(doc, "options.scenario"));
            MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) => AdjustPaddingInternal(JsonHelper.GetPropertyValue(scenario, "options.appearance"))));
        }

        private void AdjustPaddingInternal(dynamic paddingHostV15)
        {
            // Hosts or padding values that are absent are left untouched.
            if (paddingHostV15 == null)
                return;

            var paddingV15 = JsonHelper.GetPropertyValue(paddingHostV15, "padding");
            if (paddingV15 == null)
                return;

            int paddingValue;
            // Any padding that Convert.ToInt32 rejects falls back to 10 on every side.
            try { paddingValue = Convert.ToInt32(paddingV15); }
            catch { paddingValue = 10; }

            dynamic paddingV16 = new JObject();
            paddingV16["top"] = paddingValue;
            paddingV16["right"] = paddingValue;
            paddingV16["bottom"] = paddingValue;
            paddingV16["left"] = paddingValue;
            paddingHostV15.padding = paddingV16;
        }

        public void ConvertMargin(dynamic doc)
        {
            var marginV15 = JsonHelper.PathValueOr(doc as JObject, null, "options.showScenarioMargin");
            if (marginV15 is null)
                return;

            // A true flag gives 3 on each side, and false gives 0.
            var paddingValue = marginV15.Value<bool>() ? 3 : 0;

            dynamic paddingV16 = new JObject();
            paddingV16["top"] = paddingValue;
            paddingV16["left"] = paddingValue;
            paddingV16["right"] = paddingValue;
            paddingV16["bottom"] = paddingValue;

            JsonHelper.AssocPath(doc as JObject, "options.scenario.margin", paddingV16);
            // The old flag is removed only after the margin is written.
            JsonHelper.Dissoc(doc as JObject, "options.showScenarioMargin");
        }
    }
}
