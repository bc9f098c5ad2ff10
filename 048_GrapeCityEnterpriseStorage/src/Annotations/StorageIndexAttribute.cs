using System;

namespace GrapeCity.Enterprise.Storage.Annotations
{
    internal enum StorageIndexType
    {
        Plain,
        Unique,
    }

    /// <summary>
    /// Marks a property of a storage-internal model as indexed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class StorageIndexAttribute : Attribute
    {
        public StorageIndexAttribute(StorageIndexType type)
        {
            Type = type;
        }

        public StorageIndexType Type { get; }
    }
}
