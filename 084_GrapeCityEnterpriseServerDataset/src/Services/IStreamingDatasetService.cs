using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Streaming datasets keep their rows in a memory database reached through
    /// IDatabaseOperationService.
    /// </summary>
    public interface IStreamingDatasetService
    {
        Task<StreamingDatasetModel> GetStreamingDatasetAsync(IStorageSession session, string id);

        /// <summary>
        /// add streamingDataset
        /// </summary>
        /// <param name="specifiedNewDatasetId">
        /// Indicates the Id to be used for the newly created document. If specifiedNewDatasetId is not specified, the backend system will generate a random Id.
        /// </param>
        Task<string> AddDatasetAsync(IStorageSession session, AddStreamingDatasetRequestModel model, string specifiedNewDatasetId = null);

        /// <summary>
        /// Returns the updated document envelope.
        /// </summary>
        Task<Envelope<Grapecity.Enterprise.Server.Storage.Document>> UpdateDatasetAsync(IStorageSession session, UpdateStreamingDatasetRequestModel model);

        /// <summary>
        /// get streaming dataset Data
        /// </summary>
        Task<(List<IEnumerable<object>> data, List<ColDefinition> colDefinition)> GetAllStreamingDatasetDataAsync(string datasetId, StreamingDatasetModel streamingDatasetModel, IDatabaseOperationService databaseOperationService, int rowCount = -1);
    }
}
