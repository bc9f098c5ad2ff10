/*
 * Error code 10018 for a null entity argument, recording the entity type; the generic form
 * supplies typeof(T), so callers pass no Type.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class EmptyParameterEntityException : StorageException
    {
        public EmptyParameterEntityException(Type entityType) : base("Parameter entity is null.")
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }

        public override int ErrorCode => 10018;
    }

    public class EmptyParameterEntityException<T> : EmptyParameterEntityException
    {
        public EmptyParameterEntityException() : base(typeof(T))
        {
        }
    }
}
