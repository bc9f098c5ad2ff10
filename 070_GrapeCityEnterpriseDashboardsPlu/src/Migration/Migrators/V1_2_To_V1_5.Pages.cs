/*
 * Builds a new JSON array holding each entry of the document's pages, converted by MigratePage and
 * kept in the same order.
 */
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.DependencyInjection;
namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_2_To_V1_5 : DocumentMigratorBase
    {
        private object MigratePages(dynamic doc)
        {
            JArray array = new JArray();
            // If GetPropertyValue gives null or an empty pages collection, the method returns an
            // empty array instead of null.
            if (JsonHelper.GetPropertyValue(doc, "pages")?.Count > 0)
            {
                for (int i = 0, count = doc.pages.Count; i < count; i++)
                {
                    var page = doc.pages[i];
                    array.Add(MigratePage(page));
                }
            }
            // The migrated array is separate from doc.pages, which this method does not change.
            return array;
        }
    }
}
