/*
 * Resolves deployment modules to on-disk directories, configured service names and service
 * configuration, and works out which modules are installed on this machine.
 * GetUpgradingFileAndDirectoryInfo combines ModulePathCache with the TempUtils folder names to
 * place a module's install directory and its backup and upgrade zip files relative to the parent
 * of the application base directory. It creates the temp folders as a side effect. Installed
 * modules are inferred from which service sections exist in ConfigManager.ServicesConfig, plus a
 * file check for MonitorUpdater, and are recomputed on every call.
 */
using SharedMessages.Actors.SerializationData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using ConfigMigration.Configuration.V60;

namespace ServiceMonitor.Utils
{
    public static class ServiceUtils
    {
        /// <summary>
        /// This and the next constant are matched as case-insensitive substrings in
        /// GetServiceNameByModule, so any configured service whose name contains the text counts as
        /// that worker.
        /// </summary>
        public const string CotWorkerServiceName = "Cot Worker";

        public const string WorkerServiceName = "Reporting Worker";
        
        /// <summary>
        /// Returns (targetDir, backupFilePath, upgradingFilePath). A module missing from
        /// ModulePathCache throws KeyNotFoundException. When fileName is empty, both zip paths are
        /// empty strings, but the backup and upgrade folders are still created.
        /// </summary>
        public static (string, string, string) GetUpgradingFileAndDirectoryInfo(DownloadableModuleName avaliableModule,
            string fileName = "")
        {
            // Server gives base/../Server. Monitor's cached value is absolute, and Path.Combine
            // discards earlier segments when a later one is rooted, so for Monitor targetDir is
            // the running assembly's own folder.
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // 更新的目录文件路径，升级动作会处理此目录
            var targetDir = Path.Combine(baseDir, "..", ModulePathCache[avaliableModule]);

            // 备份的压缩包路径
            var backupTempDir = Path.Combine(baseDir, TempUtils.BackupTempDirName);
            // Creating the folder here lets callers write to the returned path directly; it sits
            // beside the base directory, as base/../temp/backup.
            if (!Directory.Exists(backupTempDir))
            {
                Directory.CreateDirectory(backupTempDir);
            }
            // With fileName "Server" this gives base/../temp/backup/Server.zip. The suffix is
            // always appended, so a name already ending in .zip becomes x.zip.zip.
            var backupFilePath = string.IsNullOrEmpty(fileName) ? string.Empty : Path.Combine(backupTempDir, fileName + ".zip");

            // 升级包路径
            var upgradeTempDir = Path.Combine(baseDir, TempUtils.UpgradeTempDirName);
            if (!Directory.Exists(upgradeTempDir))
            {
                Directory.CreateDirectory(upgradeTempDir);
            }
            // Same file name under the upgrade folder, so a module's two zips differ only by
            // directory.
            var upgradingFilePath = string.IsNullOrEmpty(fileName) ? string.Empty : Path.Combine(upgradeTempDir, fileName + ".zip");

            return (targetDir, backupFilePath, upgradingFilePath);
        }

        /// <summary>
        /// Rebuilds the whole installed list on each call, including the file-system probe, before
        /// checking membership.
        /// </summary>
        public static bool IsInstalledModule(DownloadableModuleName module)
        {
            var localInstalledModules = GetLocalInstalledModules();
            return localInstalledModules.Any(m => m == module);
        }

