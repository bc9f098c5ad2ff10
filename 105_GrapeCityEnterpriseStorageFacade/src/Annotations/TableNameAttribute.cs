/*
 * Carries a table name for a class, once per class and not inherited; Name keeps the constructor
 * argument as given, unchecked.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    /// <summary>
    /// 指定映射的数据表名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = false)]
    public sealed class TableNameAttribute: Attribute
    {
        public TableNameAttribute(string name)
        {
            Name = name;
        }
        
        public string Name { get; }
    }
}
