/*
 * Carries a column name for one property, allowed once per property and not inherited.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 指定映射列的名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class ColumnNameAttribute : Attribute
    {
        /// <summary>
        /// The name is stored as given, with no check for null or empty.
        /// </summary>
        public ColumnNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
