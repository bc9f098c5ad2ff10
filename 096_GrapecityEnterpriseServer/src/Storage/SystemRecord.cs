/*
 * A category, key and value triple of strings, stored in a collection with access control.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [CollectionAccessControl]
    public class SystemRecord
    {
        public string Category { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
