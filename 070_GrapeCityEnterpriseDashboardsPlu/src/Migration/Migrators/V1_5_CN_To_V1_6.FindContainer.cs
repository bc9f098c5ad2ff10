/*
 * Finds a container by id among the document's "scenarios" entries during the 1.5 to 1.6
 * migration.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Semver;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// 1.5版本至1.6版的迁移工具
    /// </summary>
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {

        #region [private helper methods]
        private dynamic findContainer(dynamic doc,dynamic containerId)
        {
            var containers = JsonHelper.GetPropertyValue(doc, "scenarios");
            
            foreach (var container in containers)
            {
             
                // The first scenario whose id equals containerId is returned, so later entries
                // with a duplicate id are never reached.
                if ((container.id == containerId))
                {
                    return container;
                }
            }

            // No scenario matched, so callers must handle a null result.
            return null;
        }
        #endregion
    }
}
