/*
 * Asynchronous source of a UserInfo wrapped in an Envelope.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IScopedResourceProvider
    {
        Task<Envelope<Storage.UserInfo>> GetUserInfoAsync();
    }
}
