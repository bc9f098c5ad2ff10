/*
 * Declares the client storage contract, keyed by string, mapping stored ClientModel rows to
 * ClientBizModel. It adds enable toggling, lookup by name, secret updates, and adding or updating
 * a client from the business model.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IClientManagementService:
        IModelManagementService<string, ClientModel, ClientBizModel>
    {
        Task EnableAsync(string id, bool enable);

        Task<ClientBizModel> FindByNameAsync(string name);

        Task<string> UpdateSecretAsync(string id, string secret = null);

        Task<string> AddClientUsingBizModelAsync(ClientBizModel model);
        Task UpdateClientUsingBizModelAsync(ClientModel client, ClientBizModel model);

    }
}
