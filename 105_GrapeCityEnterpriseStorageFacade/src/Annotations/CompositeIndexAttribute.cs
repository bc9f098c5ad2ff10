/*
 * Class attribute that may be repeated, each instance describing one index over named columns and
 * whether that index is unique.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 在类的注解信息中定义是否创建组合索引，需要指定列名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = true)]
    public sealed class CompositeIndexAttribute : Attribute
    {
        /// <summary>
        /// Because indexColumns is params, (true, "A", "B") gives IndexColumns {"A", "B"}, and
        /// passing no names gives an empty array.
        /// </summary>
        public CompositeIndexAttribute(bool isUnique = false, params string[] indexColumns)
        {
            IsUnique = isUnique;
            IndexColumns = indexColumns;
        }

        public bool IsUnique { get; }

        public string[] IndexColumns { get; }
    }
}
