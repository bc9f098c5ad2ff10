/*
 * Error code 10003 for a missing version of an entity, holding the id, the version and the
 * collection's short type name.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class RevisionNotFoundException : StorageException
    {
        public override int ErrorCode => 10003;
        public string EntityId { get; }
        public int Version { get; }

        public string Collection { get; }

        public RevisionNotFoundException(string entityId, int version, Type entityType)
            : base("Specified version of entity not found.")
        {
            EntityId = entityId;
            Version = version;
            Collection = entityType.Name;
        }
    }

    public class RevisionNotFoundException<TEntity> : RevisionNotFoundException
    {
        /// <summary>
        /// The generic form passes typeof(TEntity); unlike in EntityExistsException, Version here
        /// is a plain int and cannot be null.
        /// </summary>
        public RevisionNotFoundException(string entityId, int version) : base(entityId, version, typeof(TEntity))
        {
        }
    }
}
