/*
 * Runs a background loop that purges expired audit log entries once a day until the host begins
 * stopping. The constructor starts the loop without awaiting it, so creating the service is enough
 * to trigger the first purge. The ApplicationStopping token both ends the while condition and cuts
 * the 24-hour wait short.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using Task  = System.Threading.Tasks.Task;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal class AuditLogClockService
    {
        private readonly ILogger _logger;
        private readonly IConfiguration _configuration;
        private readonly CancellationToken _cancellationToken;

        public AuditLogClockService(ILogger<AuditLogClockService> logger, IConfiguration configuration, IHostApplicationLifetime hostApplicationLifetime)
        {
            _logger = logger;
            _configuration = configuration;
            _cancellationToken = hostApplicationLifetime.ApplicationStopping;
            var clockTask = ClockTask();
        }

        private async Task ClockTask()
        {
            // When stopping is signalled during the wait, Task.Delay throws, the catch logs it,
            // and this check then ends the loop.
            while (!_cancellationToken.IsCancellationRequested)
            {
                try
                {
                    AuditLogUtil.DeleteExpiredLog(_configuration, _logger);
                    await Task.Delay(TimeSpan.FromHours(24), _cancellationToken);
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Delete expired log failed");
                }
            }
        }
    }
}
