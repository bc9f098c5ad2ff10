/*
 * Error code 10011 for a denied request on one entity, holding the operations, the entity id and
 * the collection's short type name.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class NoEntityPermissionException : StorageException
    {
        public Operations Operations { get; }
        public string Collection { get; }
        public string EntityId { get; }
        public override int ErrorCode => 10011;

        public NoEntityPermissionException(Operations operations, string entityId, Type collection) :
            base("No permission to access entity in collection.")
        {
            this.Operations = operations;
            EntityId = entityId;
            Collection = collection.Name;
        }
    }

    public class NoEntityPermissionException<TEntity> : NoEntityPermissionException
    {
        /// <summary>
        /// Arguments go in the order operations, id, then type; the generic form supplies
        /// typeof(TEntity) as the type.
        /// </summary>
        public NoEntityPermissionException(Operations operations, string entityId) : base(operations, entityId,
            typeof(TEntity))
        {
        }
    }
}
