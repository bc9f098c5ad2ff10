/*
 * Marker for fields, unlike the property-targeted markers beside it, allowed once per field and
 * not inherited.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 指定成员字段映射DB列
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class MappedAttribute : Attribute
    {
        public MappedAttribute()
        {
        }
    }
}
