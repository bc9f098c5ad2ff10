/*
 * Runs as a background loop that calls UserTemplates.RemoveExpired immediately on start and then
 * every four hours.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class UserTemplatesCleanupService : BackgroundService
    {
        /// <summary>
        /// The same four hours serves both as the period passed to RemoveExpired and as the pause
        /// between passes.
        /// </summary>
        private readonly TimeSpan _interval = TimeSpan.FromHours(4.0);
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    UserTemplates.RemoveExpired(_interval);
                }
                catch (Exception)
                {
                    // Keep the loop running; the next cycle tries again.
                }
                finally
                {
                    // The wait sits in finally, so it follows failed passes too; the stop token is
                    // checked only at the top of each pass.
                    await Task.Delay(_interval);
                }
            }
        }
    }
}
