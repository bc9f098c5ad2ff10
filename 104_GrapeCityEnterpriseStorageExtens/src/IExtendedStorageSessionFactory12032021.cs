namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory 扩展
    /// </summary>
    public interface IExtendedStorageSessionFactory12032021
    {
        /// <summary>
        /// 直接执行SQL脚本的入口
        /// </summary>
        public IRawSQLFacade RawSQLFacade { get; }
    }
}
