/*
 * Reports version information for the modules a caller asks about. GetAssemblyInfos maps each
 * requested module name to one or more known DLL file names. GetAssemblyInfo then reads that DLL's
 * file version and last-write time in the module directory returned by
 * ServiceUtils.GetUpgradingFileAndDirectoryInfo. The ServiceMonitor entry instead takes the
 * version of the running assembly. Server expands to itself plus six plugin modules, whose DLL
 * names come from _pluginDefaultAssembly, and All expands to every module.
 */
using Serilog;
using SharedMessages.Actors.SerializationData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace ServiceMonitor.Utils
{
    public static class AssemblyUtils
    {
        /// <summary>
        /// Output order follows the input list, and one input can yield several entries; duplicates
        /// in the input repeat their entries, and a value no branch matches, such as a plugin name
        /// passed directly, adds nothing.
        /// </summary>
        public static List<AssemblyInfo> GetAssemblyInfos(IList<DownloadableModuleName> modules)
        {
            List<AssemblyInfo> infos = new List<AssemblyInfo>();
            foreach (var module in modules)
            {
                if (module == DownloadableModuleName.ServiceMonitor)
                {
                    // Uses the assembly version of the running code, not a file version, and
                    // leaves LastModifyDate unset.
                    infos.Add(new AssemblyInfo { Module = module, AssemblyVersion = typeof(AssemblyUtils).Assembly.GetName().Version.ToString() });
                }
                else if (DownloadableModuleName.MonitorUpdater == module)
                {
                    infos.Add(GetAssemblyInfo("MonitorUpdater.dll", DownloadableModuleName.MonitorUpdater));
                }
                else if (DownloadableModuleName.ReportingWorker == module)
                {
                    infos.Add(GetAssemblyInfo("ReportingWorker.dll", DownloadableModuleName.ReportingWorker));
                }
                else if (DownloadableModuleName.ServiceCotWorker == module)
                {
                    infos.Add(GetAssemblyInfo("Belrovan.CotWorker.dll", DownloadableModuleName.ServiceCotWorker));
                }
                else if (DownloadableModuleName.DashboardWorker == module)
                {
                    infos.Add(GetAssemblyInfo("Belrovan.Dashboards.Worker.dll", DownloadableModuleName.DashboardWorker));
                }
                else if (DownloadableModuleName.Server == module)
                {
                    // Server yields seven entries: the server DLL followed by the six plugins,
                    // each looked up by module in _pluginDefaultAssembly.
                    infos.Add(GetAssemblyInfo("Belrovan.Server.dll", DownloadableModuleName.Server));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginCommon), DownloadableModuleName.ServicePluginCommon));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginSpatialAnalysis), DownloadableModuleName.ServicePluginSpatialAnalysis));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginAnalysisModel), DownloadableModuleName.ServicePluginAnalysisModel));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginReportScreen), DownloadableModuleName.ServicePluginReportScreen));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginDataSet), DownloadableModuleName.ServicePluginDataSet));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginDataMonitoring), DownloadableModuleName.ServicePluginDataMonitoring));
                }
                else if (DownloadableModuleName.MonetDbClusterHost == module)
                {
                    infos.Add(GetAssemblyInfo("Belrovan.MonetDb.Cluster.Bootstrap.Host.dll", DownloadableModuleName.MonetDbClusterHost));
                }
                else if (DownloadableModuleName.MonetDbClusterWorker == module)
                {
                    infos.Add(GetAssemblyInfo("Belrovan.MonetDb.Cluster.Server.dll", DownloadableModuleName.MonetDbClusterWorker));
                }
                else if (DownloadableModuleName.Scheduler == module)
                {
                    infos.Add(GetAssemblyInfo("Belrovan.Scheduler.Service.dll", DownloadableModuleName.Scheduler));
                }
                else if (DownloadableModuleName.All == module)
                {
                    // All yields fifteen entries in this fixed order, with the running
                    // ServiceMonitor last; the order differs slightly from that of the
                    // single-module branches.
                    infos.Add(GetAssemblyInfo("MonitorUpdater.dll", DownloadableModuleName.MonitorUpdater));
                    infos.Add(GetAssemblyInfo("Belrovan.CotWorker.dll", DownloadableModuleName.ServiceCotWorker));
                    infos.Add(GetAssemblyInfo("ReportingWorker.dll", DownloadableModuleName.ReportingWorker));
                    infos.Add(GetAssemblyInfo("Belrovan.Dashboards.Worker.dll", DownloadableModuleName.DashboardWorker));
                    infos.Add(GetAssemblyInfo("Belrovan.Server.dll", DownloadableModuleName.Server));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginCommon), DownloadableModuleName.ServicePluginCommon));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginSpatialAnalysis), DownloadableModuleName.ServicePluginSpatialAnalysis));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginAnalysisModel), DownloadableModuleName.ServicePluginAnalysisModel));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginReportScreen), DownloadableModuleName.ServicePluginReportScreen));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginDataSet), DownloadableModuleName.ServicePluginDataSet));
                    infos.Add(GetAssemblyInfo(GetPluginDefaultAssmbly(DownloadableModuleName.ServicePluginDataMonitoring), DownloadableModuleName.ServicePluginDataMonitoring));
                    infos.Add(GetAssemblyInfo("Belrovan.MonetDb.Cluster.Bootstrap.Host.dll", DownloadableModuleName.MonetDbClusterHost));
                    infos.Add(GetAssemblyInfo("Belrovan.MonetDb.Cluster.Server.dll", DownloadableModuleName.MonetDbClusterWorker));
                    infos.Add(GetAssemblyInfo("Belrovan.Scheduler.Service.dll", DownloadableModuleName.Scheduler));
                    infos.Add(new AssemblyInfo { Module = DownloadableModuleName.ServiceMonitor, AssemblyVersion = typeof(AssemblyUtils).Assembly.GetName().Version.ToString() });
                }
            }

            return infos;
        }

        /// <summary>
        /// The directory lookup runs before the try block, so an exception from it reaches the
        /// caller instead of being logged.
        /// </summary>
        private static AssemblyInfo GetAssemblyInfo(string assembly, DownloadableModuleName Module)
        {
            (string dir, _, _) = ServiceUtils.GetUpgradingFileAndDirectoryInfo(Module);

            // Starts with only the module set, so a missing file or a failure returns an entry
            // with no version and a null date.
            AssemblyInfo info = new AssemblyInfo() { Module = Module, LastModifyDate = null };
            try
            {
                string fileFullPath = Path.Combine(dir, assembly);
                var fileInfo = new FileInfo(fileFullPath);
                if (!fileInfo.Exists)
                {
                    return info;
                }

                // FileVersion comes from the file's version resource and can be null when the DLL
                // has none.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileFullPath);
                info.AssemblyVersion = versionInfo.FileVersion;
                // LastWriteTime is in local time.
                info.LastModifyDate = fileInfo.LastWriteTime;
            }
            catch (Exception err)
            {
                // The error is logged and swallowed; the partly filled entry is still returned.
                Log.Error(err, $"Get the information of assembly '{assembly}' failed.");
            }

            return info;
        }

        /// <summary>
        /// Maps each of the six plugin modules to its DLL name; only the Server and All branches
        /// read it.
        /// </summary>
        private static IDictionary<DownloadableModuleName, string> _pluginDefaultAssembly = new Dictionary<DownloadableModuleName, string>
        {
            {DownloadableModuleName.ServicePluginCommon, "Belrovan.Account.Plugin.dll" },
            {DownloadableModuleName.ServicePluginSpatialAnalysis, "Belrovan.AnalysisModel.Plugin.dll" },
            {DownloadableModuleName.ServicePluginAnalysisModel, "Belrovan.Dashboards.Plugin.dll" },
            {DownloadableModuleName.ServicePluginReportScreen, "Belrovan.Reporting.Plugin.dll" },
            { DownloadableModuleName.ServicePluginDataSet, "Belrovan.Dataset.Plugin.dll" },
            { DownloadableModuleName.ServicePluginDataMonitoring, "Belrovan.DataMonitoring.Plugin.dll" },
        };

        private static string GetPluginDefaultAssmbly(DownloadableModuleName module)
        {
            // The indexer throws KeyNotFoundException for a module not in the table; the callers
            // here pass only its six keys.
            return _pluginDefaultAssembly[module];
        }
    }
}
