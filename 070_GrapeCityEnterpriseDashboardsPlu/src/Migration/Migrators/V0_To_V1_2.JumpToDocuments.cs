/*
 * Moves link settings in dashboard scenarios into a jumpToDocuments array. For each scenario whose
 * content JSON passes NeedMigrate, it parses the options string, rewrites the links, and stores
 * the options back as a JSON string. Picture scenarios convert a linkOption; rich-editor scenarios
 * convert link attributes on each delta op; pivotChart scenarios get an empty array. Inner links
 * also look up the target page title in the whole document.
 */
using System;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        public void AddJumpToDocuments(dynamic doc){
            IterateScenarios(doc, new Action<dynamic>((scenario) => {
                var contentJson = JsonHelper.GetPropertyValue(scenario, "content");
                // Scenarios without content are skipped and their options are never rewritten.
                if (contentJson == null){
                return;
            }

            // Content is held as a JSON string, so it is parsed untyped and read dynamically.
            var content = JsonConvert.DeserializeObject(contentJson.Value);
            var scenarioType = content.scenarioType;
            var chartType = content.chartType;
            if (!NeedMigrate(scenarioType, chartType)){
                return;
            }

            // Options are also stored as a string and are parsed the same way.
            var options = JsonConvert.DeserializeObject(scenario.options.Value);

            if (scenarioType == "pivotChart" && (chartType != "pivotTable" || chartType != "dataTable" || chartType != "webContent")){
                options.jumpToDocuments = new JArray();
            } else if (scenarioType == "picture") {
                var addLinks = new JArray();
                var linkOption = options.linkOption;
                // The null-conditional access means a missing linkOption leaves the array empty
                // rather than throwing.
                if (linkOption?.type == "link") {
                    addLinks.Add(MigrateOuterLink(linkOption.href));
                    (options as JObject).Property("linkOption").Remove();
                } else if (linkOption?.type == "innerlink") {
                    var tmp = GetPageTitle(doc, linkOption.pageId);
                    addLinks.Add(MigrateInnerLink(linkOption.pageId, tmp));
                    (options as JObject).Property("linkOption").Remove();
                }
                // A picture always gets the array, even when it is empty.
                options.jumpToDocuments = addLinks;
            } else if (scenarioType == "richEditor") {
                var json = JsonHelper.GetPropertyValue(options, "editorContent.delta.ops");
                if(json?.Count > 0) {
                    for (int i = 0; i < json.Count; i++) {
                        var item = json[i];
                        // Outerlink is checked first, so an op carrying both attributes keeps its
                        // innerlink.
                        if (item.attributes?.outerlink != null){

                            JArray addLinks = new JArray(); 
                            addLinks.Add(MigrateOuterLink(item.attributes.outerlink));
                            item.attributes.jumpToDocuments = addLinks;
                            (item.attributes as JObject).Property("outerlink").Remove();
                        } else if (item.attributes?.innerlink != null){
                            JArray addLinks = new JArray(); 
                            // The innerlink value is used as the page id.
                            var tmp = GetPageTitle(doc, item.attributes.innerlink);
                            addLinks.Add(MigrateInnerLink(item.attributes.innerlink, tmp));
                            item.attributes.jumpToDocuments = addLinks;
                            (item.attributes as JObject).Property("innerlink").Remove();

                        }
                    }
                }
            }
            // This also runs for scenario types with no branch above, whose options are
            // re-serialized unchanged.
            scenario.options=JsonConvert.SerializeObject(options);
            }));
        }        
    }
}
