/*
 * Error code 10010 for an entity that already exists, holding its id, an optional version and the
 * collection name.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class EntityExistsException : StorageException
    {
        public string EntityId { get; }
        public int? Version { get; }

        public string Collection { get; }

        public override int ErrorCode => 10010;

        public EntityExistsException(string entityId, int? version, Type entityType) : base("Entity exists already.")
        {
            EntityId = entityId;
            Version = version;
            // Name is the short type name without namespace; a null entityType makes this
            // constructor throw NullReferenceException.
            Collection = entityType.Name;
        }
    }

    public class EntityExistsException<TEntity> : EntityExistsException
    {
        public EntityExistsException(string entityId, int? version) : base(entityId, version, typeof(TEntity))
        {
        }
    }
}
