using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    /// <summary>
    /// Holds the validation policy together with the plugins, in the order they were added.
    /// </summary>
    internal class StorageDataPluginConfig
    {
        /// <summary>
        /// 数据插件校验的模式策略
        /// </summary>
        public DataModelValidationPolicy DataModelValidationPolicy { set; get; }
        /// <summary>
        /// 默认的数据插件配置项
        /// </summary>
        public IList<StorageDataPluginConfigItem> DataPlugins { set; get; } = new List<StorageDataPluginConfigItem>();
    }

    /// <summary>
    /// 数据插件配置项
    /// </summary>
    public sealed class StorageDataPluginConfigItem
    {
        /// <summary>
        /// 插件名称
        /// <para>每个插件的名称必须是不同的</para>
        /// <para>同名的多条插件配置会加入时触发异常</para>
        /// </summary>
        public string PluginName { set; get; }

        /// <summary>
        /// 插件版本号
        /// </summary>
        public int Version { set; get; }

        /// <summary>
        /// 插件依赖的实体类型数组
        /// <para>实体类型数据: 表的映射与结构自动创建并初始化</para>
        /// <para>实体类型应该不同的与其它插件有交叉重复</para>
        /// <para>交叉重复的实体类型，在插件初始化时会触发异常</para>
        /// </summary>
        public Type[] DataModels { set; get; } = new Type[] { };
        /// <summary>
        /// 数据模型升级程序集合
        /// <para>当数据库中的插件表版本号小于配置项指定的版本号时，
        ///       初始化插件会自动调用模型升级程序</para>
        /// </summary>
        public IList<PluginModelsMigrator> DataModelMigrators { set; get; } = new List<PluginModelsMigrator>();
        /// <summary>
        /// 动态种子数据
        /// <para>当数据库中的插件表版本号小于配置项指定的版本号时，在数据模型升级后，
        ///       初始化插件会自动根据 <see cref="DataSeed"/> 创建数据库种子模型数据</para>
        /// </summary>
        public Action<IStorageSession> DataSeed { set; get; }
    }
}
