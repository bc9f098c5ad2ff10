using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Per-request resources read once and shared by the services of the request: the signed-in
    /// user's stored user info.
    /// </summary>
    public class ScopedResourceProvider : IScopedResourceProvider
    {
        private readonly IStorageSession _storageSession;
        private Task<Envelope<Storage.UserInfo>> _userInfo;

        public ScopedResourceProvider(IStorageSession storageSession)
        {
            _storageSession = storageSession;
        }

        public Task<Envelope<Storage.UserInfo>> GetUserInfoAsync()
        {
            return _userInfo ??= UserType.GetUserInfoAsync(_storageSession);
        }
    }
}
