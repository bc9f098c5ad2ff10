/*
 * Describes a per-role permission entry for a collection, with one sbyte value each for read,
 * create, update, delete, execute and change-permission. The base type maps to "CollectionAces"
 * and the generic subclass to the singleton "_acl" collection.
 */
using GrapeCity.Enterprise.Storage.Annotations;

namespace GrapeCity.Enterprise.Storage.Models
{
#pragma warning disable

    [StorageCollection("_acl", Singleton = true)]
    internal class CollectionAcl<TPluginIdentity> : CollectionAcl
    {
        public CollectionAcl()
        {
        }

        /// <summary>
        /// Copies all nine properties by hand, so a property added to the base class must also be
        /// added here or the copy will drop it.
        /// </summary>
        internal CollectionAcl(CollectionAcl acl)
        {
            Id = acl.Id;
            Collection = acl.Collection;
            Role = acl.Role;
            Read = acl.Read;
            Create = acl.Create;
            Update = acl.Update;
            Delete = acl.Delete;
            ChangePermission = acl.ChangePermission;
            Execute = acl.Execute;
        }
    }

    [StorageCollection("CollectionAces")]
    internal class CollectionAcl
    {
        public string Id { get; set; }

        public string Collection { get; set; } // not indexed.

        [StorageIndex(StorageIndexType.Plain)]
        public string Role { get; set; }

        public sbyte Read { get; set; }

        public sbyte Create { get; set; }

        public sbyte Update { get; set; }

        public sbyte Delete { get; set; }

        public sbyte Execute { get; set; }

        public sbyte ChangePermission { get; set; }
    }

#pragma warning restore
}
