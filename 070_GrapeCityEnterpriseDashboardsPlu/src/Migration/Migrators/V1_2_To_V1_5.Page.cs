/*
 * Rebuilds one page during migration: its "content" and "options" strings are parsed into JSON
 * objects on the input page, then configured properties are moved into a new page that keeps only
 * the id.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_2_To_V1_5 : DocumentMigratorBase
{
    private object MigratePage(dynamic page)
    {
        var pageContent = JsonHelper.GetPropertyValue(page, "content");
        var pageOptions = JsonHelper.GetPropertyValue(page, "options");

        // Missing values become empty objects, while present ones must be JSON text, because the
        // string cast and parse throw otherwise.
        page["content"] = pageContent == null ? new JObject() : JObject.Parse((string)pageContent);
        page["options"] = pageOptions == null ? new JObject() : JObject.Parse((string)pageOptions);

        dynamic newPage = new JObject();
        newPage["id"] = page.id;
        newPage["content"] = new JObject();
        newPage["options"] = new JObject();

        var v11To13PageMigrationConfig = GetPageMigrationConfig();
        newPage = MoveProperties(page, newPage, v11To13PageMigrationConfig);

        return newPage;
    }
}
