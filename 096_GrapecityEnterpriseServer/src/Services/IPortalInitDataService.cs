/*
 * Contract for fetching portal start-up data, for the admin portal or the regular one.
 */
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IPortalInitDataService
    {
        Task<PortalInitData> GetInitDataAsync(bool isAdminPortal, bool matchCyravexVersion);
    }
}
