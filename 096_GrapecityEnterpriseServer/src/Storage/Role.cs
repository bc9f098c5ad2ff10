/*
 * A role record holding only its name, which is indexed with Index(true).
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [CollectionAccessControl]
    public class Role
    {
        [Index(true)]
        public string Name { get; set; }
    }
}
