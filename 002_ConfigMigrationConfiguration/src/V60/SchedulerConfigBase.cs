/*
 * Holds the scheduler connection settings shared by the scheduler service and the workers: mode,
 * server and local host and port, and heartbeat. MigrateFromPrevious maps three different V51
 * shapes onto these fields, clearing hosts that only name the local machine so that they fall back
 * to defaults later. NeedSerialize and Simplize treat blank or default values, and a local host
 * equal to the cluster node's host, as unchanged. The static Get methods resolve each effective
 * value in layers (this node, then a global node, then a built-in default or the cluster node's
 * host), and callers in MakeEnvironments rely on this order.
 */
using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    public class SchedulerConfigBase : IConfigNode
    {
        public const String DefaultMode = "OutProcess";
        public const String DefaultServerHost = "127.0.0.1";
        public const Int32 DefaultServerPort = 51991;
        public const String DefaultLocalHost = "127.0.0.1";

        #region Properties
        public String Mode { get; set; }

        public String ServerHost { get; set; }

        /// <summary>
        /// Nullable so that "not set" can be told apart from an explicit value and fall through to
        /// the global or default value.
        /// </summary>
        public Int32? ServerPort { get; set; }

        public String LocalHost { get; set; }

        public Int32? LocalPort { get; set; }

        [DefaultValue(typeof(AkkaHeartbeatConfig), null)]
        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }

        #endregion

        #region ctor

        public SchedulerConfigBase() : base() { }

        /// <summary>
        /// Sets only LocalPort; the other fields stay null, which the Get methods treat as "use
        /// global or default".
        /// </summary>
        public SchedulerConfigBase(Int32? localPort) : this()
        {
            this.LocalPort = localPort;
        }

        #endregion

        #region methods


        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // GlobalSchedulerService copies its host name without the localhost filter, clears
            // LocalPort, and leaves LocalHost untouched.
            if (prevNode is V51.GlobalSchedulerService prev1)
            {
                this.Mode = prev1.Mode;
                this.ServerHost = prev1.HostName;
                this.ServerPort = prev1.Port;
                this.LocalPort = null;
                var akkaHeartbeat = new AkkaHeartbeatConfig(prev1.HeartbeatInterval, prev1.AcceptableHeartbeatPause, prev1.Threshold);
                this.AkkaHeartbeat = akkaHeartbeat.NeedSerialize(root) ? akkaHeartbeat : null;
            }
            else if (prevNode is V51.ServerSchedulerConfig prev2)
            {
                this.Mode = prev2.Mode;
                this.ServerHost = (String.IsNullOrEmpty(prev2.ServerHost) || prev2.ServerHost.Equals("localhost", StringComparison.OrdinalIgnoreCase) || prev2.ServerHost.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)) ? null : prev2.ServerHost; // Nullable vs Default
                this.ServerPort = prev2.ServerPort;
                this.LocalHost = (String.IsNullOrEmpty(prev2.LocalHost) || prev2.LocalHost.Equals("localhost", StringComparison.OrdinalIgnoreCase) || prev2.LocalHost.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)) ? null : prev2.LocalHost; // Nullable vs Default
                this.LocalPort = prev2.LocalPort;
                var akkaHeartbeat = new AkkaHeartbeatConfig(prev2.HeartbeatInterval, prev2.AcceptableHeartbeatPause, prev2.Threshold);
                // The heartbeat is kept only when it differs from its defaults; otherwise it stays
                // null.
                this.AkkaHeartbeat = akkaHeartbeat.NeedSerialize(root) ? akkaHeartbeat : null;
            }
            else if (prevNode is V51.WorkerSchedulerConfig prev3)
            {
                // This shape has no Mode field, so Mode keeps whatever value this instance already
                // had.
                this.ServerHost = (String.IsNullOrEmpty(prev3.ServerHost) || prev3.ServerHost.Equals("localhost", StringComparison.OrdinalIgnoreCase) || prev3.ServerHost.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)) ? null : prev3.ServerHost; // Nullable vs Default
                this.ServerPort = prev3.ServerPort;
                this.LocalHost = (String.IsNullOrEmpty(prev3.LocalHost) || prev3.LocalHost.Equals("localhost", StringComparison.OrdinalIgnoreCase) || prev3.LocalHost.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)) ? null : prev3.LocalHost; // Nullable vs Default
                this.LocalPort = prev3.LocalPort;
                var akkaHeartbeat = new AkkaHeartbeatConfig(prev3.HeartbeatInterval, prev3.AcceptableHeartbeatPause, prev3.Threshold);
                this.AkkaHeartbeat = akkaHeartbeat.NeedSerialize(root) ? akkaHeartbeat : null;
            }
            // An unrecognised prevNode leaves every field as it was and still returns this.
            return this;
        }
        public virtual Boolean NeedSerialize(IConfigNode root)
        {
            String clusterNodeIp;
            // Both a V51 and a V60 root are accepted, because this method also runs during
            // migration; any other root type throws on the cast.
            if (root is V51.SystemConfig v51Root)
            {
                clusterNodeIp = v51Root.Cluster.Host;
            }
            else
            {
                clusterNodeIp = ((SystemConfig)root).Cluster.Host;
            }

            // Each part is unchanged when blank or equal to its default; LocalHost is also
            // unchanged when it equals the cluster host. LocalPort is not checked here and is left
            // to subclasses.
            return !(String.IsNullOrWhiteSpace(Mode) || DefaultMode.Equals(Mode, StringComparison.OrdinalIgnoreCase))
                   || !(String.IsNullOrWhiteSpace(ServerHost) || DefaultServerHost.Equals(ServerHost))
                   || !(null == ServerPort || DefaultServerPort == ServerPort)
                   || !(String.IsNullOrWhiteSpace(LocalHost) || DefaultLocalHost.Equals(LocalHost) || String.Equals(LocalHost, clusterNodeIp))
                   || AkkaHeartbeat?.NeedSerialize(root) == true;
        }

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            // LocalPort is not set in the simplified node, so it stays null.
            var node = new SchedulerConfigBase
            {
                Mode = String.IsNullOrWhiteSpace(Mode) || DefaultMode.Equals(Mode, StringComparison.OrdinalIgnoreCase) ? null : Mode,
                ServerHost = String.IsNullOrWhiteSpace(ServerHost) || DefaultServerHost.Equals(ServerHost, StringComparison.OrdinalIgnoreCase) ? null : ServerHost,
                ServerPort = (null == ServerPort || DefaultServerPort == ServerPort) ? null : ServerPort,
                LocalHost = String.IsNullOrWhiteSpace(LocalHost) || DefaultLocalHost.Equals(LocalHost, StringComparison.OrdinalIgnoreCase) || Utils.EqualToClusterNodeIp(LocalHost, root) ? null : LocalHost,
                AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root) ? (AkkaHeartbeatConfig)AkkaHeartbeat.Simplize(root) : null,
            };
            return node;
        }

        public static String GetMode(SchedulerConfigBase current, SchedulerConfigBase @global)
        {
            return current?.Mode
                   ?? @global?.Mode
                   ?? DefaultMode;
        }

        public static String GetServerHost(SchedulerConfigBase current, SchedulerConfigBase @global, String clusterNodeIp)
        {
            // Unlike the port, the host falls back to the cluster node's host rather than to
            // DefaultServerHost.
            return current?.ServerHost
                   ?? @global?.ServerHost ?? clusterNodeIp;
        }

        public static Int32 GetServerPort(SchedulerConfigBase current, SchedulerConfigBase @global)
        {
            return current?.ServerPort
                   ?? @global?.ServerPort
                   ?? DefaultServerPort;
        }

        public static String GetLocalHost(SchedulerConfigBase current, SchedulerConfigBase @global, String clusterNodeIp)
        {
            return current?.LocalHost
                   ?? @global?.LocalHost ?? clusterNodeIp;
        }

        /// <summary>
        /// There is no global level for the local port; each worker type passes its own default.
        /// </summary>
        public static Int32 GetLocalPort(SchedulerConfigBase current, Int32 defaultPort)
        {
            return current?.LocalPort
                   ?? defaultPort;
        }
        #endregion
    }
}
