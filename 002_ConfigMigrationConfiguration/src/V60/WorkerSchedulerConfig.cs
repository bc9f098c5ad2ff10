/*
 * Adds worker-specific scheduler settings, a local port and a list of identities, whose defaults
 * are supplied by subclasses through two virtual properties. The constructor seeds both fields
 * from those defaults, and NeedSerialize, IdentitiesNeedSerialize and Simplize compare against
 * them, so a subclass must override both for these checks to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class WorkerSchedulerConfig : SchedulerConfigBase
    {
        #region override

        protected virtual Int32 DefaultLocalPort { get; }

        protected virtual List<String> DefaultIdentities { get; }

        #endregion

        #region Properties

        public List<String> Identities { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// The virtual defaults are read during construction, so subclass overrides must not rely
        /// on their own instance fields; the identity list is copied so that later edits do not
        /// change the default.
        /// </summary>
        protected WorkerSchedulerConfig() : base()
        {
            LocalPort = DefaultLocalPort;
            Identities = DefaultIdentities == null ? null : new List<String>(DefaultIdentities);
        }

        #endregion

        #region methods


        public Boolean IdentitiesNeedSerialize()
        {
            // The comparison ignores order and uses case-sensitive Contains: with default
            // ["reporting"], ["Reporting"] gives true and ["reporting","reporting"] gives true
            // because the count differs. Null always gives true.
            return null == Identities
                     || Identities.Count != DefaultIdentities.Count
                     || Identities.Any(i => !DefaultIdentities.Contains(i));
        }

        #region interface IConfigNode

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.WorkerSchedulerConfig prev)
            {
                // The base call handles the V51 worker branch (hosts, ports and heartbeat);
                // LocalPort is then set again and the identities are copied with ToList.
                base.MigrateFromPrevious(prev, root);

                this.LocalPort = prev.LocalPort;
                this.Identities = prev.Identities?.ToList();
            }
            return this;
        }

        public override Boolean NeedSerialize(IConfigNode root)
        {
            // A null LocalPort compares as unequal to the default, so it counts as changed.
            return base.NeedSerialize(root) || (this.LocalPort != DefaultLocalPort || IdentitiesNeedSerialize());
        }
        public override IConfigNode Simplize(IConfigNode root)
        {
            // The base result already has the default hosts, mode and heartbeat nulled out; its
            // fields are copied across unchanged.
            var @base = (SchedulerConfigBase)base.Simplize(root);
            var node = new WorkerSchedulerConfig
            {
                //@base
                Mode = @base.Mode,
                ServerHost = @base.ServerHost,
                ServerPort = @base.ServerPort,
                LocalHost = @base.LocalHost,
                LocalPort = @base.LocalPort,
                AkkaHeartbeat = @base.AkkaHeartbeat,
                //other
                Identities = IdentitiesNeedSerialize() && Identities != null ? new List<String>(Identities) : null,
            };
            return node;
        }

        #endregion

        #endregion
    }
}
