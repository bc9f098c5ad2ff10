/*
 * Stores a data stream with a description and an expiration policy and returns an id. That id is
 * later used to read the file or its description, change its policy, or remove it.
 */
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    public interface ILocalStoreService
    {
        Task<string> DeployAsync(Stream data, StoreDataDescription dataDescription, StoreExpirationPolicy expirationPolicy);

        Stream? GetFile(string id);

        bool RemoveFile(string id);

        bool UpdateExpirationPolicy(string id,StoreExpirationPolicy expirationPolicy);

        StoreDataDescription? GetFileDescription(string id);
    }
}
