/*
 * Error code 10024 for an update that changes nothing, holding the entity type and the id.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class UpdatingNothingException : StorageException
    {
        public UpdatingNothingException(Type entityType,string id) : base("Nothing changed in Update operation.")
        {
            this.EntityType = entityType;
            Id = id;
        }

        
        public Type EntityType { get; }
        
        public string Id { get; }

        public override int ErrorCode => 10024;
    }


    public class UpdatingNothingException<T> : UpdatingNothingException
    {
        /// <summary>
        /// The generic form passes typeof(T), so the caller gives only the id.
        /// </summary>
        public UpdatingNothingException(string id) : base(typeof(T), id)
        {
        }
    }
}
