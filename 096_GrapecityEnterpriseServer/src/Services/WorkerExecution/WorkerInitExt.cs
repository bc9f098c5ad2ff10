/*
 * Registers the worker queue services. It picks a distributed lock and distributed queue monitor
 * when multiple servers are enabled, and a local queue monitor otherwise. StartWorkersMonitor
 * starts a background loop. After half a second, it removes every ten seconds any worker not seen
 * for 60 seconds.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
  public static class WorkerInitExt
  {
    public static IServiceCollection AddWorkerQueueServices(this IServiceCollection services, IConfiguration configuration)
    {
      services.AddWorkerServices();
      services.AddSingleton<IWorkerRegistry, WorkerRegistry>();
      // A missing or unparsable setting counts as false.
      if (Boolean.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var ret) && ret)
      {
        services.AddSingleton<IDistributedCacheLock, DistributedCacheLock>();
        services.AddSingleton<IQueueMonitorService, DistributedQueueMonitorService>();
      }
      else
      {
        services.AddSingleton<IQueueMonitorService, QueueMonitorService>();
      }
      return services;
    }

    public static Task StartWorkersMonitor(ILoggerFactory factory, IWorkerRegistry registry, CancellationToken token)
    {
      var _logger = factory.CreateLogger("worker-monitor");
      // the following code makes sure the server becomes aware of a dead worker, removing it from its registry
      return Task.Run(async () =>
      {
        token.ThrowIfCancellationRequested();
        await Task.Delay(500, token);
        _logger.LogInformation("Started worker registry monitor.");
        while (true)
        {
          token.ThrowIfCancellationRequested();
          // ToArray takes a snapshot before Leave changes the registry.
          foreach (var deadWorkerUri in registry.GetWorkers()
            .Where(w => w.LastSeen < DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(60))).Select(w => w.Url).ToArray())
          {
            registry.Leave(deadWorkerUri);
            _logger.LogWarning("Removed {@deadWorkerUri} worker as it didn't responded in 60 seconds.", deadWorkerUri);
          }
          // This delay ignores the token. Cancellation is noticed at the next loop check, up to
          // ten seconds later.
          await Task.Delay(10000);
        }
      });
    }

    public static Task StartWorkersMonitor(IServiceProvider services, CancellationToken token)
    {
      // Resolves the logger factory and the registry from the provider, then starts the same loop.
      return StartWorkersMonitor(services.GetService<ILoggerFactory>(), services.GetService<IWorkerRegistry>(), token);
    }
  }
}
