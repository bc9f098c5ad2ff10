using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    /// <summary>
    /// 插件数据库升级程序信息
    /// </summary>
    public sealed class PluginModelsMigrator
    {
        /// <summary>
        /// 数据库升级前版本号
        /// </summary>
        public int FromVersion { set; get; }

        /// <summary>
        /// 数据库升级后版本号
        /// </summary>
        public int ToVersion { set; get; }

        /// <summary>
        /// 升级操作
        /// </summary>
        public Action<DbConnection, StorageEngineDatabaseType> Action { set; get; }
    }
}
