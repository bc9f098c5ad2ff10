/*
 * Runs a background loop that clears expired grants every four hours until cancellation. Each pass
 * opens a new DI scope, resolves ISDbContext, marks expired grants for removal, and saves only
 * when something was removed. Any exception in a pass is swallowed, and the delay still follows
 * it.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class TokenCleanupService : BackgroundService
    {
        private readonly IServiceProvider _services;
        private readonly TimeSpan _interval = TimeSpan.FromHours(4);
        // clear records after 15 days
        private readonly TimeSpan _externalUserTokenExpiration = TimeSpan.FromDays(15);

        public TokenCleanupService(IServiceProvider services)
        {
            _services = services;
        }

        private bool CleanupExpiredGrantsAsync(ISDbContext dbContext)
        {          
            var now = DateTime.UtcNow;

            // Grants without an expiration never match. For example, an expiration one second
            // before now is removed.
            var grantsCleanup = dbContext.Grants.Where(g => g.Expiration.HasValue && g.Expiration.Value < now);

            // The returned bool tells the caller whether SaveChangesAsync is needed.
            if (grantsCleanup.Any())
            {
                dbContext.Grants.RemoveRange(grantsCleanup);
                return true;
            }

            return false;
        }

        private bool CleanupExpiredExternalUserTokensAsync(ISDbContext dbContext)
        {
            var tokens = dbContext.ExternalUserTokens.Where(t => DateTime.UtcNow - t.CreateTime > _externalUserTokenExpiration);
            if (tokens.Any())
            {
                dbContext.ExternalUserTokens.RemoveRange(tokens);
                return true;
            }

            return false;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    try
                    {
                        // A fresh scope per pass gives a new context, since this long-lived
                        // service cannot hold a scoped one.
                        using (var scope = _services.CreateScope())
                        using (var dbContext = scope.ServiceProvider.GetRequiredService<ISDbContext>())
                        {
                            if (CleanupExpiredGrantsAsync(dbContext))
                            {
                                await dbContext.SaveChangesAsync();
                            }
                        }
                    }
                    catch { }
                }
                finally
                {
                    // Being in finally, the four-hour wait follows every pass, failed or not.
                    // Cancellation is checked only when the loop restarts.
                    await Task.Delay(_interval);
                }
            }
        }

    }
}
