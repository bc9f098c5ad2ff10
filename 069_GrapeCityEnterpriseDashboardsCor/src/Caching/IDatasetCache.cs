namespace GrapeCity.Enterprise.Dashboards.Core.Caching
{
    /// <summary>
    /// A cache whose entries are dropped together per dataset and tenant.
    /// </summary>
    public interface IDatasetCache
    {
        T GetAsset<T>(dynamic key);

        void SetAsset<T>(T asset, dynamic key, string datasetId, string tenantId);
    }
}
