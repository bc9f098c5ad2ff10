/*
 * Starts the monitor as a generic host that can run as a Windows service. Main first resolves the
 * environment name, which also moves the working directory to the assembly folder. It then builds
 * the Serilog logger from appsettings, moves a legacy nodes.json into conf and migrates the
 * configuration file to version "6.0". Only if migration succeeds does RunHost register the
 * services, the Akka background service and, when enabled, the metrics collector, then block in
 * Run.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Core;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Hosting;
using ServiceMonitor.Actors;
using ConfigMigration;
using Serilog.Extensions;
using App.Metrics;
using App.Metrics.AspNetCore;
using Serilog.Formatting.Json;
using Microsoft.Extensions.DependencyInjection;
using Akka.Actor;
using System.IO;
using System.Diagnostics;
using App.Metrics.Infrastructure;
using ServiceMonitor.Services;
using ServiceMonitor.Utils;
using System.Threading;
using ServiceMonitor.delegates;
using Microsoft.Extensions.Hosting.Internal;

namespace ServiceMonitor
{
    public static class Program
    {
        /// <summary>
        /// https://stackoverflow.com/questions/39281856/what-is-the-difference-between-window-os-service-and-winservice-in-net-core
        /// </summary>
        public static void Main(string[] args)
        {
            // Must run first: it sets the current directory that the relative nodes.json and conf
            // paths below depend on, and its result picks the environment settings file
            // CreateLogger loads.
            string env = GetEnvName(args);
            CreateLogger(args, env);
            Monitor.EnvironmentName = env;
            string nodesJsonPath = System.IO.Path.Combine("conf", "nodes.json");
            // The move happens only when the root file exists and no conf copy does; File.Move
            // needs the conf directory to exist.
            if (File.Exists("nodes.json") && !File.Exists(nodesJsonPath))
            {
                File.Move("nodes.json", nodesJsonPath);
            }

            string filePath = ConfigManager.GetCyravexConfPath();
            bool mig = MigrateConfiguration(filePath, "6.0");
            // On failure the host never starts; MigrateConfiguration has already logged the
            // reason.
            if (!mig)
            {
                Serilog.Log.Information("Migrate configuration failed.");
                return;
            }

            RunHost(args);
               
        }

        public static void RunHost(string[] args)
        {
            // The content root comes from the running process's executable path, not from the
            // assembly location used by GetCurrentPath.
            var processPath = Process.GetCurrentProcess().MainModule.FileName;
            var dir = Path.GetDirectoryName(processPath);

            bool enableMetircs = ConfigManager.ServicesConfig.Metrics.EnableCollector.Value;

            var host = Host.CreateDefaultBuilder(args)
               .UseWindowsService()
                .UseContentRoot(dir)
                .UseSerilog()
                .ConfigureServices((hostContext, services) =>
                {
                    services.AddSingleton<IAKKAService, AkkaBackgroundService>();
                    services.AddSingleton<INodeDao, DefaultNodeDao_JsonImpl>();
                    
                    services.AddSingleton<JsonInitialization>();
                    services.AddSingleton<ZipTempCleaner>();
                    // The delegate resolves IAKKAService when it is invoked, not when it is
                    // registered, then awaits RestartAkka with the given flag and token.
                    services.AddSingleton<RestartActorSystem>(serviceProvider =>
                    {
                        async Task restart(bool restartAllServices, CancellationToken cancellationToken)
                        {
                            IAKKAService akkaService = serviceProvider.GetRequiredService<IAKKAService>();
                            await akkaService.RestartAkka(restartAllServices, cancellationToken);
                        }
                        return restart;
                    });
                    services.AddSingleton<IDBHelper, DefaultDBHelper>();
                    // Resolving through IAKKAService makes the hosted service the same singleton
                    // instance that other services receive; the cast requires that registration to
                    // be an AkkaBackgroundService.
                    services.AddHostedService(d => d.GetRequiredService<IAKKAService>() as AkkaBackgroundService);
                });

            if (enableMetircs)
            {
                host = RegisterMetrics(host);
            }

            host.Build().Run();
        }

       

        private static string GetCurrentPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Reads configuration without an environment file, because that file's name depends on the
        /// value being read; if the key is absent everywhere, Production is used.
        /// </summary>
        private static string GetEnvName(string[] args)
        {
            Directory.SetCurrentDirectory(GetCurrentPath());
            IConfiguration configuration = GetConfiguration(args);
            string env = configuration["ASPNETCORE_ENVIRONMENT"] ?? "Production";
            return env;
        }

        /// <summary>
        /// appsettings.json is required and throws if missing, while the environment file is
        /// optional; later sources override earlier ones, so command-line arguments win over
        /// environment variables, which win over the JSON files.
        /// </summary>
        private static IConfiguration GetConfiguration(string[] args, string env = "")
        {
            IConfigurationBuilder configurationBuilder = new ConfigurationBuilder()
              .SetBasePath(GetCurrentPath())
              .AddJsonFile("appsettings.json", optional: false);
            if (!string.IsNullOrEmpty(env))
            {
                configurationBuilder = configurationBuilder.AddJsonFile($"appsettings.{env}.json", optional: true);
            }
            var configuration = configurationBuilder.AddEnvironmentVariables()
               .AddCommandLine(args)
               .Build();
            return configuration;
        }

        private static void CreateLogger(string[] args, string env)
        {
            var configuration = GetConfiguration(args, env);
            Log.Logger = new LoggerConfiguration()
                .ReadFrom.Configuration(configuration)
                .CreateLogger();
        }

        /// <summary>
        /// Any exception from the migrator is logged and turned into false, so the caller sees only
        /// success or failure.
        /// </summary>
        private static bool MigrateConfiguration(string filePath, string targetVersion)
        {
            try
            {
                var cfgMigrator = new ConfigMigrator(filePath, targetVersion);
                cfgMigrator.Migrate();

                return true;
            }
            catch (Exception err)
            {
                Log.Error(err, $"Migrate configuration file failed, error message: {err.Message}");
                return false;
            }
        }
        

        /// <summary>
        /// Adds App.Metrics with platform and machine-name tags on every metric, plus the SQLite
        /// storage service and the collector hosted service; this ConfigureServices call adds to
        /// the earlier registrations rather than replacing them.
        /// </summary>
        private static IHostBuilder RegisterMetrics(IHostBuilder host)
        {
            var metrics = new MetricsBuilder()
                .Configuration.Configure(options =>
                {
                    options.WithGlobalTags((tags, envInfo) =>
                    {
                        tags.Add("OperationPlatform", envInfo.OperatingSystemPlatform);
                        tags.Add("MachineName", envInfo.MachineName);
                    });
                    options.DefaultContextLabel = "servicesMetrics";
                })
                .Build();
            host = host.ConfigureMetrics(metrics)
                .UseMetrics()
                .ConfigureServices((hostContext, services) =>
                {
                    services.AddSingleton<IMetricsStorageService, SqliteMetricsStorageService>();
                    services.AddHostedService<MetricsCollectorHostedService>();
                });
            return host;
        }
    }
}
