/*
 * Marker attribute for classes with no data of its own; it may appear once per class and is not
 * inherited by subclasses.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 集合级访问控制
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class CollectionAccessControlAttribute : Attribute
    {
        public CollectionAccessControlAttribute()
        {
        }
    }
}
