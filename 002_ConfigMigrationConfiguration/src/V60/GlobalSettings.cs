/*
 * Extends the basic service settings with global options: connection-string encryption, a path
 * prefix, scheduler, analysis seed nodes, heartbeat and worker backend. Migration runs the base
 * migration first, then maps the V51 fields, turning the old identity server URL into a
 * WorkerBackend. Simplification fills a fresh node through the base FillObject and then keeps each
 * member only when it differs from its default. Assigning EnableEncryptedConnectionString also
 * calls EncryptionContext to switch encryption on or off; the field initializer sets the backing
 * field directly and skips that call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// telescope全局配置
    /// </summary>
    public class GlobalSettings : BasicServiceSettings
    {
        private bool? _enableEncryptedConnectionString = DefaultEnableEncryptedConnectionString;
        public const bool DefaultEnableEncryptedConnectionString = false;

        /// <summary>
        /// 是否启当session connectionString的加密功能
        /// </summary>
        [DefaultValue(DefaultEnableEncryptedConnectionString)]
        public bool? EnableEncryptedConnectionString
        {
            get => _enableEncryptedConnectionString;
            set
            {
                _enableEncryptedConnectionString = value;
                // A null value falls back to the default false, so both null and false call
                // DisableEncryptConnectionString; only true enables it.
                if (value.GetValueOrDefault(DefaultEnableEncryptedConnectionString))
                {
                    EncryptionContext.EnableEncryptConnectionString();
                }
                else
                {
                    EncryptionContext.DisableEncryptConnectionString();
                }
            }
        }

        /// <summary>
        /// 路径前缀
        /// </summary>
        public string PathBase { get; set; }

        /// <summary>
        /// 熔断器配置
        /// </summary>
        public SchedulerConfigBase SchedulerConfig { get; set; }

        /// <summary>
        /// MonetDB集群种子节点地址列表
        /// </summary>
        public List<string> AnalysisDBSeedNodes { get;set;  } = new List<string>() {"akka.tcp://MonetDbCluster@127.0.0.1:51997"}; 

        /// <summary>
        /// akka心跳包配置
        /// </summary>
        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; } = new AkkaHeartbeatConfig();

        /// <summary>
        /// Woker认证服务器配置
        /// </summary>
        public WorkerBackend WorkerBackendConfig { get; set; } = new WorkerBackend();

        /// <summary>
        /// MonetDB种子节点地址列表是否有必要序列化
        /// </summary>
        /// <returns>是否有必要进行序列化</returns>
        public bool AnalysisDBSeedNodesNeedSerialize()
        {
            return (AnalysisDBSeedNodes != null && AnalysisDBSeedNodes.Any(s=>!string.IsNullOrWhiteSpace(s) && !string.Equals(s,"akka.tcp://MonetDbCluster@127.0.0.1:51997", StringComparison.OrdinalIgnoreCase) && !string.Equals(s,"akka.tcp://MonetDbCluster@localhost:51997", StringComparison.OrdinalIgnoreCase)));
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new GlobalSettings() {};
            //简化基础配置
            FillObject(root, node);

            // Only true is kept; false and null both become null, and because the assignment goes
            // through the setter it calls EncryptionContext again.
            if (EnableEncryptedConnectionString == true)
            {
                node.EnableEncryptedConnectionString = EnableEncryptedConnectionString.Value;
            }
            else
            {
                node.EnableEncryptedConnectionString = null;
            }

            //简化PathBase
            node.PathBase = string.IsNullOrWhiteSpace(PathBase) ? null : PathBase;

            //简化SchedulerConfig
            node.SchedulerConfig = (SchedulerConfig != null && SchedulerConfig.NeedSerialize(root))
                ? SchedulerConfig.Simplize(root) as SchedulerConfigBase
                : null;

            //简化AnalysisDBSeedNodes
            node.AnalysisDBSeedNodes = AnalysisDBSeedNodesNeedSerialize() ? AnalysisDBSeedNodes : null;

            //简化AkkaHeartbeat
            node.AkkaHeartbeat = (AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root))
                ? AkkaHeartbeat.Simplize(root) as AkkaHeartbeatConfig
                : null;

            //简化WorkerBackendConfig
            node.WorkerBackendConfig = (WorkerBackendConfig != null && WorkerBackendConfig.NeedSerialize(root))
                ? WorkerBackendConfig.Simplize(root) as WorkerBackend
                : null;

            //返回
            return node;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            //让父类也参与迁移
            return true;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.GlobalSettings node)
            {
                //迁移基础配置
                base.MigrateFromPrevious(node, root);

                // Goes through the setter, so migrating also switches EncryptionContext to match
                // the V51 value.
                EnableEncryptedConnectionString = node.EnableEncryptedConnectionString;

                PathBase = string.IsNullOrWhiteSpace(node.PathBase) ? null : node.PathBase;
                SchedulerConfig =
                    new SchedulerConfigBase().MigrateFromPrevious(node.SchedulerConfig, root) as SchedulerConfigBase;
                if (node.AnalysisDBSeedNodes != null)
                {
                    if (node.AnalysisDBSeedNodes.Any(s=> !string.Equals(s, "akka.tcp://MonetDbCluster@localhost:51997", StringComparison.OrdinalIgnoreCase)))
                    {
                        AnalysisDBSeedNodes = node.AnalysisDBSeedNodes;
                    }
                }

                // Only the server URL is carried over; the other WorkerBackend members keep their
                // defaults.
                WorkerBackendConfig = new WorkerBackend() {ServerUrl = node.IdentityServerUrl};

                return this;
            }

            // Non-V51 input returns null, after nothing on this instance has been changed.
            return null;
        }
    }
}
