/*
 * Finds properties of the object at parentPath whose names end in FontSizeScale, in any letter
 * case, and passes each old name with a TextStyle-based target ending in fontSize to
 * RemoveOldAndAddNew.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Collections;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
    {
        private void PutFontSizeInObj(dynamic rootObj, string parentPath)
        {
            dynamic tarObj = JsonHelper.GetPropertyValue(rootObj, parentPath);
            ArrayList changes = new ArrayList();
            // A null target leaves the list empty, so the second loop does nothing.
            if (!JsonHelper.IsNull(tarObj))
            {
                foreach (JProperty prop in tarObj.Properties())
                {
                    var name = prop.Name;
                    if (name.EndsWith("FontSizeScale", true, null))
                    {
                        // Example: titleFontSizeScale becomes titleTextStyle, while a lowercase
                        // fontSizeScale becomes textStyle.
                        changes.Add(new
                        {
                            oldName = name,
                            newName = name.EndsWith("FontSizeScale")
                            ? name.Replace("FontSizeScale", "TextStyle")
                            : name.Replace("fontSizeScale", "textStyle"),
                        });
                    }
                }
            }

            // These calls run only after enumeration has finished.
            foreach (dynamic change in changes)
            {
                RemoveOldAndAddNew(change.oldName, tarObj, change.newName + ".fontSize", "x");
            }
        }
    }
}
