/*
 * Error code 10009 for using row-level access control on a collection without it, keeping the
 * collection's short type name; the generic form passes typeof(TEntity).
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class RowACLNotEnabledException : StorageException
    {
        public string Collection { get; }
        public override int ErrorCode => 10009;

        public RowACLNotEnabledException(Type collection) : base("Row-level access control is not enabled on collection.")
        {
            Collection = collection.Name;
        }
    }

    public class RowACLNotEnabledException<TEntity> : RowACLNotEnabledException
    {
        public RowACLNotEnabledException() : base(typeof(TEntity))
        {
        }
    }
}
