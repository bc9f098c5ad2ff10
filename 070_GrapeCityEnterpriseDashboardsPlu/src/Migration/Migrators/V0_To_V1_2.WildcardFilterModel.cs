/*
 * Rewrites wildcard filter settings in place on the dynamic JSON document. Scenarios are walked
 * and each filter setting is passed to the _Impl method. A wildcard setting of type 10 becomes
 * type 33 with a case-sensitive range, and any other wildcard setting gets a case-insensitive
 * range.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using Newtonsoft.Json.Linq;
using Microsoft.CSharp.RuntimeBinder;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Semver;
using System;
using System.Web;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        public void AdjustWildcardFilterModel(dynamic doc)
        {
            IterateScenarios(doc, (Action<dynamic>)((dynamic scenario) =>
            {
                IterateAndUpdateFilterSetting(scenario, (Action<dynamic>)AdjustWildcardFilterModel_Impl);
            }));
        }

        public void AdjustWildcardFilterModel_Impl(dynamic filterSetting)
        {
            // A null setting or a missing "rule" property yields false, so such settings are left
            // unchanged.
            var isWildcardMode = filterSetting != null && JsonHelper.GetPropertyValue(filterSetting, "rule")?.Value == "wildcard";
            if(isWildcardMode)
            {
                if (filterSetting.type == 10)
                {
                    filterSetting.type = 33;
                    // Settings without a range keep only the type change and get no caseSensitive
                    // flag.
                    if (filterSetting.range != null)
                    {
                        filterSetting.range.caseSensitive = true;
                    }
                }
                else
                {
                    if (filterSetting.range != null)
                    {
                        filterSetting.range.caseSensitive = false;
                    }
                }
            }
        }
    }
}
