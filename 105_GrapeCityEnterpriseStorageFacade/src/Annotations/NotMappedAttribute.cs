/*
 * Data-free marker for properties, allowed once per property and not inherited by overriding
 * members.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 不需要映射到数据库
    /// </summary>
    [AttributeUsage(AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class NotMappedAttribute : Attribute
    {
        public NotMappedAttribute()
        {
        }
    }
}
