/*
 * Error code 10008 for a denied collection-level request, holding the requested Operations and the
 * collection's short type name.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class NoCollectionPermissionException : StorageException
    {
        public Operations Operations { get; }
        public string Collection { get; }

        public override int ErrorCode => 10008;

        public NoCollectionPermissionException(Operations operations, Type collection) :
            base("No permission to access collection.")
        {
            this.Operations = operations;
            Collection = collection.Name;
        }
    }

    public class NoCollectionPermissionException<TEntity> : NoCollectionPermissionException
    {
        /// <summary>
        /// The generic form fills the collection from typeof(TEntity), so only the requested
        /// operations need to be passed.
        /// </summary>
        public NoCollectionPermissionException(Operations requestingPermission) : base(requestingPermission,
            typeof(TEntity))
        {
        }
    }
}
