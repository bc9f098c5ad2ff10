/*
 * Decides whether the loaded configuration can run with several servers by looking for loopback
 * addresses in hosts, URLs, seed node lists and connection strings. Each public method covers one
 * role: it reads sections through ConfigManager.GetConfig, checks them in a fixed order and
 * returns false at the first value containing localhost or 127.0.0.1. The three worker checks also
 * pass the callback a dictionary whose "key" entry names the offending setting, while the server
 * check returns only a bool. The shared private checks for the scheduler service and the analysis
 * DB sections treat a missing section as valid.
 */
using ConfigMigration.Configuration.V60;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceMonitor.Utils
{
    public class ConfigValidationUtils
    {
        #region Public

        /// <summary>
        /// 验证CotWorker所需配置项目的合法性
        /// </summary>
        public static bool ValidCotWorkerRelatedConfiguration(Action<object> action)
        {
            // Each GetConfig call takes the manager's lock separately, so these three reads are
            // not one snapshot; a SetConfig between them can mix old and new values.
            var cotworkerconfig = (CotWorker)ConfigManager.GetConfig("Services:CotWorker");
            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            // The cluster host is handed to the scheduler host lookups and stands in for the
            // analysis DB host name when the worker sets none.
            var Host = ((Cluster)ConfigManager.GetConfig("Cluster")).Host;

            // The lookup gets the worker's scheduler settings, which are null when the worker
            // section is absent, plus the global ones; the reported key names both places because
            // either can supply the value.
            var localHost = SchedulerConfigBase.GetLocalHost(cotworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(localHost))
            {
                // The callback receives an object, here a one-entry dictionary keyed "key"; a null
                // callback is allowed, leaving only the false result.
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:LocalHost or Services:CotWorker:SchedulerConfig:LocalHost" } });
                return false;
            }

            var schedulerServerHost = SchedulerConfigBase.GetServerHost(cotworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(schedulerServerHost))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:ServerHost or Services:CotWorker:SchedulerConfig:ServerHost" } });
                return false;
            }

            if (cotworkerconfig != null)
            {
                if (ContainsLocalHost(cotworkerconfig.AnalysisDBClientConfig?.HostName ?? Host))
                {
                    action?.Invoke(new Dictionary<string, object> { { "key", "Services:CotWorker:AnalysisDBClientConfig:HostName" } });
                    return false;
                }
            }

            if (cotworkerconfig != null && ContainsLocalHost(cotworkerconfig.DataSourceProxy.URI))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:CotWorker:DataSourceProxy:URI" } });
                return false;
            }

            // The worker's own seed list takes priority over GlobalSettings.AnalysisDBSeedNodes
            // when present; a single matching entry among many is enough to fail.
            var anlysisDbSeedNodes = cotworkerconfig?.AnalysisDBClientConfig?.SeedNodes ?? globalsettings.AnalysisDBSeedNodes;
            var seednode = anlysisDbSeedNodes.Any(x => ContainsLocalHost(x));
            if (seednode)
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:AnalysisDBSeedNodes or Services:CotWorker:AnalysisDBClientConfig:SeedNodes" } });
                return false;
            }

            // The shared checks run after the worker's own settings, so when several are wrong the
            // callback names the first in this order: scheduler service, analysis DB primary node,
            // analysis DB service.
            if (!ValidSchedulerServiceConfiguration())
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:SchedulerService" } });
                return false;
            }

            if (!ValidAnalysisDBPrimaryNodeConfiguration())
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:AnalysisDBPrimaryNode" } });
                return false;
            }

            if (!ValidAnalysisDBConfiguration())
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:AnalysisDBService" } });
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证DashboardWorker所需配置项目的合法性
        /// </summary>
        public static bool ValidDashboardWorkerRelatedConfiguration(Action<object> action)
        {
            // Same scheduler host checks as the CotWorker validation, followed only by the
            // scheduler service check; no proxy or analysis DB settings are examined.
            var dashboardworkerconfig = (DashboardWorker)ConfigManager.GetConfig("Services:DashboardWorker");
            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            var Host = ((Cluster)ConfigManager.GetConfig("Cluster")).Host;

            var localHost = SchedulerConfigBase.GetLocalHost(dashboardworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(localHost))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:LocalHost or Services:DashboardWorker:SchedulerConfig:LocalHost" } });
                return false;
            }

            var schedulerServerHost = SchedulerConfigBase.GetServerHost(dashboardworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(schedulerServerHost))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:ServerHost or Services:DashboardWorker:SchedulerConfig:ServerHost" } });
                return false;
            }

            if (!ValidSchedulerServiceConfiguration())
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:SchedulerService" } });
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证ReportingWorker所需配置项目的合法性
        /// </summary>
        public static bool ValidReportingWorkerRelatedConfiguration(Action<object> action)
        {
            // Identical in steps to the dashboard check, differing only in the section read and
            // the key names reported.
            var reportingworkerconfig = (ReportingWorker)ConfigManager.GetConfig("Services:ReportingWorker");
            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            var Host = ((Cluster)ConfigManager.GetConfig("Cluster")).Host;

            var localHost = SchedulerConfigBase.GetLocalHost(reportingworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(localHost))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:LocalHost or Services:ReportingWorker:SchedulerConfig:LocalHost" } });
                return false;
            }

            var schedulerServerHost = SchedulerConfigBase.GetServerHost(reportingworkerconfig?.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(schedulerServerHost))
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "GlobalSettings:SchedulerConfig:ServerHost or Services:ReportingWorker:SchedulerConfig:ServerHost" } });
                return false;
            }

            if (!ValidSchedulerServiceConfiguration())
            {
                action?.Invoke(new Dictionary<string, object> { { "key", "Services:SchedulerService" } });
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证Server所需配置项目的合法性
        /// </summary>
        public static bool ValidServerRelatedConfiguration()
        {

            // Returns plain false without saying which setting failed; the global and server check
            // runs first and also rejects a configuration whose EnableMultipleServers is unset or
            // false.
            if (!ValidGlobalSettingsAndServerConfiguration()) return false;

            if (!ValidWorkerUrlsConfiguration()) return false;

            if (!ValidSchedulerServiceConfiguration()) return false;

            if (!ValidAnalysisDBPrimaryNodeConfiguration()) return false;

            if (!ValidAnalysisDBConfiguration()) return false;

            return true;
        }
        #endregion

        #region Private

        #region 验证数据

        private static bool ValidWorkerUrlsConfiguration()
        {
            // Each worker section is optional; only the Urls of the sections that are present are
            // checked.
            var cotworkerConfig = (CotWorker)ConfigManager.GetConfig("Services:CotWorker");
            if (cotworkerConfig != null && ContainsLocalHost(cotworkerConfig.Urls))
            {
                return false;
            }

            var dashboardworkerConfig = (DashboardWorker)ConfigManager.GetConfig("Services:DashboardWorker");
            if (dashboardworkerConfig != null && ContainsLocalHost(dashboardworkerConfig.Urls))
            {
                return false;
            }

            var reportingworkerConfig = (ReportingWorker)ConfigManager.GetConfig("Services:ReportingWorker");
            if (reportingworkerConfig != null && ContainsLocalHost(reportingworkerConfig.Urls))
            {
                return false;
            }

            return true;
        }

        private static bool ValidAnalysisDBPrimaryNodeConfiguration()
        {
            // A missing primary node section counts as valid, so a configuration without this node
            // passes this step.
            var analysisDBPrimaryNode = (MonetDBClusterBootstrap)ConfigManager.GetConfig("Services:AnalysisDBPrimaryNode");
            if (analysisDBPrimaryNode == null)
            {
                return true;
            }

            if (ContainsLocalHost(analysisDBPrimaryNode.Urls) || ContainsLocalHost(analysisDBPrimaryNode.HostName))
            {
                return false;
            }

            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            // The node's own SeedNodes take priority over the global list, as in the worker
            // checks.
            var anlysisDbSeedNodes = analysisDBPrimaryNode.SeedNodes ?? globalsettings.AnalysisDBSeedNodes;
            var seednode = anlysisDbSeedNodes.Any(x => ContainsLocalHost(x));
            if (seednode)
            {
                return false;
            }

            return true;
        }

        private static bool ValidAnalysisDBConfiguration()
        {
            // Mirrors the primary node check for the AnalysisDBService section, which is read as
            // its own server type.
            var analysisDB = (MonetDBClusterServer)ConfigManager.GetConfig("Services:AnalysisDBService");
            if (analysisDB == null)
            {
                return true;
            }

            if (ContainsLocalHost(analysisDB.Urls) || ContainsLocalHost(analysisDB.HostName))
            {
                return false;
            }

            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            var anlysisDbSeedNodes = analysisDB.SeedNodes ?? globalsettings.AnalysisDBSeedNodes;
            var seednode = anlysisDbSeedNodes.Any(x => ContainsLocalHost(x));
            if (seednode)
            {
                return false;
            }

            return true;
        }

        private static bool ValidSchedulerServiceConfiguration()
        {
            var schedulerService = (SchedulerService)ConfigManager.GetConfig("Services:SchedulerService");
            var Host = ((Cluster)ConfigManager.GetConfig("Cluster")).Host;
            if (schedulerService == null)
            {
                return true;
            }

            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            // Besides the service's Urls, only the scheduler server host is checked here, not the
            // local host.
            var schedulerServerHost = SchedulerConfigBase.GetServerHost(schedulerService.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(schedulerService.Urls) || ContainsLocalHost(schedulerServerHost))
            {
                return false;
            }

            return true;
        }

        private static bool ValidGlobalSettingsAndServerConfiguration()
        {
            var globalsettings = (GlobalSettings)ConfigManager.GetConfig("GlobalSettings");
            var serverConfig = (Server)ConfigManager.GetConfig("Services:Server");
            var Host = ((Cluster)ConfigManager.GetConfig("Cluster")).Host;

            // GetValueOrDefault turns an unset flag into false, so any server where
            // EnableMultipleServers is not explicitly true fails before any host is inspected.
            if (!serverConfig.EnableMultipleServers.GetValueOrDefault())
            {
                return false;
            }

            // A section object read through GetConfig skips its key-based decoding, which applies
            // only to keys ending in ConnectionString. The nested connection strings are therefore
            // decoded here, using the same flag that SetConfig consults.
            var enableEncryptedConnectionString = globalsettings.EnableEncryptedConnectionString.GetValueOrDefault();

            if (ContainsLocalHost(
                    DecodeConnectionString(enableEncryptedConnectionString, serverConfig.DataExtraction.ConnectionString)
                )
                ||
                ContainsLocalHost(
                    DecodeConnectionString(enableEncryptedConnectionString, serverConfig.Storage.ConnectionString)
                )
                ||
                ContainsLocalHost(
                    DecodeConnectionString(enableEncryptedConnectionString, serverConfig.IdentityServer.ConnectionString)
                )
                ||
                ContainsLocalHost(serverConfig.MemoryDBProxy.URI)
                ||
                ContainsLocalHost(serverConfig.DataSourceProxy.URI)
                ||
                ContainsLocalHost(serverConfig.Cache.DistributedMemoryCache.ConfigString)
                )
            {
                return false;
            }

            // Uses the global seed list when AnalysisDBSeedNodesNeedSerialize() reports true and
            // otherwise the server's own client list; here the server list is chosen by that test,
            // not used as a null fallback.
            var analysisDbSeedNodes = globalsettings.AnalysisDBSeedNodesNeedSerialize() ? globalsettings.AnalysisDBSeedNodes : serverConfig.AnalysisDBClientConfig.SeedNodes;
            foreach (var node in analysisDbSeedNodes)
            {
                if (ContainsLocalHost(node))
                {
                    return false;
                }
            }

            var serverSchedulerServerHost = SchedulerConfigBase.GetServerHost(serverConfig.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            var serverSchedulerLocalHost = SchedulerConfigBase.GetLocalHost(serverConfig.SchedulerConfig, globalsettings.SchedulerConfig, Host);
            if (ContainsLocalHost(serverSchedulerServerHost) || ContainsLocalHost(serverSchedulerLocalHost))
            {
                return false;
            }

            return true;
        }

        private static bool ContainsLocalHost(string value)
        {
            return !string.IsNullOrEmpty(value) && (value.Contains("localhost") || value.Contains("127.0.0.1"));
        }

        /// <summary>
        /// Returns the string untouched when encryption is off; otherwise the decoded form is what
        /// gets searched for loopback addresses.
        /// </summary>
        private static string DecodeConnectionString(bool enableEncryptedConnectionString, string connectionString)
        {
            if (enableEncryptedConnectionString == false)
            {
                return connectionString;
            }
            else
            {
                return DecryptionUtils.Decode(connectionString);
            }
        }

        #endregion

        #endregion
    }
}
