namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory 扩展
    /// </summary>
    public interface IExtendedStorageSessionFactory12012021
    {
        /// <summary>
        /// 维护模式控制
        /// </summary>
        public IMaintenanceControl MaintenanceControl { get; }
    }
}
