using ConfigMigration.Configuration.V60;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceMonitor.Utils
{
    public class FixCyravexConfUtils
    {
        public static void FixConf_CreateNewReportWorker(SystemConfig systemConfig, Dictionary<string, object> primaryConf)
        {
            // Each key is a path such as "Services:CotWorker", and Set walks it segment by
            // segment. Keys are applied in dictionary enumeration order, so a later key overwrites
            // anything an earlier overlapping key wrote. A missing dictionary segment throws,
            // while a missing property is skipped.
            foreach (var key in primaryConf.Keys)
            {
                PropertyManager.Set(systemConfig, key, primaryConf[key]);
            }

            // This is an exact ordinal comparison, so a trailing slash or a different case leaves
            // the URL unchanged.
            if (string.Equals(systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl, "http://localhost:51980"))
            {
                systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl = systemConfig.GlobalSettings.IdentityServerUrl;
            }

            //Conf change, values are set on primary and copied to secondaries
            systemConfig.Services.ReportingWorker = new ReportingWorker();
        }

        public static void FixConf_CreateNewCotWorker(SystemConfig systemConfig, Dictionary<string, object> primaryConf)
        {
            foreach (var key in primaryConf.Keys)
            {
                PropertyManager.Set(systemConfig, key, primaryConf[key]);
            }

            if (string.Equals(systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl, "http://localhost:51980"))
            {
                systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl = systemConfig.GlobalSettings.IdentityServerUrl;
            }

            // Requires primaryConf to hold a CotWorker under exactly "Services:CotWorker". A
            // missing key throws KeyNotFoundException and a value of another type throws
            // InvalidCastException.
            var cotWorker = (CotWorker)primaryConf["Services:CotWorker"];

            //Conf change, values are set on primary and copied to secondaries
            var systemCotWorker = new CotWorker();
           
            systemCotWorker.DataSourceProxy.URI = string.IsNullOrEmpty(cotWorker.DataSourceProxy.URI) ? "http://" + systemConfig.Cluster.PrimaryNode.Host + ":51988" : cotWorker.DataSourceProxy.URI;
            // Replacing the whole section discards any other CotWorker values that the copy loop
            // wrote, so they revert to constructor defaults.
            systemConfig.Services.CotWorker = systemCotWorker;
        }

        public static void FixConf_CreateNewDashboardWorker(SystemConfig systemConfig, Dictionary<string, object> primaryConf)
        {
            foreach (var key in primaryConf.Keys)
            {
                PropertyManager.Set(systemConfig, key, primaryConf[key]);
            }

            if (string.Equals(systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl, "http://localhost:51980"))
            {
                systemConfig.GlobalSettings.WorkerBackendConfig.ServerUrl = systemConfig.GlobalSettings.IdentityServerUrl;
            }

            // The dashboard worker section is reset to defaults after the copy, the same way as
            // the reporting worker.
            systemConfig.Services.DashboardWorker = new DashboardWorker();
        }

        public static void FixConf_CreateNewServer(SystemConfig systemConfig, Dictionary<string, object> primaryConf, string secret)
        {
            foreach (var key in primaryConf.Keys)
            {
                PropertyManager.Set(systemConfig, key, primaryConf[key]);
            }

            // When a global scheduler configuration exists, the server-level scheduler
            // configuration copied from the primary is dropped.
            if (systemConfig.GlobalSettings.SchedulerConfig != null)
                systemConfig.Services.Server.SchedulerConfig = null;

            // The cluster host comes from this node's own Cluster.Host and the secret comes from
            // the caller, overriding whatever the primary supplied.
            systemConfig.Services.Server.ServerCluster.Host = systemConfig.Cluster.Host;
            systemConfig.Services.Server.ServerCluster.Secret = secret;

            // Only empty proxy URIs are filled, using the primary node host and fixed ports;
            // non-empty URIs copied from the primary are kept.
            if (string.IsNullOrEmpty(systemConfig.Services.Server.DataSourceProxy.URI))
                systemConfig.Services.Server.DataSourceProxy.URI = "http://" + systemConfig.Cluster.PrimaryNode.Host + ":51988";

            if (string.IsNullOrEmpty(systemConfig.Services.Server.MemoryDBProxy.URI))
                systemConfig.Services.Server.MemoryDBProxy.URI = "http://" + systemConfig.Cluster.PrimaryNode.Host + ":51987";

            // The upload temp directory is always set to this machine's temp path, whatever value
            // was copied.
            systemConfig.Services.Server.Upload.TempDirectory = System.IO.Path.GetTempPath();
        }

        /// <summary>
        /// 当次点的host发生变化，(主动动态修改节点host时触发)
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public static void FixConf_OnSecondaryNode_WhenHostInfoChange(string host, string port)
        {
            // Null or empty arguments leave the current value untouched, so a caller can update
            // only the host or only the port.
            if (!string.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.Port = port;
            }

            if (!string.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.Host = host;
            }
        }

        /// <summary>
        /// 跟随主节点组网成功时触发
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public static void FixConf_OnSecondaryNode_WhenPrimaryInfoChanged(string host, string port)
        {
            // On a secondary node these values describe the primary, so they go to
            // Cluster.PrimaryNode rather than to Cluster itself.
            if (!string.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.PrimaryNode.Port = port;
            }

            if (!string.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.PrimaryNode.Host = host;
            }
        }

        /// <summary>
        /// 主节点通信时设置
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public static void FixConf_OnPrimaryNode_WhenPrimaryInfoChanged(string host, string port)
        {
            // The port is written both to Cluster.Port and to the server's primary-node entry so
            // the two stay equal. The Server section may be absent, in which case only
            // Cluster.Port changes.
            if (!string.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.Port = port;//this one maybe using in server proxy .
                var server = ConfigManager.ServicesConfig.Services.Server;
                if (server != null)
                {
                    server.ServerCluster.PrimaryNode.Port = port;
                }
            }

            if (!string.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.Host = host;//this one maybe using in many other places.
                var server = ConfigManager.ServicesConfig.Services.Server;
                if (server != null)
                {
                    server.ServerCluster.Host = host;
                    server.ServerCluster.PrimaryNode.Host = host;
                }

                // Loopback rewriting runs only on a host change; a port-only change leaves every
                // URL as it is.
                FixConf_LocalHost_OnPrimaryNode_WhenPrimaryInfoChanged(host);
            }
        }

        private static void FixConf_LocalHost_OnPrimaryNode_WhenPrimaryInfoChanged(string host)
        {
            var globalSettings = ConfigManager.ServicesConfig.GlobalSettings;

            //Report  http://localhost:51910  http://localhost:51980
            if (globalSettings.WorkerBackendConfig != null)
            {
                if (!IsLoopBackUrl(globalSettings.WorkerBackendConfig.ServerUrl))
                {
                    globalSettings.WorkerBackendConfig.ServerUrl = globalSettings.WorkerBackendConfig.ServerUrl
                                                                        .Replace("localhost", host)
                                                                        .Replace("127.0.0.1", host);
                }
            }
            else
            {
                // When no worker backend section exists, one is created from the identity server
                // URL after the same loopback substitution.
                globalSettings.WorkerBackendConfig = new WorkerBackend()
                {
                    ServerUrl = globalSettings.IdentityServerUrl //Use identity server url if value of serverurl property is empty.
                                .Replace("localhost", host)
                                .Replace("127.0.0.1", host)
                };
            }

            //Scheduler
            var schedulerService = ConfigManager.ServicesConfig.Services.SchedulerService;
            // Scheduler settings are touched only when a SchedulerService section is configured.
            if (schedulerService != null)
            {
                if (globalSettings.SchedulerConfig != null)
                {
                    // Any existing scheduler configuration is pointed at the new host.
                    globalSettings.SchedulerConfig.ServerHost = host;

                    // Remove the local host if exists.
                    globalSettings.SchedulerConfig.LocalHost = null;
                }
                else
                {
                    // The new scheduler configuration carries only ServerHost, and every other
                    // field keeps its default.
                    globalSettings.SchedulerConfig = new SchedulerConfigBase()
                    {
                        ServerHost = host
                    };
                }
            }

            //[1][4] - Fix the server IP of backend addresses.
            var analysisDBService = ConfigManager.ServicesConfig.Services.AnalysisDBPrimaryNode;
            // Seed nodes are rewritten only when an AnalysisDBPrimaryNode service is configured.
            if (analysisDBService != null)
            {
                if (globalSettings.AnalysisDBSeedNodes != null)
                {
                    // A new list is built, keeping the original order, and then assigned. Entries
                    // without a loopback name are kept verbatim, so "localhost:9000" with host
                    // "nodeA" becomes "nodeA:9000".
                    var seedNodes = new List<string>();
                    foreach (var seedNode in globalSettings.AnalysisDBSeedNodes)
                    {
                        if (ContainsLocalHost(seedNode))
                        {

                            seedNodes.Add(seedNode.Replace("localhost", host).Replace("127.0.0.1", host));
                        }
                        else
                        {
                            seedNodes.Add(seedNode);
                        }
                    }
                    globalSettings.AnalysisDBSeedNodes = seedNodes;
                }
                else //Most likely will never enter here. globalSettings will have a AnalysisDB value.
                {
                    // The service's own seed nodes are used as the source, but the rewritten list
                    // is still stored in the global settings.
                    var seedNodes = new List<string>();
                    foreach (var seedNode in analysisDBService.SeedNodes)
                    {
                        if (ContainsLocalHost(seedNode))
                        {

                            seedNodes.Add(seedNode.Replace("localhost", host).Replace("127.0.0.1", host));
                        }
                        else
                        {
                            seedNodes.Add(seedNode);
                        }
                    }
                    globalSettings.AnalysisDBSeedNodes = seedNodes;
                }
            }
        }

        /// <summary>
        /// Exact ordinal equality with a single fixed URL; no other loopback form counts.
        /// </summary>
        private static bool IsLoopBackUrl(string url)
        {
            return string.Equals(url, "http://localhost:51910");
        }

        private static string GetProxyURI(string proxyURI, string host)
        {
            if (ContainsLocalHost(proxyURI))
            {
                var proxyURIObj = new Uri(proxyURI);
                return ConcatUrl(proxyURIObj.Scheme, host, $"{proxyURIObj.Port}");
            }

            return proxyURI;
        }

        private static string ConcatUrl(string scheme, string host, string port)
        {
            return $"{scheme}://{host}:{port}";
        }

        /// <summary>
        /// This is a plain substring test, so a loopback name anywhere in the value matches, for
        /// example inside a path.
        /// </summary>
        private static bool ContainsLocalHost(string value)
        {
            return value.Contains("localhost") || value.Contains("127.0.0.1");
        }
    }
}
