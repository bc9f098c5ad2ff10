/*
 * Contract for an asynchronous read of license status as a map from string keys to integer counts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belrovan.Server.License
{
    public interface ILicenseStatusService
    {
        Task<Dictionary<string, int>> GetLicenseStatusAsync();
    }
}
