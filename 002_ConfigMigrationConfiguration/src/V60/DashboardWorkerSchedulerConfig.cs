/*
 * Holds scheduler settings for the dashboard worker, with 51994 as the default local port and
 * dashboard as the single default identity. The copy constructor takes mode, hosts, ports and
 * heartbeat from another scheduler config. Migration and simplification first run the base logic,
 * then wrap its result in this type and add the identities.
 */
using System.Collections.Generic;
using CurrentVersion = ConfigMigration.Configuration.V51;

namespace ConfigMigration.Configuration.V60
{
    public class DashboardWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        public const int PORT = 51994;
        protected override int DefaultLocalPort
        {
            get
            {
                return PORT;
            }
        }

        public const string DASHBOARD = "dashboard";
        protected override List<string> DefaultIdentities
        {
            get
            {
                // A new list is built on each read, so a caller changing it does not alter later
                // defaults.
                return new List<string>() { DASHBOARD };
            }
        }

        public DashboardWorkerSchedulerConfig()
        {
        }

        public DashboardWorkerSchedulerConfig(SchedulerConfigBase config)
        {
            this.Mode = config.Mode;
            this.ServerHost = config.ServerHost;
            this.ServerPort = config.ServerPort;
            this.LocalHost = config.LocalHost;
            this.LocalPort = config.LocalPort;
            this.AkkaHeartbeat = config.AkkaHeartbeat;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            var prev = prevNode as CurrentVersion.DashboardWorkerSchedulerConfig;
            if (prev != null)
            {
                // After the base migration, LocalPort and Identities are taken straight from the
                // V51 node, replacing the LocalPort set by the copy constructor.
                return new DashboardWorkerSchedulerConfig((WorkerSchedulerConfig)base.MigrateFromPrevious(prevNode, root))
                {
                    LocalPort = prev.LocalPort,
                    Identities = prev.Identities
                };
            }

            // A node that is not a V51 DashboardWorkerSchedulerConfig, null included, returns this
            // instance unchanged.
            return this;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Identities are kept only when IdentitiesNeedSerialize reports a change.
            return new DashboardWorkerSchedulerConfig((WorkerSchedulerConfig)base.Simplize(root))
            {
                Identities = IdentitiesNeedSerialize() ? this.Identities : null
            };
        }
    }
}
