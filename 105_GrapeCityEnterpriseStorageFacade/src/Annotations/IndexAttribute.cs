/*
 * Marks one property for an index; IsUnique defaults to false, so [Index] alone asks for a
 * non-unique index and [Index(true)] for a unique one.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 指定属性创建索引
    /// </summary>
    [AttributeUsage(AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class IndexAttribute : Attribute
    {
        public IndexAttribute(bool isUnique = false)
        {
            IsUnique = isUnique;
        }


        public bool IsUnique { get; }
    }
}
