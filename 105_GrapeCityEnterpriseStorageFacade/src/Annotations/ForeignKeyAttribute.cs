/*
 * Marks one property as referring to another entity type, along with a flag that turns off
 * cascading deletes.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 为某个属性创建外键
    /// </summary>
    [AttributeUsage(AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class ForeignKeyAttribute : Attribute
    {
        /// <summary>
        /// toEntityType is kept without a null check; noCascadeDelete defaults to false, so
        /// NoCascadeDelete is true only when passed explicitly.
        /// </summary>
        public ForeignKeyAttribute(Type toEntityType,bool noCascadeDelete = false)
        {
            this.ToEntityType = toEntityType;
            this.NoCascadeDelete = noCascadeDelete;
        }

        /// <summary>
        /// 指向的类
        /// </summary>
        public Type ToEntityType { get; }
        
        /// <summary>
        /// 是否禁止级联删除
        /// </summary>
        public bool NoCascadeDelete { get; }
    }
}
