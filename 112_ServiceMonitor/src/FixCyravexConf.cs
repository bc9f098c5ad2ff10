/*
 * Rewrites cluster addresses and worker URLs in the service configuration after a host or port
 * change, or rebuilds a worker entry. The three CreateNew methods build a fresh worker object and
 * assign it over the old one in the passed SystemConfig, reading the old entry only to keep an
 * https scheme. The node-change methods edit the shared ConfigManager.ServicesConfig in place.
 * Every URL comes from ConcatUrl with a fixed port: 51981 for the primary node's backend, and
 * 51982 to 51984 for the three workers' own addresses.
 */
using System;
using ServiceMonitor.Utils;

namespace ServiceMonitor
{
    public class FixCyravexConf
    {
 
        /// <summary>
        /// The old Worker entry is only read for its URL schemes; every other setting on it is lost
        /// once the new object replaces it.
        /// </summary>
        public void FixConf_CreateNewReportWorker(ConfigMigration.Configuration.V50.SystemConfig systeConfig)
        {
            var existWorker = systeConfig.Services.Worker;
            var newWorker = new ConfigMigration.Configuration.V50.ReportingWorker();
            newWorker.IdentityServerUrl = systeConfig.GlobalSettings.IdentityServerUrl.Replace("*", systeConfig.Cluster.PrimaryNode.Host).Replace("localhost", systeConfig.Cluster.PrimaryNode.Host).Replace("127.0.0.1", systeConfig.Cluster.PrimaryNode.Host);
            // https survives only when an old entry exists and its backend URL starts with
            // lowercase https; otherwise the URL is http. The backend targets the primary node,
            // whereas the worker's own URL below uses this node's Cluster.Host.
            newWorker.WorkerBackend.ServerUrl = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.WorkerBackend.ServerUrl) && existWorker.WorkerBackend.ServerUrl.StartsWith("https"), systeConfig.Cluster.PrimaryNode.Host, "51981");
            newWorker.Urls = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.Urls) && existWorker.Urls.StartsWith("https"), systeConfig.Cluster.Host, "51982");
            // After this pair, DependsOn holds exactly one item, an empty string, whatever the
            // constructor put in it.
            newWorker.DependsOn.Clear();
            newWorker.DependsOn.Add("");
            systeConfig.Services.Worker = newWorker;
            return;
        }

        /// <summary>
        /// Same steps as the report worker, for the CotWorker entry, with its own URL on port
        /// 51983.
        /// </summary>
        public void FixConf_CreateNewCotWorker(ConfigMigration.Configuration.V50.SystemConfig systeConfig)
        {
            var existWorker = systeConfig.Services.CotWorker;
            var newWorker = new ConfigMigration.Configuration.V50.CotWorker();
            newWorker.IdentityServerUrl = systeConfig.GlobalSettings.IdentityServerUrl.Replace("*", systeConfig.Cluster.PrimaryNode.Host).Replace("localhost", systeConfig.Cluster.PrimaryNode.Host).Replace("127.0.0.1", systeConfig.Cluster.PrimaryNode.Host);
            newWorker.WorkerBackend.ServerUrl = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.WorkerBackend.ServerUrl) && existWorker.WorkerBackend.ServerUrl.StartsWith("https"), systeConfig.Cluster.PrimaryNode.Host, "51981");
            newWorker.Urls = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.Urls) && existWorker.Urls.StartsWith("https"), systeConfig.Cluster.Host, "51983");
            newWorker.DependsOn.Clear();
            newWorker.DependsOn.Add("");
            systeConfig.Services.CotWorker = newWorker;
            return;
        }

        /// <summary>
        /// Same steps again for the dashboard worker entry, with its own URL on port 51984.
        /// </summary>
        public void FixConf_CreateNewDashbordWorker(ConfigMigration.Configuration.V50.SystemConfig systeConfig)
        {
            var existWorker = systeConfig.Services.DashboardWorker;
            var newWorker = new ConfigMigration.Configuration.V50.DashboardWorker();
            newWorker.IdentityServerUrl = systeConfig.GlobalSettings.IdentityServerUrl.Replace("*", systeConfig.Cluster.PrimaryNode.Host).Replace("localhost", systeConfig.Cluster.PrimaryNode.Host).Replace("127.0.0.1", systeConfig.Cluster.PrimaryNode.Host);
            newWorker.WorkerBackend.ServerUrl = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.WorkerBackend.ServerUrl) && existWorker.WorkerBackend.ServerUrl.StartsWith("https"), systeConfig.Cluster.PrimaryNode.Host, "51981");
            newWorker.Urls = ConcatUrl(existWorker != null && !String.IsNullOrEmpty(existWorker.Urls) && existWorker.Urls.StartsWith("https"), systeConfig.Cluster.Host, "51984");
            newWorker.DependsOn.Clear();
            newWorker.DependsOn.Add("");
            systeConfig.Services.DashboardWorker = newWorker;
            return;
        }

        /// <summary>
        /// Changes this node's own address; a null or empty argument leaves that value alone. Only
        /// the workers' own URLs move to the new host, and a missing worker is skipped, not
        /// created.
        /// </summary>
        public void FixConf_OnSecondaryNode_WhenHostInfoChange(string host, string port)
        {
            if (!String.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.Port = port;
            }
            if (!String.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.Host = host;
                var existWorker = ConfigManager.ServicesConfig.Services.Worker;

                if (existWorker != null)
                {
                    // The port argument plays no part here; the worker keeps its fixed port and
                    // the scheme of its current URL.
                    existWorker.Urls = ConcatUrl(!String.IsNullOrEmpty(existWorker.Urls) && existWorker.Urls.StartsWith("https"), host, "51982");
                }
                var existCotWorker = ConfigManager.ServicesConfig.Services.CotWorker;
                if (existCotWorker != null)
                {
                    existCotWorker.Urls = ConcatUrl(!String.IsNullOrEmpty(existCotWorker.Urls) && existCotWorker.Urls.StartsWith("https"), host, "51983");
                }
                var existDashboardWorker = ConfigManager.ServicesConfig.Services.DashboardWorker;
                if (existDashboardWorker != null)
                {
                    existDashboardWorker.Urls = ConcatUrl(!String.IsNullOrEmpty(existDashboardWorker.Urls) && existDashboardWorker.Urls.StartsWith("https"), host, "51984");
                }
            }
        }

        /// <summary>
        /// For a change of the primary node's address seen from a secondary node: each existing
        /// worker's backend URL is rebuilt on the new primary host at 51981, keeping its scheme,
        /// while IdentityServerUrl is left unchanged.
        /// </summary>
        public void FixConf_OnSecondaryNode_WhenPrimaryInfoChanged(string host, string port)
        {
            if (!String.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.PrimaryNode.Port = port;
            }
            if (!String.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.PrimaryNode.Host = host;
                var existWorker = ConfigManager.ServicesConfig.Services.Worker;
                if (existWorker != null)
                {
                    existWorker.WorkerBackend.ServerUrl = ConcatUrl(!String.IsNullOrEmpty(existWorker.WorkerBackend.ServerUrl) && existWorker.WorkerBackend.ServerUrl.StartsWith("https"), host, "51981");
                }
                var existCotWorker = ConfigManager.ServicesConfig.Services.CotWorker;
                if (existCotWorker != null)
                {
                    existCotWorker.WorkerBackend.ServerUrl = ConcatUrl(!String.IsNullOrEmpty(existCotWorker.WorkerBackend.ServerUrl) && existCotWorker.WorkerBackend.ServerUrl.StartsWith("https"), host, "51981");
                }
                var existDashboardWorker = ConfigManager.ServicesConfig.Services.DashboardWorker;
                if (existDashboardWorker != null)
                {
                    existDashboardWorker.WorkerBackend.ServerUrl = ConcatUrl(!String.IsNullOrEmpty(existDashboardWorker.WorkerBackend.ServerUrl) && existDashboardWorker.WorkerBackend.ServerUrl.StartsWith("https"), host, "51981");
                }

            }
        }

        private string ConcatUrl(bool isHttps, string host, string port)
        {
            if (!isHttps)
            {
                return "http://" + host + ":" + port;
            }
            return "https://" + host + ":" + port;
        }

        /// <summary>
        /// On the primary node the cluster address is held twice, in Cluster and in the Server
        /// entry's ServerCluster, and both are updated together; worker URLs are not touched.
        /// </summary>
        public void FixConf_OnPrimaryNode_WhenPrimaryInfoChanged(string host, string port)
        {
            if (!String.IsNullOrEmpty(port))
            {
                ConfigManager.ServicesConfig.Cluster.Port = port;
                var server = ConfigManager.ServicesConfig.Services.Server;
                if (server != null)
                {
                    server.ServerCluster.PrimaryNode.Port = port;
                }

            }
            if (!String.IsNullOrEmpty(host))
            {
                ConfigManager.ServicesConfig.Cluster.Host = host;
                var server = ConfigManager.ServicesConfig.Services.Server;
                if (server != null)
                {
                    server.ServerCluster.Host = host;
                    server.ServerCluster.PrimaryNode.Host = host;
                }
            }
        }
    }
}
