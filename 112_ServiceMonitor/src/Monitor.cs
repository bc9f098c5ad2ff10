/*
 * Keeps the monitor's table of running child services and starts or stops them as a group or one
 * at a time. Services maps each service name to the ControledService wrapping its process.
 * StartAllServices fills it in dependency order, StartService replaces one entry, and StopService
 * and StopAllServices remove entries once their Stop call reports success. IsStopping is shared
 * state: StopAllServices sets it, and StartAllServices checks it to abandon its start passes.
 * Dependency matching compares names through NameConvert, so case, spaces and underscores are
 * ignored there, while the TryGetValue lookups in StartService and GetService need the exact key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using App.Metrics.Timer;
using ConfigMigration.Configuration;
using SharedMessages.Actors.SerializationData;
using ExtendedXmlSerializer.Configuration;
using Hardware.Info;
using Akka.Cluster;
using ExtendedXmlSerializer.ExtensionModel;
using ExtendedXmlSerializer.ExtensionModel.Xml;
using Log = Serilog.Log;
using ServiceMonitor.Utils;
using ConfigMigration.Configuration.V60;

using ConfigManager = ServiceMonitor.Utils.ConfigManager;

namespace ServiceMonitor
{
    internal static class Monitor
    {

        public static string EnvironmentName { get; set; }

        /// <summary>
        /// Entries are added only after a successful Start. StopService and StopAllServices remove
        /// an entry only when its Stop returns true, so an entry can stay after a failed stop.
        /// </summary>
        public static ConcurrentDictionary<string, ControledService> Services { get; } = new ConcurrentDictionary<string, ControledService>();

        /// <summary>
        /// This property should be always use for setting since it effect parallel processes.
        /// </summary>
        public static bool IsStopping
        {
            get => _isStopping;
            set
            {
                // Only writes take the lock; reads go straight to the field. Nothing in this class
                // sets the flag back to false once StopAllServices has set it.
                lock (_isStopingLockObj)
                    _isStopping = value;
            }
        }
        private static bool _isStopping = false;
        private static object _isStopingLockObj = new object();


        #region Start / stop

        /// <summary>
        /// Runs all known non running services.
        /// </summary>
        public static bool StartAllServices(List<Service> serviceList, out string error, CancellationToken token)
        {
            error = null;

            Log.Information("------------------------------ START ALL SERVICES ------------------------------");
            // Counts failed Start calls per service name; any counter reaching 100 ends the loop
            // below.
            Dictionary<string, int> serviceStartRetryCount = new();

            //Wait until all services are running
            while (serviceList.Count > Services.Count && (!serviceStartRetryCount.Values.Any() || serviceStartRetryCount.Values.Max() < 100))
            {
                // The loop ends when Services holds as many entries as the list, when any one
                // service has failed 100 starts, when IsStopping is set, or through an
                // OperationCanceledException from the token. With one pass per second, a service
                // that fails on every pass ends the loop after about 100 passes.
                if (IsStopping) break;
                token.ThrowIfCancellationRequested();
                foreach (var service in serviceList)
                {
                    if (IsStopping) break;
                    // Only dependencies that name an enabled service in the same list count;
                    // dependencies on missing or disabled services are ignored. A service with no
                    // DependsOn skips the check entirely.
                    var dependants = service.DependsOn?.Where(d => !string.IsNullOrEmpty(d) && serviceList.Where(s => s.Name == d && s.Disabled == false).Any()).ToList();
                    if (dependants != null)
                    {
                        // A dependency is met only when its ControledService reports
                        // ServiceStatus.Start. Names are compared after NameConvert, so
                        // 'Data_Service' matches 'data service'. A service with unmet dependencies
                        // waits for a later pass.
                        var startedServices = Services.Values.Where(s => s.Status == ServiceStatus.Start).Select(s => s.Config.Name.NameConvert());

                        if (!dependants.All(s => startedServices.Contains(s.NameConvert())))
                            continue;
                    }

                    // A service is started when it has no entry, its entry has no process, or its
                    // status is Dead; a live entry is left alone.
                    if (!Services.TryGetValue(service.Name, out var controledService) || controledService == null || controledService.Process == null || controledService.Status == ServiceStatus.Dead)
                    {
                        // Start returns null on failure, and the failure is then counted instead
                        // of stored.
                        controledService = new ControledService(new ServiceMonitor.Utils.ServiceProcessStartInfo(service, ConfigManager.ServicesConfig)).Start();
                        if (controledService != null)
                            Services[service.Name] = controledService;
                        else if (serviceStartRetryCount.ContainsKey(service.Name))
                            serviceStartRetryCount[service.Name] += 1;
                        else
                            serviceStartRetryCount.Add(service.Name, 1);
                    }
                }
                // Waits a second between passes so dependencies have time to reach the Start
                // status.
                Thread.Sleep(1000);
            }

            // Only the retry limit produces an error; leaving the loop because IsStopping is set
            // still returns true.
            if (serviceList.Count > Services.Count && serviceStartRetryCount.Values.Any() && serviceStartRetryCount.Values.Max() >= 100)
            {
                error = "Not all services could be started.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops all known running services.
        /// </summary>
        public static void StopAllServices()
        {
            // Set first so that a concurrent StartAllServices stops launching services.
            IsStopping = true;
            Log.Information("------------------------------ STOP ALL SERVICES ------------------------------");

            //Kill running processes.
            var retryCount = 0;
            // Runs at most 10 rounds. Services whose Stop returns false stay in Services and are
            // retried, and any still there after the tenth round remain in the table.
            while (Services.Any() && retryCount++ < 10)
            {
                // Background tasks of every service are cancelled before any process is stopped.
                Parallel.ForEach(Services, s => { s.Value.CancelAllBackgroundTasks(); });
                // Keys are copied so that entries can be removed while iterating.
                var serviceNames = Services.Keys.ToList();
                foreach (var serviceName in serviceNames)
                {
                    if (Services.TryGetValue(serviceName, out var service) && service != null && service.Stop())
                    {
                        Services.TryRemove(serviceName, out _);
                    }
                }
            }

            Log.Information("------------------------------ STOP ALL SERVICES FINISHED ------------------------------");
        }

        public static void StopService(string serviceName, CancellationToken token)
        {
            Log.Information($"------------------------------ STOP {serviceName} SERVICES ------------------------------");

            int retryCount = 0;
            // The name is matched against the keys ignoring case. Rounds continue until Services
            // is empty, 10 rounds have run or the token is cancelled; after a successful removal,
            // the remaining rounds find no match.
            while (Services.Any() && retryCount++ < 10 && !token.IsCancellationRequested)
            {
                var serviceNames = Services.Keys.ToList();
                foreach (var serviceNmTemp in serviceNames)
                {
                    if (serviceNmTemp.Equals(serviceName, StringComparison.OrdinalIgnoreCase))
                    {
                        var gotService = Services.TryGetValue(serviceNmTemp, out var service);
                        // This marks the stop as manual, which keeps this service out of automatic
                        // restarts.
                        if (gotService && service != null) service.IsManuallyStopped = true;
                        if (gotService && service != null && service.Stop())
                        {
                            Services.TryRemove(serviceNmTemp, out _);
                        }
                    }
                }
            }

            Log.Information($"------------------------------ STOP {serviceName} SERVICES FINISHED ------------------------------");
        }


        /// <summary>
        /// Starts a single service and terminates any actively running process of this service.
        /// </summary>
        public static bool StartService(string serviceName, out string error)
        {
            error = null;
            // GetService uses the exact key, so the old entry is found only if serviceName matches
            // its case.
            var oldService = GetService(serviceName);
            if (oldService != null)
            {
                // The old entry is removed even when Stop(false) reports failure.
                oldService.Stop(false);
                Services.TryRemove(serviceName, out _);
            }

            // A null result is treated as an unknown service. The new entry is stored under the
            // configured Name, not under the argument.
            var serviceConfig = ConfigManager.ServicesConfig.Services[serviceName];
            if (serviceConfig != null)
            {
                var service = new ControledService(new ServiceMonitor.Utils.ServiceProcessStartInfo(serviceConfig, ConfigManager.ServicesConfig)).Start();
                if (service != null)
                {
                    Services[serviceConfig.Name] = service;
                    return true;
                }

                // A failed Start returns false with error left null.
                return false;
            }
            else
            {
                error = $"Service '{serviceName}' not found.";
                return false;
            }
        }

        /// <summary>
        /// Normalises a name for comparison: 'Data_Service 1' becomes 'dataservice1'.
        /// </summary>
        private static string NameConvert(this string name)
        {
            return name.ToLower().Replace(" ", "").Replace("_", "");
        }

        #endregion

        /// <summary>
        /// Returns null when there is no entry for the exact name.
        /// </summary>
        public static ControledService GetService(string serviceName)
        {
            if (Services.TryGetValue(serviceName, out var service))
                return service;
            return null;
        }


    }
}
