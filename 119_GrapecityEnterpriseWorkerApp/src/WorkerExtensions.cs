using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Grapecity.Enterprise.WorkerApp
{
    public static class WorkerExtensions
    {
        /// <summary>
        /// What both the server and the workers use: the per-request token cache and the backend
        /// server client.
        /// </summary>
        public static IServiceCollection AddWorkerServices(this IServiceCollection services)
        {
            services.AddHttpClient(BackendServer.HttpClientName, client => client.Timeout = Timeout.InfiniteTimeSpan);
            services.AddScoped<ITokenCache, TokenCache>();
            services.AddScoped<IBackendServer, BackendServer>();
            return services;
        }

        /// <summary>
        /// A worker program's services: AddWorkerServices plus the registration with the server.
        /// </summary>
        public static IServiceCollection AddWorkerAppServices(this IServiceCollection services)
        {
            services.AddWorkerServices();
            services.AddSingleton<WorkerImpl>();
            return services;
        }

        /// <summary>
        /// Keeps the request's bearer header in the scope's ITokenCache, so calls to the server are
        /// made as the caller.
        /// </summary>
        public static IApplicationBuilder UseWorkerTokenCache(this IApplicationBuilder app)
        {
            return app.Use(async (context, next) =>
            {
                string authorization = context.Request.Headers["Authorization"];
                if (!string.IsNullOrEmpty(authorization) && authorization.StartsWith("Bearer ", StringComparison.Ordinal))
                {
                    context.RequestServices.GetService<ITokenCache>()?.SetToken(authorization);
                }
                await next();
            });
        }

        /// <summary>
        /// Starts the host, registers it with the server for the given specializations and keeps it
        /// registered until the token is cancelled or the host stops; then leaves and stops the host.
        /// </summary>
        public static async Task RunWorker(this IWebHost host, IEnumerable<string> specializations, CancellationToken token)
        {
            await host.StartAsync(token);
            var lifetime = host.Services.GetRequiredService<IHostApplicationLifetime>();
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(token, lifetime.ApplicationStopping);
            // A service stop (SIGTERM) ends the worker as Ctrl+C ends WebHost.Run; since .NET 10 the
            // runtime no longer exits on it by itself.
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Cancel(); });
            try
            {
                var workerUrl = WorkerImpl.GetWorkerUrl(host.ServerFeatures.Get<IServerAddressesFeature>()?.Addresses);
                await host.Services.GetRequiredService<WorkerImpl>().RunAsync(workerUrl, specializations, stop.Token);
            }
            finally
            {
                await host.StopAsync();
            }
        }
    }
}
