/*
 * Supplies the reporting defaults to WorkerSchedulerConfig: local port 51992 and the single
 * identity "reporting". It migrates and simplizes by letting the base class do the work, then
 * copying the result into a new instance of this type.
 */
using System;
using System.Collections.Generic;

namespace ConfigMigration.Configuration.V60
{
    public class ReportingWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        public const int PORT = 51992;
        public const string REPORTING = "reporting";

        #region override

        protected override Int32 DefaultLocalPort => PORT;

        protected override List<String> DefaultIdentities => new List<String> { REPORTING };

        #endregion

        #region ctor
        public ReportingWorkerSchedulerConfig() : base()
        {
        }
        /// <summary>
        /// The implicit base constructor first sets the reporting defaults; the fields below then
        /// overwrite them, so LocalPort takes config's value, even null, while Identities keeps the
        /// default list.
        /// </summary>
        public ReportingWorkerSchedulerConfig(SchedulerConfigBase config)
        {
            this.Mode = config.Mode;

            this.ServerHost = config.ServerHost;
            this.ServerPort = config.ServerPort;

            this.LocalHost = config.LocalHost;
            this.LocalPort = config.LocalPort;

            this.AkkaHeartbeat = config.AkkaHeartbeat;
        }

        #endregion

        #region methods

        /// <summary>
        /// Any input other than a V51 reporting scheduler config returns this instance unchanged
        /// rather than null.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.ReportingWorkerSchedulerConfig prev)
            {
                // The base call fills this instance; its result is copied, and LocalPort and
                // Identities are then taken straight from the V51 node.
                return new ReportingWorkerSchedulerConfig((WorkerSchedulerConfig)base.MigrateFromPrevious(prev, root))
                {
                    LocalPort = prev.LocalPort,
                    Identities = prev.Identities
                };
            }

            return this;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Identities are set here because the copy constructor does not take them from the
            // base result.
            return new ReportingWorkerSchedulerConfig((WorkerSchedulerConfig)base.Simplize(root))
            {
                Identities = IdentitiesNeedSerialize() ? Identities : null,
            };
        }
        #endregion
    }
}
