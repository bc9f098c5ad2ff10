using GrapeCity.Enterprise.Storage.Databases;
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    /// <summary>
    /// Settings for the data store, filled in through the configurator.
    /// </summary>
    internal class StorageDataStoreConfig
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public StorageEngineDatabaseType DatabaseType { set; get; }
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { set; get; }
        /// <summary>
        /// 禁止客户端LINQ
        /// </summary>
        public bool PreventClientLINQEvaluation { set; get; }
        /// <summary>
        /// 附件缓存配置
        /// </summary>
        public AttachmentCacheConfig AttachmentCacheConfig { set; get; }
        /// <summary>
        /// 凭证缓存提供者
        /// </summary>
        public IEnvelopeCacheProvider EnvelopeCacheProvider { set; get; }
        /// <summary>
        /// 防止多个工厂的初始化并发
        /// </summary>
        public bool PreventMultiFactoryConcurrentInitialization { set; get; }
        /// <summary>
        /// 数据库上下文对象缓存大小
        /// </summary>
        public int? DbContextCacheSize { set; get; }
        /// <summary>
        /// 外部数据库适配器实例
        /// </summary>
        public IStorageDatabase ExternalDatabase { get; set; }
        /// <summary>
        /// 附件分块上传最大分块Size
        /// </summary>
        public int? MaxAttachmentChunkSize { get; set; }
    }

    /// <summary>
    /// Only created through UseAttachmentCache, which enforces minimum values for both properties.
    /// </summary>
    internal class AttachmentCacheConfig
    {
        /// <summary>
        /// 附件缓存大小
        /// </summary>
        public uint AttachmentCacheSize { set; get; }
        /// <summary>
        /// 附件缓存有效期
        /// </summary>
        public TimeSpan AttachmentSlidingExpiryTimeout { set; get; }
    }
}
