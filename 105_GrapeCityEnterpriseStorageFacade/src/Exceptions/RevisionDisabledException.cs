/*
 * Error code 10022 for asking for revisions of a collection set up without them; it keeps the Type
 * itself rather than its name, and the generic form passes typeof(T).
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class RevisionDisabledException : StorageException
    {
        public RevisionDisabledException(Type collectionType) : base("Collection is configurated to have no revisions.")
        {
            CollectionType = collectionType;
        }

        public Type CollectionType { get; }

        public override int ErrorCode => 10022;
    }

    public class RevisionDisabledException<T> : RevisionDisabledException
    {
        public RevisionDisabledException() : base(typeof(T))
        { }
    }
}
