/*
 * One key-value string entry scoped to a plugin name, in a collection under access control.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [CollectionAccessControl]
    public class PluginMeta
    {
        public string Plugin { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
