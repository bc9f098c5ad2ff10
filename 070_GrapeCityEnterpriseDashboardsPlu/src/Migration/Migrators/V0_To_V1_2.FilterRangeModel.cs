/*
 * Moves each filter setting's "range" value into a new "ranges" JArray and deletes "range", across
 * the document's scenarios. AdjustFilterRangeModel walks the scenarios and passes each filter
 * setting to AdjustFilterRangeModel_impl, which edits it in place.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        public void AdjustFilterRangeModel(dynamic doc)
        {
            IterateScenarios(doc, new Action<dynamic>(scenario =>
            {
                IterateAndUpdateFilterSetting(scenario,
                        new Action<dynamic>(AdjustFilterRangeModel_impl));
            }));
        }

        public void AdjustFilterRangeModel_impl(dynamic filterSetting)
        {
            // Null settings, and settings without "range", stay unchanged, so running this again
            // on migrated data does nothing.
            if (filterSetting != null)
            {
                var prop = JsonHelper.GetPropertyValue(
                                filterSetting, "range");
                if (prop != null)
                {
                    filterSetting.ranges = new JArray(prop);
                    filterSetting.Property("range").Remove();
                }
            }

        }
    }
}
