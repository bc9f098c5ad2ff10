/*
 * Converts a dashboard's serialized content and options strings into JSON objects, then builds a
 * new dashboard object whose values are moved over using a migration key mapping.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_2_To_V1_5 : DocumentMigratorBase
{
    #region Dashboard metadata
    private object MigrateDashboard(dynamic dasbhoard)
    {
        var content = JsonHelper.GetPropertyValue(dasbhoard, "content");
        var options = JsonHelper.GetPropertyValue(dasbhoard, "options");
        // A missing content or options value becomes an empty object; otherwise the string must
        // parse as a JSON object.
        var widgetsObject = content != null ? JObject.Parse((string)content) : new JObject();
        var optionsObject = options != null ? JObject.Parse((string)options) : new JObject();
        // The input dashboard is changed in place, so the mapping step reads the parsed objects
        // instead of the strings.
        dasbhoard[nameof(content)] = widgetsObject;
        dasbhoard[nameof(options)] = optionsObject;
        dynamic migrated = new JObject();
        // The target starts with empty content and options objects before MoveProperties fills it.
        migrated[nameof(content)] = new JObject();
        migrated[nameof(options)] = new JObject();
        var keyMapping = GetDashboardMigrationConfig();
        migrated = MoveProperties(dasbhoard, migrated, keyMapping);

        return migrated;
    }
    #endregion
}
