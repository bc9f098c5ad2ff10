/*
 * Describes one setting that an external storage provider lists from GetSetttings: a key, a
 * display name, a description, a value kind and a mandatory-or-optional flag. Build it with the
 * full constructor or with the empty one plus setters.
 */
using System;

namespace Grapecity.Enterprise.Server.Services.ExternalStorage
{
    /// <summary>
    /// 储存服务配置类型
    /// </summary>
    public enum ExternalStorageConfigurationValueType
    {
        Text, //文本
        Boolean, //布尔值    
        Number,  //数字
        Password  //密码
    }

    /// <summary>
    /// 存储服务配置限制动
    /// </summary>
    public enum ExternalStorageConfigurationRestriction
    {
        Mandatory,//必填
        Optional,//选填
    }

    public class ExternalStorageSetting
    {
        /// <summary>
        /// Copies each argument into its property without checks, so null names and descriptions
        /// pass through.
        /// </summary>
        public ExternalStorageSetting(string name, string displayName, string description, ExternalStorageConfigurationValueType valueType, ExternalStorageConfigurationRestriction restriction)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            ValueType = valueType;
            Restriction = restriction;
        }        
        /// <summary>
        /// Leaves the strings null and both enums at their first members, Text and Mandatory.
        /// </summary>
        public ExternalStorageSetting()
        {
            
        }
        /// <summary>
        /// 配置keys
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 配置显示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 配置描述
        /// </summary>
        public string Description { set; get; }
        /// <summary>
        /// 配置值的类型
        /// </summary>
        public ExternalStorageConfigurationValueType ValueType { get; set; }
        /// <summary>
        /// 配置必填项
        /// </summary>
        public ExternalStorageConfigurationRestriction Restriction { get; set; }
    }
}
