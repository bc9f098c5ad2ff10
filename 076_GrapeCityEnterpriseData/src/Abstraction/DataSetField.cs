/*
 * Describes one field of a data set: display name, underlying data field, type name, owning table,
 * description, field type, format, aggregation, raw type and time zone flag. Clone copies each
 * property by assignment.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class DataSetField : ICloneable
    {
        /// <summary>字段名称</summary>
        public string Name { get; set; }

        /// <summary>实际字段名称</summary>
        public string DataField { get; set; }

        /// <summary>数据类型</summary>
        public string TypeName { get; set; }

        /// <summary>所属的数据表名</summary>
        public string TableName { get; set; }

        /// <summary>描述（注释、别名）</summary>
        public string Description { get; set; }

        /// <summary>字段类型（维度/度量）</summary>
        public string FieldType { get; set; }
        
        /// <summary>
        /// Clone assigns this reference as it is, so an original field and its copy share the same
        /// DataVizAIHint object.
        /// </summary>
        public DataVizAIHint DataVizAIHint { get; set; }


        public string Format { get; set; }
        public string Aggregation { get; set; }
        public string RawType { get; set; }
        public string MSDescription { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false; Clone keeps whichever of the three values
        /// is set.
        /// </summary>
        public bool? IsContainTimeZone { get; set; }

        /// <summary>
        /// Shallow only for DataVizAIHint; every other member is a string or a nullable bool, so
        /// those copies are independent.
        /// </summary>
        public virtual object Clone()
        {
            var result = new DataSetField()
            {
                Name = Name,
                DataField = DataField,
                TypeName = TypeName,
                TableName = TableName,
                Description = Description,
                FieldType = FieldType,
                DataVizAIHint = DataVizAIHint,
                Format = Format,
                Aggregation = Aggregation,
                RawType = RawType,
                MSDescription = MSDescription,
                IsContainTimeZone = IsContainTimeZone
            };
            return result;
        }
    }
}
