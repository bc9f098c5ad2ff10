/*
 * Error code 10017 for an entity type that is not a registered collection, holding the Type; the
 * generic form passes typeof(T).
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidEntityTypeException : StorageException
    {
        public InvalidEntityTypeException(Type entityType) : base("Unregistered collection.")
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }

        public override int ErrorCode => 10017;
    }

    public class InvalidEntityTypeException<T> : InvalidEntityTypeException
    {
        public InvalidEntityTypeException() : base(typeof(T))
        {
        }
    }
}
