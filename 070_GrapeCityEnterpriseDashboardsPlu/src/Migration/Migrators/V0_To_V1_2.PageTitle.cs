/*
 * Finds a page by id in a dashboard document and returns the title stored in its JSON-text
 * options.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System.Text.Encodings.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V0_To_V1_2 : DocumentMigratorBase
    {
        private dynamic GetPageTitle(dynamic doc , dynamic pageId)
        {
            // Without a non-empty scenarios collection no page is searched and null is returned.
            if (JsonHelper.GetPropertyValue(doc, "scenarios")?.Count > 0)
            {
                for (int i = 0; i < doc.pages.Count; i++)
                {
                    dynamic page = doc.pages[i];
                    if (!(page.id != pageId))
                    {
                        // Options hold JSON text, so it is parsed first; the first matching page
                        // wins.
                        var data = JsonConvert.DeserializeObject(page.options.Value);
                        return data.title;
                    }
                }
            }

            return null;
        }
    }
}
