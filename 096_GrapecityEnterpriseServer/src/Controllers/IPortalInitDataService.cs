/*
 * Supplies portal startup data asynchronously, varying by whether it is for the admin portal.
 */
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Controllers
{
    public interface IPortalInitDataService
    {
        Task<PortalInitData> GetInitDataAsync(bool isAdminPortal);
    }
}
