using System.Threading.Tasks;
using GrapeCity.Enterprise.Dashboards.Core.Aggregation;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Dataset.Facade;

namespace GrapeCity.Enterprise.Dashboards.Core.Caching
{
    public interface IDatasetCachingService
    {
        DataColumn GetDataColumn(string datasetId, string tenantId, string columnId, SubColumnTypes subColulmnType = SubColumnTypes.None);

        Task<DfDataset> GetDatasetAsync(string datasetId, string tenantId);

        IUserContextFilterFactory GetUserContextFilterFactory(string datasetId, string tenantId);

        void SetDataColumn(DataColumn column, string datasetId, string tenantId, string columnId, SubColumnTypes subColulmnType = SubColumnTypes.None);

        dynamic GetAsset(string datasetId, string tenantId, string assetId);

        void SetAsset(string datasetId, string tenantId, string assetId, dynamic asset);
    }
}
