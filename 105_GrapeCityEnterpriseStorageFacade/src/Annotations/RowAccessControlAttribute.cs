/*
 * Data-free class marker, once per class and not inherited, so a subclass must carry its own copy
 * to be marked.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 是否属行级别的访问控制
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class RowAccessControlAttribute : Attribute
    {
        public RowAccessControlAttribute()
        {
        }
    }
}
