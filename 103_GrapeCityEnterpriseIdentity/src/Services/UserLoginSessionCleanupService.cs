/*
 * Runs as a hosted background loop that calls UserLoginSessions.RemoveExpired with a
 * fifteen-minute expiration period. The first call happens on start, and later calls follow every
 * five hours.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using GrapeCity.Enterprise.Identity.Global;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class UserLoginSessionCleanupService : BackgroundService
    {
        private readonly TimeSpan _expirationPeriod = TimeSpan.FromMinutes(15.0);
        private readonly TimeSpan _cleanupInterval = TimeSpan.FromHours(5.0);

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    UserLoginSessions.RemoveExpired(_expirationPeriod);
                }
                catch (Exception)
                {
                    // A failed purge is retried on the next cycle.
                }
                finally
                {
                    // The delay sits in finally, so a pass that throws still waits the full
                    // interval; cancellation is checked only before each pass.
                    await Task.Delay(_cleanupInterval);
                }
            }
        }
    }
}
