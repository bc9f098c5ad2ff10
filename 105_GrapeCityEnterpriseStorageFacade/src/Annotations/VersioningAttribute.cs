/*
 * Data-free class marker, once per class; subclasses do not pick it up from a marked base class.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 是否需要版本快照
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class VersioningAttribute : Attribute
    {
        public VersioningAttribute()
        {
        }
    }
}
