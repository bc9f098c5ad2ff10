namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory 扩展
    /// </summary>
    public interface IExtendedStorageSessionFactory10262021
    {
        /// <summary>
        /// 版本更新配置
        /// </summary>
        public IVersionUpdateConfig VersionUpdateConfig { get; }
    }
}
