using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Belrovan.Server.License
{
    /// <summary>
    /// The licensed concurrent-user counts per module, as the in-process identity service's
    /// licence reports them (the same summary its api/v1/license/summarised endpoint gives). Null
    /// while no licence information can be read, so the concurrency limits keep their values.
    /// </summary>
    public class LicenseStatusService : ILicenseStatusService
    {
        private static readonly string[] Modules = { "Report", "Dashboard", "DataMonitoring" };

        private readonly IServiceProvider _serviceProvider;

        public LicenseStatusService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public Task<Dictionary<string, int>> GetLicenseStatusAsync()
        {
            using var scope = _serviceProvider.CreateScope();
            var licenseInfoService = scope.ServiceProvider.GetService<GrapeCity.Enterprise.Identity.Services.License.ILicenseInfoService>();
            var summary = licenseInfoService?.GetSummarizedLicenseInfo(out _);
            return Task.FromResult(summary?
                .Where(s => Modules.Contains(s.Key))
                .ToDictionary(s => s.Key, s => s.Value));
        }
    }
}
