/*
 * Data-free marker for a property, allowed once per property; it carries no values, so only its
 * presence can matter.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 强制要求
    /// </summary>
    [AttributeUsage(AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class RequiredAttribute : Attribute
    {
        public RequiredAttribute()
        {
        }
    }
}
