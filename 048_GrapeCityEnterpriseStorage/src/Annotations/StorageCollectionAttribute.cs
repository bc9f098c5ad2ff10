using System;

namespace GrapeCity.Enterprise.Storage.Annotations
{
    /// <summary>
    /// Names the collection a storage-internal model is kept in; a singleton collection is shared by
    /// every plugin type argument of the model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal class StorageCollectionAttribute : Attribute
    {
        public StorageCollectionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Singleton { get; set; }
    }
}
