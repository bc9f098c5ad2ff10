/*
 * Holds the configuration key paths that other code uses to read settings, as one public static
 * class of string fields. Keys with colons follow the Microsoft.Extensions.Configuration
 * convention for nested sections: "Cache:AttachmentCache:Size" names Size inside AttachmentCache
 * inside Cache, which a JSON settings file would write as nested objects and environment variables
 * would write with double underscores. Top-level keys such as "PathBase" or
 * "EnableMultipleServers" sit at the configuration root. The fields are static readonly rather
 * than const, so their values are set when the class is initialised and cannot be used where C#
 * demands a constant, such as switch case labels, attribute arguments or default parameter values.
 * Configuration keys match without regard to case, so "server:DefaultCulture" and
 * "Server:DefaultCulture" reach the same entry.
 */
namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// 配置键定义。
    /// </summary>
    public static class ConfigurationKeys
    {
        /// <summary>
        /// 设置相对根路径。
        /// </summary>
        public static readonly string PathBase = "PathBase";

        /// <summary>
        /// 是否启用Swagger。
        /// </summary>
        public static readonly string EnableSwagger = "EnableSwagger";

        /// <summary>
        /// 是否为专业版本。
        /// </summary>
        public static readonly string ProductEdition = "ProductEdition";

        /// <summary>
        /// 要初始化的插件列表。
        /// </summary>
        public static readonly string Plugins = "Plugins";

        /// <summary>
        /// Cookie配置跨域场景的问题。
        /// </summary>
        public static readonly string Cookie_SameSite = "Cookie:SameSite";

        /// <summary>
        /// 是否要求安全传输。
        /// </summary>
        public static readonly string Cookie_Secure = "Cookie:Secure";

        /// <summary>
        /// 初始化节点关键字。
        /// </summary>
        public static readonly string ServerInitializing = "ServerInitializing";

        #region 版本存储

        /// <summary>
        /// 版本抽取存储。
        /// </summary>
        public static readonly string DataExtraction_StorageType = "DataExtraction:StorageType";

        /// <summary>
        /// This key sits in the same DataExtraction section as the storage type key above, just as
        /// the Storage section further down pairs a StorageType key with a ConnectionString key.
        /// The colon makes it the ConnectionString child of that section. Renaming either segment
        /// changes which setting is read, so existing settings files would have to change to match.
        /// </summary>
        public static readonly string DataExtraction_ConnectionString = "DataExtraction:ConnectionString";

        /// <summary>
        /// 附件存储类型。
        /// </summary>
        public static readonly string Storage_StorageType = "Storage:StorageType";

        /// <summary>
        /// 附件存储连接字符串。
        /// </summary>
        public static readonly string Storage_ConnectionString = "Storage:ConnectionString";

        #endregion

        #region 附件去重缓存配置

        /// <summary>
        /// 是否启用附件去重缓存。
        /// </summary>
        public static readonly string AttachmentCache_Enabled = "Cache:AttachmentCache:Enabled";

        /// <summary>
        /// 附件去重缓存大小。
        /// </summary>
        public static readonly string AttachmentCache_Size = "Cache:AttachmentCache:Size";

        /// <summary>
        /// 附件去重缓存失效时间，单位秒。
        /// </summary>
        public static readonly string AttachmentCache_Expiration = "Cache:AttachmentCache:Expiration";

        #endregion

        #region 文档动态版本缓存配置

        /// <summary>
        /// 是否启用动态版本缓存。
        /// </summary>
        public static readonly string DocumentRecordCache_Enabled = "Cache:DocumentRecordCache:Enabled";

        /// <summary>
        /// 动态版本刷新间隔，单位秒。
        /// </summary>
        public static readonly string DocumentRecordCache_Expiration = "Cache:DocumentRecordCache:Expiration";

        /// <summary>
        /// 动态版本缓存大小。
        /// </summary>
        public static readonly string DocumentRecordCache_Size = "Cache:DocumentRecordCache:Size";

        #endregion

        #region Redis缓存配置

        /// <summary>
        /// 是否要支持多台服务器负载。Redis缓存模式。
        /// </summary>
        public static readonly string EnableMultipleServers = "EnableMultipleServers";

        /// <summary>
        /// 数据库缓存模式。
        /// </summary>
        public static readonly string DistributedDatabaseCache_Mode = "Cache:DistributedDatabaseCache:Mode";

        /// <summary>
        /// 过期项目删除间隔，单位秒。
        /// </summary>
        public static readonly string DistributedDatabaseCache_ExpiredItemsDeletionInterval = "Cache:DistributedDatabaseCache:ExpiredItemsDeletionInterval";

        /// <summary>
        /// 默认的滑动过期间隔，单位分钟。
        /// </summary>
        public static readonly string DistributedDatabaseCache_DefaultSlidingExpiration = "Cache:DistributedDatabaseCache:DefaultSlidingExpiration";

        /// <summary>
        /// 是否启用每次访问会在滑动到过期时间。（用于自动续期）
        /// </summary>
        public static readonly string DistributedDatabaseCache_EnableAutoSliding = "Cache:DistributedDatabaseCache:EnableAutoSliding";

        /// <summary>
        /// This key and InstanceName below form the two children of the
        /// Cache:DistributedMemoryCache section, and the enclosing region places them with the
        /// Redis settings. Only the key path is defined here; how its value is parsed is left to
        /// the code that reads it.
        /// </summary>
        public static readonly string DistributedMemoryCache_ConfigString = "Cache:DistributedMemoryCache:ConfigString";

        /// <summary>
        /// Redis缓存标识。
        /// </summary>
        public static readonly string DistributedMemoryCache_InstanceName = "Cache:DistributedMemoryCache:InstanceName";

        #endregion

        #region 文化信息配置

        /// <summary>
        /// 默认文化信息。
        /// </summary>
        public static readonly string server_DefaultCulture = "server:DefaultCulture";

        /// <summary>
        /// 应用支持的所有文化信息。
        /// </summary>
        public static readonly string server_SupportedCultures = "server:SupportedCultures";

        #endregion

        /// <summary>
        /// 是否允许用户修改个人头像、签名、邮箱等信息。
        /// </summary>
        public static readonly string portal_portal_AllowEditPersonalInformation = "portal:portal:AllowEditPersonalInformation";

        /// <summary>
        /// 认证服务地址。
        /// </summary>
        public static readonly string IDENTSERVER_URL = "IDENTSERVER_URL";

        /// <summary>
        /// 与IDENTSERVER_URL相同作用。
        /// </summary>
        public static readonly string IdentityServer_Url = "IdentityServer:Url";

        /// <summary>
        /// 开启文档草稿功能。
        /// </summary>
        public static readonly string EnableDocumentDraft = "portal:portal:EnableDocumentDraft";

        #region 文档回收站

        /// <summary>
        /// 开启文档回收站功能。
        /// </summary>
        public static readonly string SoftDelete_Enable = "SoftDelete:EnableSoftDelete";

        /// <summary>
        /// 回收站文档保留的时长。
        /// </summary>
        public static readonly string SoftDelete_RetentionTime = "SoftDelete:RetentionTime";

        #endregion
    }
}