        public static IEnumerable<DownloadableModuleName> GetLocalInstalledModules()
        {
            // Monitor is always reported as installed, whatever the configuration holds.
            var installedModules = new List<DownloadableModuleName>() { DownloadableModuleName.Monitor };

            var cotConfig = ConfigManager.ServicesConfig.Services.CotWorker;
            var reportingConfig = ConfigManager.ServicesConfig.Services.ReportingWorker;
            var dashboardConfig = ConfigManager.ServicesConfig.Services.DashboardWorker;
            var serverConfig = ConfigManager.ServicesConfig.Services.Server;

            // A worker counts as installed when its section exists in the services configuration;
            // its contents are not checked.
            if (cotConfig is not null)
            {
                installedModules.Add(DownloadableModuleName.CotWorker);
            }

            if (reportingConfig is not null)
            {
                installedModules.Add(DownloadableModuleName.ReportingWorker);
            }

            if (dashboardConfig is not null)
            {
                installedModules.Add(DownloadableModuleName.DashboardWorker);
            }

            // The server brings all six plugin modules with it, so the plugins are never detected
            // on their own.
            if (serverConfig is not null)
            {
                installedModules.Add(DownloadableModuleName.Server);
                installedModules.Add(DownloadableModuleName.AccountPlugin);
                installedModules.Add(DownloadableModuleName.AnalysisModelPlugin);
                installedModules.Add(DownloadableModuleName.DashboardPlugin);
                installedModules.Add(DownloadableModuleName.DatasetPlugin);
                installedModules.Add(DownloadableModuleName.ReportingPlugin);
                installedModules.Add(DownloadableModuleName.DataMonitoringPlugin);
            }

            // 这只是判断MonitorUpdater是否是单独安装模式
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "MonitorUpdater", "MonitorUpdater.dll")))
            {
                // The probed folder name matches the MonitorUpdater entry of ModulePathCache, and
                // both are resolved under the parent of the base directory.
                installedModules.Add(DownloadableModuleName.MonitorUpdater);
            }

            // Each module appears at most once, in the order added: Monitor, then workers, then
            // server and plugins, then MonitorUpdater.
            return installedModules;
        }

        /// <summary>
        /// Takes the first configured service whose name contains the module's marker text,
        /// ignoring case; for example, CotWorker matches a service named "Main cot worker". All
        /// server plugins resolve to the server's service name. When nothing matches, or the module
        /// is not listed, the result is an empty string rather than null.
        /// </summary>
        public static string GetServiceNameByModule(DownloadableModuleName module)
        {
            var services = ConfigManager.ServicesConfig.Services.GetServiceList();

            return module switch
            {
                DownloadableModuleName.CotWorker => services.Find(s => s.Name.Contains(CotWorkerServiceName, StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty,
                DownloadableModuleName.ReportingWorker => services.Find(s => s.Name.Contains(WorkerServiceName, StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty,
                DownloadableModuleName.DashboardWorker => services.Find(s => s.Name.Contains("Dashboard Worker", StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty,
                DownloadableModuleName.Server or DownloadableModuleName.AccountPlugin or
                    DownloadableModuleName.AnalysisModelPlugin or DownloadableModuleName.DashboardPlugin or
                    DownloadableModuleName.DatasetPlugin or DownloadableModuleName.ReportingPlugin or
                    DownloadableModuleName.DataMonitoringPlugin => services.Find(s => s.Name.Contains("Server", StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only the three worker modules have a configuration section resolved here, and every
        /// other module returns null, so callers must check the result. The casts require the
        /// stored value to be a Service or null.
        /// </summary>
        public static Service GetServiceByModule(DownloadableModuleName module)
        {
            return module switch
            {
                DownloadableModuleName.CotWorker => (Service)ConfigManager.GetConfig("Services:CotWorker"),
                DownloadableModuleName.DashboardWorker => (Service)ConfigManager.GetConfig("Services:DashboardWorker"),
                DownloadableModuleName.ReportingWorker => (Service)ConfigManager.GetConfig("Services:ReportingWorker"),
                _ => null,
            };
        }

        /// <summary>
        /// Maps each module to its directory relative to the parent of the base directory, as
        /// combined in GetUpgradingFileAndDirectoryInfo. Monitor is the exception: its value is the
        /// absolute folder of the running assembly. Several names are aliases that share a
        /// directory; ServiceCotWorker and CotWorker both map to CotWorker, and MonetDbClusterHost
        /// shares AnalysisDBPrimaryNode. Log entries point under logs, and Default points to logs
        /// itself.
        /// </summary>
        public static Dictionary<DownloadableModuleName, string> ModulePathCache = new()
        {
            { DownloadableModuleName.Monitor,Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)},
            // 插件以此为root目录
            { DownloadableModuleName.MonitorUpdater,DownloadableModuleName.MonitorUpdater.ToString()},


            { DownloadableModuleName.CotWorker, nameof(DownloadableModuleName.CotWorker)},
            { DownloadableModuleName.ReportingWorker, nameof(DownloadableModuleName.ReportingWorker)},
            { DownloadableModuleName.DashboardWorker, nameof(DownloadableModuleName.DashboardWorker)},
            { DownloadableModuleName.ServiceCotWorker, nameof(DownloadableModuleName.CotWorker)},


            { DownloadableModuleName.Server, "Server" },
            { DownloadableModuleName.AccountPlugin,Path.Combine("Plugins","Account")},
            { DownloadableModuleName.AnalysisModelPlugin,Path.Combine("Plugins","AnalysisModel")},
            { DownloadableModuleName.DashboardPlugin,Path.Combine("Plugins","Dashboard")},
            { DownloadableModuleName.DatasetPlugin,Path.Combine("Plugins","Dataset")},
            { DownloadableModuleName.ReportingPlugin,Path.Combine("Plugins","Reporting")},
            { DownloadableModuleName.DataMonitoringPlugin,Path.Combine("Plugins","DataMonitoring")},
            { DownloadableModuleName.ServicePluginCommon,Path.Combine("Plugins","Account")},
            { DownloadableModuleName.ServicePluginSpatialAnalysis,Path.Combine("Plugins","AnalysisModel")},
            { DownloadableModuleName.ServicePluginAnalysisModel,Path.Combine("Plugins","Dashboard")},
            { DownloadableModuleName.ServicePluginReportScreen,Path.Combine("Plugins","Reporting")},
            { DownloadableModuleName.ServicePluginDataSet,Path.Combine("Plugins","Dataset")},
            { DownloadableModuleName.ServicePluginDataMonitoring,Path.Combine("Plugins","DataMonitoring")},


            { DownloadableModuleName.AnalysisDBPrimaryNode, "AnalysisDBPrimaryNode"},
            { DownloadableModuleName.AnalysisDBService, "AnalysisDBService" },
            { DownloadableModuleName.SchedulerService, "SchedulerService" },
            { DownloadableModuleName.MonetDbClusterHost, "AnalysisDBPrimaryNode"},
            { DownloadableModuleName.MonetDbClusterWorker, "AnalysisDBService" },
            { DownloadableModuleName.Scheduler, "SchedulerService" },


            { DownloadableModuleName.ServerLogs, Path.Combine("logs","server")},
            { DownloadableModuleName.CotWorkerLogs, Path.Combine("logs","cot_worker")},
            { DownloadableModuleName.ReportingWorkerLogs, Path.Combine("logs","reporting_worker")},
            { DownloadableModuleName.MonitorLogs, Path.Combine("logs","system")},
            { DownloadableModuleName.DashboardWorkerLogs, Path.Combine("logs","dashboard_worker")},
            { DownloadableModuleName.DataSourceServiceLogs, Path.Combine("logs","data_source_service")},
            { DownloadableModuleName.MemoryDBServiceLogs, Path.Combine("logs","memorydb_service")},
            { DownloadableModuleName.AnalysisDBPrimaryNodeLogs, Path.Combine("logs","analysisdbprimarynode")},
            { DownloadableModuleName.AnalysisDBServiceLogs, Path.Combine("logs","analysisdbservice")},
            { DownloadableModuleName.SchedulerServiceLogs, Path.Combine("logs","schedulerservice")},

            { DownloadableModuleName.Default, Path.Combine("logs")},
        };

        /// <summary>
        /// Holds the three database and scheduler modules under their directory-named entries.
        /// Their aliases in ModulePathCache, such as MonetDbClusterHost or Scheduler, are not
        /// members, so a lookup by alias does not match.
        /// </summary>
        public static HashSet<DownloadableModuleName> CannotOperateModules = new()
        {
            DownloadableModuleName.AnalysisDBPrimaryNode,
            DownloadableModuleName.AnalysisDBService,
            DownloadableModuleName.SchedulerService,
        };

        /// <summary>
        /// These are the same three worker modules that GetServiceByModule resolves to a
        /// configuration section.
        /// </summary>
        public static HashSet<DownloadableModuleName> SupportDisableOrEnableModules = new()
        {
            DownloadableModuleName.CotWorker,
            DownloadableModuleName.DashboardWorker,
            DownloadableModuleName.ReportingWorker
        };
    }
}
