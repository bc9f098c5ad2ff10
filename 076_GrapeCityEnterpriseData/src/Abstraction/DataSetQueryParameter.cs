/*
 * Binds a parameter name in a custom query to a variable or system variable, with a default value,
 * a data type and a multi-value flag. Clone assigns all six members, each a string or a bool, so
 * the copy can be changed independently.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class DataSetQueryParameter : ICloneable
    {
        /// <summary>自定义查询中的参数名</summary>
        public string Name { get; set; }

        /// <summary>参数类型，包含变量、系统变量</summary>
        public string ParameterType { get; set; }

        /// <summary>参数值，当ParameterType为变量时，ParameterValue的值为变量名称，当ParameterType为系统变量时，ParameterValue的值为系统变量类型</summary>
        public string ParameterValue { get; set; }

        /// <summary>参数默认值</summary>
        public string ParameterDefaultValue { get; set; }
        
        /// <summary>参数的数据类型</summary>
        public string DataType { get; set; }

        /// <summary>
        /// A plain bool, so a clone gets its own value.
        /// </summary>
        public bool IsMultivalue { get; set; }

        public virtual object Clone()
        {
            var result = new DataSetQueryParameter()
            {
                Name = Name,
                ParameterType = ParameterType,
                ParameterValue = ParameterValue,
                ParameterDefaultValue = ParameterDefaultValue,
                DataType = DataType,
                IsMultivalue = IsMultivalue,
            };
            return result;
        }
    }
}
