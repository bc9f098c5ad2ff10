/*
 * Describes the scheduler service entry in the V60 configuration. It upgrades a V51 scheduler
 * service by gathering its flat mode, host, port and heartbeat fields into a nested
 * SchedulerConfigBase, which is kept only when it differs from its defaults. NeedSerialize and
 * Simplize compare each field with the scheduler defaults declared here, and MakeEnvironments
 * emits ScheduleConfig keys resolved from this node, then the global settings, then the built-in
 * defaults. MigrateFromPrevious needs a V51 SystemConfig root, while MakeEnvironments needs a V60
 * one; both are cast without a check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// The new constants hide the base defaults, so comparisons inside this class use the scheduler
    /// values.
    /// </summary>
    public class SchedulerService : Service
    {

        #region Default

        public new const string DefaultName = "SchedulerService";

        public new const string DefaultUrl = null;

        public new const string DefaultWorkingDirectory = "SchedulerService";

        public new const string DefaultAssembly = "Belrovan.Scheduler.Service.dll";

        public new const string DefaultPort = "51981";

        #endregion

        #region Properties
        [DefaultValue(typeof(String), "SchedulerService")]
        public override String Name { get; set; } = "SchedulerService";

        [DefaultValue(typeof(String), "SchedulerService")]
        public override String WorkingDirectory { get; set; } = "SchedulerService";

        [DefaultValue(typeof(String), "Belrovan.Scheduler.Service.dll")]
        public override String Assembly { get; set; } = "Belrovan.Scheduler.Service.dll";

        [DefaultValue(typeof(SchedulerConfigBase), null)]
        public SchedulerConfigBase SchedulerConfig { get; set; }

        [DefaultValue(null)]
        public override String Urls { get; set; }

        [DefaultValue(typeof(List<String>), null)]
        public override List<String> DependsOn { get; set; }

        [DefaultValue(typeof(String), "51981")]
        public override String UrlPort { get; set; } = "51981";

        #endregion

        #region methods

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V51 scheduler service is accepted; any other input returns null.
            if (prevNode is V51.SchedulerService prev)
            {
                base.MigrateFromPrevious(prevNode, root);

                this.Name = prev.Name;
                this.Urls = prev.Urls;
                this.WorkingDirectory = prev.WorkingDirectory;
                this.Assembly = prev.Assembly;
                this.DependsOn = this.DependsOn?.ToList();
                // The root must be a V51 SystemConfig here, because migration still runs against
                // the old tree.
                V51.GlobalSettings global = ((V51.SystemConfig)root).GlobalSettings;
                SchedulerConfigBase schedulerConfigBase = new SchedulerConfigBase
                {
                    Mode = prev.Mode,
                    ServerHost = string.Equals(prev.HostName, "localhost") || string.Equals(prev.HostName, global?.SchedulerConfig?.HostName) ? null : prev.HostName,
                    ServerPort = prev.Port,
                    AkkaHeartbeat = new AkkaHeartbeatConfig(prev.HeartbeatInterval, prev.AcceptableHeartbeatPause, prev.Threshold),
                    //do not set `LocalPort` when migration from OptionConfig or V51.SchedulerService
                };
                // For example, mode "OutProcess", host "localhost", port 51991 and a default
                // heartbeat give a config that needs no writing, so SchedulerConfig stays null.
                this.SchedulerConfig = schedulerConfigBase.NeedSerialize(root) ? schedulerConfigBase : null;

                return this;
            }
            return null;
        }

        public override Boolean NeedSerialize(IConfigNode root)
        {
            // Urls counts as changed whenever it is not null, including an empty string, because
            // DefaultUrl is null.
            return base.NeedSerialize(root)
                   || !String.Equals(Name, DefaultName)
                   || !String.Equals(Urls, DefaultUrl)
                   || !String.Equals(WorkingDirectory, DefaultWorkingDirectory)
                   || !String.Equals(Assembly, DefaultAssembly)
                   || (SchedulerConfig != null && SchedulerConfig.NeedSerialize(root));
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new SchedulerService();

            //base
            FillObject(root, node);

            //other
            node.Name = String.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = String.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = String.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            // The nested config is simplized only when it differs; otherwise the property is null.
            node.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? (SchedulerConfigBase)SchedulerConfig.Simplize(root) : null;
            node.UrlPort = String.Equals(UrlPort, DefaultPort) ? null : UrlPort;//keep at the end

            return node;
        }

        protected override Boolean DependsOnNeedSerialize()
        {
            return false;   // scheduler do not depends on any. 
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            GlobalSettings globalSettings = ((SystemConfig)root).GlobalSettings;
            // This node's LogLevel wins over the global one; if neither has a Default value,
            // "Information" is used.
            LogLevel logLevels = this.LogLevel ?? globalSettings.LogLevel;
            var clusterNodeIp = ((SystemConfig)root).Cluster.Host;

            _environmentVariables["ScheduleConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(logLevels?.Default ?? "Information");
            // Mode resolves through this SchedulerConfig, then the global SchedulerConfig, then
            // "OutProcess".
            _environmentVariables["ScheduleConfig:Mode"] = SchedulerConfigBase.GetMode(this.SchedulerConfig, globalSettings.SchedulerConfig);
            // No local host or local port keys are emitted for the service; only the server side
            // is configured.
            _environmentVariables["ScheduleConfig:HostName"] = SchedulerConfigBase.GetServerHost(this.SchedulerConfig, globalSettings.SchedulerConfig, clusterNodeIp);
            _environmentVariables["ScheduleConfig:Port"] = SchedulerConfigBase.GetServerPort(this.SchedulerConfig, globalSettings.SchedulerConfig).ToString();
            _environmentVariables["ScheduleConfig:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["ScheduleConfig:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["ScheduleConfig:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
        }

        #endregion
    }
}
