/*
 * Error code 10002 for a missing entity, holding the id and the short type name as Collection.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class EntityNotFoundException : StorageException
    {
        public override int ErrorCode => 10002;

        public string EntityId { get; }
        public string Collection { get; }

        public EntityNotFoundException(string entityId, Type entityType) : base("Entity not found.")
        {
            EntityId = entityId;
            // Two types with the same name in different namespaces give the same Collection
            // string, since Name drops the namespace.
            Collection = entityType.Name;
        }
    }

    public class EntityNotFoundException<TEntity> : EntityNotFoundException
    {
        public EntityNotFoundException(string entityId) : base(entityId, typeof(TEntity))
        {
        }
    }
}
