namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory 扩展
    /// </summary>
    public interface IExtendedStorageSessionFactory01142022
    {
        /// <summary>
        /// 软删除触发器即时配置
        /// </summary>
        public ISoftDeletionTriggerRuntimeConfig SoftDeletionTriggerConfig { get; }
    }
}
