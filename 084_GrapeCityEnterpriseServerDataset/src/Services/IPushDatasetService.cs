/*
 * Declares push dataset document operations through a storage session. Get returns a model, add
 * returns the new id, update returns the stored envelope, and delete takes an id.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public interface IPushDatasetService
    {
        Task<PushDatasetModel> GetPushDatasetAsync(IStorageSession session, string id);

        Task<string> AddDatasetAsync(IStorageSession session, AddPushDatasetRequestModel model);

        Task<Envelope<Grapecity.Enterprise.Server.Storage.Document>> UpdateDatasetAsync(IStorageSession session, UpdatePushDatasetRequestModel model);

        Task DeleteDatasetAsync(IStorageSession session, string datasetId);
    }
}
