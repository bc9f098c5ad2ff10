/*
 * Describes one dataset field by its name, database column name, type string, index flag and
 * description. It can be built empty for property initialisers or with all five values at once.
 * Clone makes a new Column holding the same five values, and StreamingDatasetModel.Clone uses it
 * to copy its column list.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    using System;

    public class Column : ICloneable
    {
        /// <summary>
        /// 是否加索引
        /// </summary>
        public bool AddIndex { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 数据库字段名
        /// </summary>
        public string DbColumnName { get; set; }
        /// <summary>
        /// 字段类型   枚举参考DataTypeEnum
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 字段描述，最大不超过200个字符
        /// </summary>
        public string FieldDescription { get; set; }

        public Column(string name, string type, string dbColumnName, bool addIndex, string fieldDescription)
        {
            this.Name = name;
            this.Type = type;
            this.DbColumnName = dbColumnName;
            this.AddIndex = addIndex;
            this.FieldDescription = fieldDescription;
        }

        public Column()
        {

        }

       #region 2022.01.25
        /// <summary>
        /// Returns object as ICloneable requires, so callers such as StreamingDatasetModel must
        /// cast the result back to Column.
        /// </summary>
        public virtual object Clone()
        {
            return new Column() {
               AddIndex=this.AddIndex,
               Name=this.Name,
               DbColumnName=this.DbColumnName,
               Type=this.Type,
               FieldDescription=this.FieldDescription
            };
        }
        #endregion
    }
}
