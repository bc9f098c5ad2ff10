/*
 * Defines the version-5.1 configuration nodes for remote deployment, the primary node address, the
 * analysis-database cluster bootstrap and server services, cluster clients and the MonetDB process
 * settings. Each node follows one contract: MigrateFromPrevious builds the node from the previous
 * version's node, NeedSerialize reports whether it differs from its defaults, and Simplize returns
 * a copy whose default-valued properties are nulled so that only overrides are written out. The
 * two service classes also turn their settings into colon-separated environment-variable keys in
 * MakeEnvironments, and the root SystemConfig's global seed-node list takes precedence over their
 * own. MonetDbConfig works out its default executable path, data-farm directory and launch
 * arguments once per process, based on the operating-system platform.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GrapeCity.Enterprise.Monitor.Common.Utils;

namespace ConfigMigration.Configuration.V51
{
	/// <summary>
	/// Holds the module-install timeout used during remote deployment; a null timeout is treated
	/// the same as the default.
	/// </summary>
	public class RemoteDeploymentOptions : IConfigNode
	{
		[DefaultValue(DefaultInstallModuleTimeout)]
		public int? InstallModuleTimeout { get; set; } = DefaultInstallModuleTimeout;
		/// <summary>
		/// Returns this same instance unchanged; prevNode and root are not read.
		/// </summary>
		public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			return this;
		}

		public const int DefaultInstallModuleTimeout = 300;
		/// <summary>
		/// Returns true only when a timeout is set and differs from 300; for example, 600 gives
		/// true, while 300 or null gives false.
		/// </summary>
		public bool NeedSerialize(IConfigNode root)
		{
			if (InstallModuleTimeout.HasValue) return InstallModuleTimeout.Value != DefaultInstallModuleTimeout;

			return false;
		}

		/// <summary>
		/// Produces a fresh node in which a timeout of 300 becomes null and any other value,
		/// including null, is copied as is.
		/// </summary>
		public IConfigNode Simplize(IConfigNode root)
		{
			var ret = new RemoteDeploymentOptions();
			ret.InstallModuleTimeout = InstallModuleTimeout == DefaultInstallModuleTimeout ? null : InstallModuleTimeout;

			return ret;
		}
	}

	/// <summary>
	/// Address of the primary node as host and port strings; NeedSerialize always returns true, so
	/// this node is always written out.
	/// </summary>
	public class PrimaryNode : IConfigNode
	{
		public string Host { get; set; } = "127.0.0.1";

		public string Port { get; set; } = "51986";

		/// <summary>
		/// Copies Host and Port from a V50.PrimaryNode. Any other kind of prevNode, including null,
		/// makes the method return null, and this instance is left untouched.
		/// </summary>
		public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			if (prevNode is V50.PrimaryNode prev)
			{
				Host = prev.Host;
				Port = prev.Port;
				return this;
			}

			return null;
		}

		private const string DefaultHost = "127.0.0.1";
		private const string DefaultPort = "51986";
		public bool NeedSerialize(IConfigNode root)
		{
			return true;
		}

		/// <summary>
		/// A null Host is replaced by the default host in the result, but Port is copied as is,
		/// even when it is null.
		/// </summary>
		public IConfigNode Simplize(IConfigNode root)
		{
			return new PrimaryNode
			{
				Host = Host ?? DefaultHost,
				Port = Port
			};
		}
	}

	/// <summary>
	/// Service node that starts the cluster bootstrap host; its cluster settings reach that process
	/// through the environment variables built in MakeEnvironments.
	/// </summary>
	public class MonetDBClusterBootstrap : V50.Service
	{
		[DefaultValue(DefaultName)]
		public override string Name { get; set; } = DefaultName;

		public const string DefaultName = "AnalysisDBPrimaryNode";

        [DefaultValue(DefaultUrl)]
        public override string Urls { get; set; } = DefaultUrl;

		private const string DefaultUrl = "http://localhost:51996";

		[DefaultValue(DefaultWorkingDirectory)]
		public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

		/// <summary>
		/// The working-directory default reuses the service name, so changing DefaultName also
		/// moves the default directory.
		/// </summary>
		public const string DefaultWorkingDirectory = DefaultName;

		[DefaultValue(DefaultAssembly)]
		public override string Assembly { get; set; } = DefaultAssembly;

		public const string DefaultAssembly = "Belrovan.MonetDb.Cluster.Bootstrap.Host.dll";

		/// <summary>
		/// HostName:微服务Name
		/// </summary>
		[DefaultValue(DefaultHostName)]
		public string HostName { get; set; } = DefaultHostName;

		private const string DefaultHostName = "localhost";

		[DefaultValue(DefaultPort)]
		public int? Port { get; set; } = DefaultPort;

		private const int DefaultPort = 51997;

		/// <summary>
		/// A fresh list holding one default seed address is created for each instance, so instances
		/// never share a list.
		/// </summary>
		public List<string> SeedNodes { get; set; } = new List<string> { DefaultSeedNode };

		public const string DefaultSeedNode = "akka.tcp://MonetDbCluster@localhost:51997";

		[DefaultValue(DefaultAutoDownUnreachable)]
		public string AutoDownUnreachable { get; set; } = DefaultAutoDownUnreachable;
		
		private const string DefaultAutoDownUnreachable = "10s";

		// An actor is considered as “potentially failed” if it fails to send heartbeats timely for a specific amount of time.
		// AcceptableHeartbeatPause represents how much delay in the timing of the actor’s heartbeat to be tolerated.
		// HeartbeatInterval is used to fine-tune the acceptable heartbeat pause. If the value of this parameter is increased, it will take longer to know if the actor has really crashed.

		/// <summary>
		/// time to send a heartbeat message from one to another
		/// </summary>
		[DefaultValue(DefaultHeartbeatInterval)]
		public int? HeartbeatInterval { get; set; } = DefaultHeartbeatInterval;
		public const int DefaultHeartbeatInterval = 3;
		/// <summary>
		/// A failure detector for an actor on a machine with less bandwidth should therefore be configured with a higher AcceptableHeartbeatPause value. The recommended value should be between 5 and 10.
		/// </summary>
		[DefaultValue(DefaultAcceptableHeartbeatPause)]
		public int? AcceptableHeartbeatPause { get; set; } = DefaultAcceptableHeartbeatPause;
		public const int DefaultAcceptableHeartbeatPause = 10;

		/// <summary>
		/// the more threshold value, the more failure detection becomes sensitive
		/// </summary>
		[DefaultValue(DefaultThreshold)]
		public int? Threshold { get; set; } = DefaultThreshold;

		public const int DefaultThreshold = 12;

		/// <summary>
		/// DependsOn has no default, and DependsOnNeedSerialize returns false, so this property is
		/// never written out.
		/// </summary>
		[DefaultValue(null)]
		public override List<string> DependsOn { get; set; }

		/// <summary>
		/// Returns a brand-new instance with all defaults; prevNode and root are not read.
		/// </summary>
		public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			var ret = new MonetDBClusterBootstrap();

			return ret;
		}

		/// <summary>
		/// True when the list is null, holds anything other than exactly one entry, or its single
		/// entry differs from the default ignoring case; for example, two entries give true, and
		/// the default address in upper case gives false.
		/// </summary>
		private bool SeedNodesNeedSerialize()
		{
			return SeedNodes == null || SeedNodes.Count != 1 || !string.Equals(SeedNodes[0], DefaultSeedNode, System.StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Returns false only when the base service needs nothing and every property here equals
		/// its default. A null HeartbeatInterval, AcceptableHeartbeatPause or Threshold counts as
		/// default, but a null Port does not, because null == 51997 is false for int?.
		/// </summary>
		public override bool NeedSerialize(IConfigNode root)
		{
			if (!base.NeedSerialize(root)
			    && string.Equals(Name, DefaultName)
			    && string.Equals(Urls, DefaultUrl)
			    && string.Equals(WorkingDirectory, DefaultWorkingDirectory)
			    && string.Equals(Assembly, DefaultAssembly)
			    && string.Equals(HostName, DefaultHostName)
			    && !SeedNodesNeedSerialize()
			    && Port == DefaultPort
			    && string.Equals(AutoDownUnreachable, DefaultAutoDownUnreachable)
			    && ( !HeartbeatInterval.HasValue            ||                HeartbeatInterval == DefaultHeartbeatInterval)
			    && ( !AcceptableHeartbeatPause.HasValue     || AcceptableHeartbeatPause == DefaultAcceptableHeartbeatPause)
			    && ( !Threshold.HasValue                    ||                       Threshold == DefaultThreshold))
				return false;
			return true;
		}

		/// <summary>
		/// Builds a sparse copy. FillObject(root, ret) runs first, and then each property below is
		/// set to null when it equals its default; for example, Port 51997 becomes null, while Port
		/// 52000 is kept.
		/// </summary>
		public override IConfigNode Simplize(IConfigNode root)
		{
			var ret = new MonetDBClusterBootstrap();
			FillObject(root, ret);

			ret.Name = string.Equals(Name, DefaultName) ? null : Name;
			ret.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
			ret.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
			ret.HostName = string.Equals(HostName, DefaultHostName) ? null : HostName;
			ret.Port = Port == DefaultPort ? null : Port;
			// The current list reference is passed on as is rather than copied, so the result
			// shares it with this node.
			ret.SeedNodes = SeedNodesNeedSerialize() ? SeedNodes : null;

			ret.AutoDownUnreachable = string.Equals(AutoDownUnreachable, DefaultAutoDownUnreachable) ? null : AutoDownUnreachable;
			ret.HeartbeatInterval = HeartbeatInterval == DefaultHeartbeatInterval ? null : HeartbeatInterval;
			ret.AcceptableHeartbeatPause = 
				AcceptableHeartbeatPause == DefaultAcceptableHeartbeatPause ? null : AcceptableHeartbeatPause;
			ret.Threshold                = Threshold                   == DefaultThreshold ? null : Threshold;

			return ret;
		}

		/// <summary>
		/// Overriding this to false means the dependency list is never treated as something to
		/// serialize for this service.
		/// </summary>
		protected override bool DependsOnNeedSerialize()
		{
			return false;
		}

		/// <summary>
		/// Calls the base first so the shared service variables exist, then adds or overwrites the
		/// keys specific to the bootstrap host.
		/// </summary>
		protected override void MakeEnvironments(IConfigNode root)
		{
			base.MakeEnvironments(root);
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default);
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:HostName"] = HostName;
			// Port must have a value here; .Value on a null int? throws InvalidOperationException.
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:Port"]           = Port.Value.ToString();
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:AutoDownUnreachable"] = AutoDownUnreachable;

			// root must be a V51.SystemConfig, or the cast throws InvalidCastException.
			var global            = ((V51.SystemConfig) root).GlobalSettings;
			// A non-default global seed-node list takes precedence over this node's own list; for
			// example, a global list with two addresses yields the keys SeedNodes:0 and
			// SeedNodes:1, whatever SeedNodes holds here.
			var seedNodes = global.AnalysisDBSeedNodesNeedSerialize() ? global.AnalysisDBSeedNodes : SeedNodes;
			for (int i = 0; i < seedNodes.Count; i++)
			{
				_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:SeedNodes:{i}"] = seedNodes[i];
			}

			// ToString on a null int? yields an empty string, so an unset value produces an empty
			// variable rather than an exception.
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:HeartbeatInterval"]          = HeartbeatInterval.ToString();
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:AcceptableHeartbeatPause"] = AcceptableHeartbeatPause.ToString();
			_environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:Threshold"]                      = Threshold.ToString();
		}
	}

	/// <summary>
	/// Service node for the cluster server. It mirrors the bootstrap node but also carries the
	/// MonetDB process settings, and it writes heartbeat defaults as the literals 3, 10 and 12
	/// rather than as named constants.
	/// </summary>
	public class MonetDBClusterServer : V50.Service
	{
		[DefaultValue(DefaultName)]
		public override string Name { get; set; } = DefaultName;

		public const string DefaultName = "AnalysisDBService";

		[DefaultValue(DefaultUrl)]
        public override string Urls { get; set; } = DefaultUrl;
		public const string DefaultUrl = "http://localhost:51998";

		/// <summary>
		/// Nested settings for the MonetDB process. NeedSerialize calls methods on it without a
		/// null check, so it must be non-null there, while Simplize may set it to null in the copy
		/// it returns.
		/// </summary>
		public MonetDbConfig AnalysisDBConfig { get; set; } = new MonetDbConfig();

		[DefaultValue(DefaultWorkingDirectory)]
		public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

		public const string DefaultWorkingDirectory = DefaultName;

		[DefaultValue(DefaultAssembly)]
		public override string Assembly { get; set; } = DefaultAssembly;
		public const string DefaultAssembly = "Belrovan.MonetDb.Cluster.Server.dll";

		[DefaultValue(DefaultHostName)]
		public string HostName { get; set; } = DefaultHostName;

		public const string DefaultHostName = "localhost";

		[DefaultValue(DefaultPort)]
		public int? Port { get; set; } = DefaultPort;

		public const int DefaultPort = 51999;

		public List<string> SeedNodes { get; set; } = new List<string> { DefaultSeedNode };

		public const string DefaultSeedNode = "akka.tcp://MonetDbCluster@localhost:51997";

		// An actor is considered as “potentially failed” if it fails to send heartbeats timely for a specific amount of time.
		// AcceptableHeartbeatPause represents how much delay in the timing of the actor’s heartbeat to be tolerated.
		// HeartbeatInterval is used to fine-tune the acceptable heartbeat pause. If the value of this parameter is increased, it will take longer to know if the actor has really crashed.

		/// <summary>
		/// time to send a heartbeat message from one to another
		/// </summary>
		[DefaultValue(3)]
		public int? HeartbeatInterval { get; set; } = 3;

		/// <summary>
		/// A failure detector for an actor on a machine with less bandwidth should therefore be configured with a higher AcceptableHeartbeatPause value. The recommended value should be between 5 and 10.
		/// </summary>
		[DefaultValue(10)]
		public int? AcceptableHeartbeatPause { get; set; } = 10;

		/// <summary>
		/// the more threshold value, the more failure detection becomes sensitive
		/// </summary>
		[DefaultValue(12)]
		public int? Threshold { get; set; } = 12;

		/// <summary>
		/// DependsOn has no default, and DependsOnNeedSerialize returns false, so this property is
		/// never written out.
		/// </summary>
		[DefaultValue(null)]
		public override List<string> DependsOn { get; set; }

		/// <summary>
		/// Uses the same rule as the bootstrap node: null, any count other than one, or a single
		/// entry that differs ignoring case all mean the list must be written out.
		/// </summary>
		private bool SeedNodesNeedSerialize()
		{
			return SeedNodes == null || SeedNodes.Count != 1 || !string.Equals(SeedNodes[0], DefaultSeedNode, System.StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Returns false only when the base, every scalar default, the seed list and the nested
		/// AnalysisDBConfig all report defaults; null heartbeat values count as defaults, but a
		/// null Port does not.
		/// </summary>
		public override bool NeedSerialize(IConfigNode root)
		{
			if (!base.NeedSerialize(root)
			    && string.Equals(Name, DefaultName)
			    && string.Equals(Urls, DefaultUrl)
			    && string.Equals(WorkingDirectory, DefaultWorkingDirectory)
			    && string.Equals(Assembly, DefaultAssembly)
			    && string.Equals(HostName, DefaultHostName)
			    && Port                     == DefaultPort
			    && !SeedNodesNeedSerialize()
			    && !AnalysisDBConfig.NeedSerialize(root)
			    && ( !HeartbeatInterval.HasValue ||                HeartbeatInterval == 3)
			    && ( !AcceptableHeartbeatPause.HasValue      || AcceptableHeartbeatPause == 10)
			    && ( !Threshold.HasValue                                          || Threshold == 12))
				return false;
			return true;
		}

		/// <summary>
		/// Returns a brand-new instance with all defaults; prevNode and root are not read.
		/// </summary>
		public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			var ret = new MonetDBClusterServer();

			return ret;
		}

		public override IConfigNode Simplize(IConfigNode root)
		{
			var ret = new MonetDBClusterServer();
			FillObject(root, ret);

			ret.Name = string.Equals(Name, DefaultName) ? null : Name;
			ret.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
			ret.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
			ret.HostName = string.Equals(HostName, DefaultHostName) ? null : HostName;
			ret.Port = Port == DefaultPort ? null : Port;
			ret.SeedNodes = SeedNodesNeedSerialize() ? SeedNodes : null;
			// The nested config is simplized only when it differs from its defaults; otherwise the
			// whole section is dropped as null.
			ret.AnalysisDBConfig = AnalysisDBConfig.NeedSerialize(root) ? (MonetDbConfig)AnalysisDBConfig.Simplize(root) : null;
			ret.HeartbeatInterval        = HeartbeatInterval == 3 ? null : HeartbeatInterval;
			ret.AcceptableHeartbeatPause = 
				AcceptableHeartbeatPause == 10 ? null : AcceptableHeartbeatPause;
			ret.Threshold                = Threshold                   == 12 ? null : Threshold;

			return ret;
		}

		protected override bool DependsOnNeedSerialize()
		{
			return false;
		}

		/// <summary>
		/// Calls the base first, then writes the server keys. The seed-node choice and root cast
		/// work as in the bootstrap node, so root must be a V51.SystemConfig and Port must have a
		/// value.
		/// </summary>
		protected override void MakeEnvironments(IConfigNode root)
		{
			base.MakeEnvironments(root);
			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default);
			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:HostName"] = HostName;
			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:Port"]     = Port.Value.ToString();
			
			var global            = ((V51.SystemConfig) root).GlobalSettings;
			var seedNodes = global.AnalysisDBSeedNodesNeedSerialize() ? global.AnalysisDBSeedNodes : SeedNodes;
			for (int i = 0; i < seedNodes.Count; i++)
			{
				_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:{i}"] = seedNodes[i];
			}

			// When the nested config is null, the path, argument and connection-string keys are
			// not set at all.
			if (AnalysisDBConfig != null)
			{
				_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:MonetDbPath"] = AnalysisDBConfig.Path;
				_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:MonetDbArgs"] = AnalysisDBConfig.Arguments;
				_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] = AnalysisDBConfig.ConnectionString;
			}

			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:HeartbeatInterval"]        = HeartbeatInterval.ToString();
			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:AcceptableHeartbeatPause"] = AcceptableHeartbeatPause.ToString();
			_environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:Threshold"]                    = Threshold.ToString();
		}
	}

	/// <summary>
	/// Client-side cluster settings without a port; defaults are inline literals, and the
	/// seed-address literal is repeated in both the initializer and SeedNodesNeedSerialize, so the
	/// two must change together.
	/// </summary>
	public class MonetDbClusterClientConfig : IConfigNode
	{
		[DefaultValue(DefaultHostName)]
		public string HostName { get; set; } = DefaultHostName;

		public const string DefaultHostName = "localhost";

		public List<string> SeedNodes { get; set; } = new List<string> { "akka.tcp://MonetDbCluster@localhost:51997" };

		// An actor is considered as “potentially failed” if it fails to send heartbeats timely for a specific amount of time.
		// AcceptableHeartbeatPause represents how much delay in the timing of the actor’s heartbeat to be tolerated.
		// HeartbeatInterval is used to fine-tune the acceptable heartbeat pause. If the value of this parameter is increased, it will take longer to know if the actor has really crashed.

		/// <summary>
		/// time to send a heartbeat message from one to another
		/// </summary>
		[DefaultValue(3)]
		public int? HeartbeatInterval { get; set; } = 3;

		/// <summary>
		/// A failure detector for an actor on a machine with less bandwidth should therefore be configured with a higher AcceptableHeartbeatPause value. The recommended value should be between 5 and 10.
		/// </summary>
		[DefaultValue(10)]
		public int? AcceptableHeartbeatPause { get; set; } = 10;

		/// <summary>
		/// the more threshold value, the more failure detection becomes sensitive
		/// </summary>
		[DefaultValue(12)]
		public int? Threshold { get; set; } = 12;

		/// <summary>
		/// Returns a brand-new instance with defaults; prevNode and root are not read. The method
		/// is virtual so that port-aware subclasses can extend it.
		/// </summary>
		public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			var ret = new MonetDbClusterClientConfig();

			return ret;
		}

		private bool SeedNodesNeedSerialize()
		{
			return SeedNodes == null || SeedNodes.Count != 1 || !string.Equals(SeedNodes[0], "akka.tcp://MonetDbCluster@localhost:51997", System.StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Returns false only when the host, seed list and heartbeat values all match their
		/// defaults, with null heartbeat values treated as defaults.
		/// </summary>
		public virtual bool NeedSerialize(IConfigNode root)
		{
			if (string.Equals(HostName, DefaultHostName)
			    && !SeedNodesNeedSerialize()
			    && ( !HeartbeatInterval.HasValue            || HeartbeatInterval        == 3)
			    && ( !AcceptableHeartbeatPause.HasValue     || AcceptableHeartbeatPause == 10)
			    && ( !Threshold.HasValue                    || Threshold == 12))
				return false;
			return true;
		}

		/// <summary>
		/// Each default-valued property becomes null in a new MonetDbClusterClientConfig, and a
		/// non-default seed list is passed on by reference.
		/// </summary>
		public virtual IConfigNode Simplize(IConfigNode root)
		{
			var ret = new MonetDbClusterClientConfig();

			ret.HostName = string.Equals(HostName, DefaultHostName) ? null : HostName;
			ret.SeedNodes = SeedNodesNeedSerialize() ? SeedNodes : null;
			ret.HeartbeatInterval = HeartbeatInterval == 3 ? null : HeartbeatInterval;
			ret.AcceptableHeartbeatPause =
				AcceptableHeartbeatPause == 10 ? null : AcceptableHeartbeatPause;
			ret.Threshold                = Threshold                   == 12 ? null : Threshold;
			return ret;
		}
	}

	/// <summary>
	/// Adds a port whose default each subclass supplies through DefaultPort.
	/// </summary>
	public abstract class MonetDbClusterClientConfigBase : MonetDbClusterClientConfig
	{
		protected abstract int DefaultPort { get; }

		public int? Port { get; set; }

		/// <summary>
		/// Calls the abstract DefaultPort during construction, before the subclass constructor body
		/// runs, so an override must return a value without relying on subclass instance state.
		/// </summary>
		protected MonetDbClusterClientConfigBase()
		{
			Port = DefaultPort;
		}

		public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			var ret = (MonetDbClusterClientConfig)base.MigrateFromPrevious(prevNode, root);

			return ret;
		}

		/// <summary>
		/// Returns false only when the base reports defaults and the port is null or equal to
		/// DefaultPort; for example, a subclass default of 8000 with Port 8001 gives true.
		/// </summary>
		public override bool NeedSerialize(IConfigNode root)
		{
			if (!base.NeedSerialize(root)
			    && (!Port.HasValue || Port == DefaultPort))
				return false;
			return true;
		}

		/// <summary>
		/// Delegates to the base, so the result is a MonetDbClusterClientConfig built from the base
		/// properties only.
		/// </summary>
		public override IConfigNode Simplize(IConfigNode root)
		{
			return (MonetDbClusterClientConfig)base.Simplize(root);
		}
	}

	/// <summary>
	/// Path, arguments and connection string used to start and reach the MonetDB server process;
	/// all three defaults are static and are computed on first use of the type.
	/// </summary>
	public class MonetDbConfig : IConfigNode
	{
		private const string DefaultHost = "localhost";
		private const int DefaultPort = 54321;
		private const string DefaultUserName = "monetdb";
		private const string DefaultPassword = "monetdb";
		private const string DefaultDatabase = "wyndw";

		/// <summary>
		/// The connection string is assembled from the private host, port, user, password and
		/// database constants above.
		/// </summary>
		private static readonly string DefaultConnString = GetConnectionString();

		public string Path { get; set; } = DefaultDbPath;

		public string Arguments { get; set; } = DefaultArguments;

		public string ConnectionString { get; set; } = DefaultConnString;

		/// <summary>
		/// Returns a brand-new instance with the platform defaults; prevNode and root are not read.
		/// </summary>
		public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
		{
			var ret = new MonetDbConfig();

			return ret;
		}

		/// <summary>
		/// Uses ordinal string equality, so a null Path, Arguments or ConnectionString counts as
		/// different from the default and makes the node need serializing.
		/// </summary>
		public bool NeedSerialize(IConfigNode root)
		{
			return !string.Equals(Path, DefaultDbPath)
				   || !string.Equals(Arguments, DefaultArguments)
				   || !string.Equals(ConnectionString, DefaultConnString);
		}

		/// <summary>
		/// Null, empty and default values all become null, so an empty string and the default are
		/// both dropped from the output.
		/// </summary>
		public IConfigNode Simplize(IConfigNode root)
		{
		    var ret = new MonetDbConfig
		    {
		        Path             = string.IsNullOrEmpty(Path) || Path.Equals(DefaultDbPath) ? null : Path,
		        Arguments        = string.IsNullOrEmpty(Arguments) || Arguments.Equals(DefaultArguments) ? null : Arguments,
		        ConnectionString = string.IsNullOrEmpty(ConnectionString) || ConnectionString.Equals(DefaultConnString) ? null : ConnectionString
		    };

		    return ret;
		}

		/// <summary>
		/// On PlatformID.Unix, returns a fixed system path; on any other platform, returns the
		/// executable under a MonetDB folder next to this assembly, with FileInfo.FullName
		/// resolving the ".." segment into an absolute path.
		/// </summary>
		private static string GetDbPath()
		{
			string path = "/usr/bin/mserver5";// Linux executable file
			if (System.Environment.OSVersion.Platform != System.PlatformID.Unix)
			{
				path = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"../MonetDB/bin/mserver5.exe");
				path = new FileInfo(path).FullName;
			}

			return path;
		}
		/// <summary>
		/// Outside Unix, returns the MonetDB folder next to this assembly;
		/// Directory.CreateDirectory creates it if it is missing and returns its absolute path, so
		/// loading this type can create a directory on disk.
		/// </summary>
		private static string GetDbFarmPath()
		{
			string path = "/var/monetdb5/dbfarm";  // Linux data dbpath
			if (System.Environment.OSVersion.Platform != System.PlatformID.Unix)
			{
				path = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"../MonetDB");
				path = Directory.CreateDirectory(path).FullName;
			}

			return path;
		}

		private static string GetConnectionString()
		{
			return string.Format("host={0};port={1};username={2};password={3};database={4};", DefaultHost, DefaultPort, DefaultUserName, DefaultPassword, DefaultDatabase);
		}

		/// <summary>
		/// Chooses the argument format by platform, on the same Unix test as the path helpers, so
		/// paths and arguments always agree.
		/// </summary>
		private static string GetArguments()
		{
			if (System.Environment.OSVersion.Platform != System.PlatformID.Unix)
			{
				return GetWindowsArguments();
			}
			else
			{

				return GetLinuxArguments();

			}
		}

				/// <summary>
				/// Builds the Linux arguments, with the database directory under the data farm, a
				/// client limit of 200, the default port and listening on all addresses.
				/// </summary>
				private static string GetLinuxArguments()
				{
					string path = System.IO.Path.Combine(DefaultDbFarmPath, DefaultDatabase); // Linux dbpath
					string arguments = string.Format("--dbpath={0} --set max_clients=200 --set mapi_port={1} --set mapi_open=true --set mapi_listenaddr=0.0.0.0 --set embedded_py=false", path, DefaultPort);
			        var monetVaultKeyFile = System.IO.Path.Combine(path, ".vaultkey");
			        // The vault-key option is added only if the key file already exists when the
			        // type is loaded; a file created later is not picked up by these defaults.
			        if (System.IO.File.Exists(monetVaultKeyFile))
			            arguments += " --set monet_vault_key=" + monetVaultKeyFile;
			        return arguments;
				}

				/// <summary>
				/// Builds the non-Unix arguments; both the install prefix and the exec prefix point
				/// at the data-farm folder, and every value is quoted so that paths with spaces
				/// survive.
				/// </summary>
				private static string GetWindowsArguments()
				{
					string prefix = DefaultDbFarmPath;
					string path = System.IO.Path.Combine(DefaultDbFarmPath, DefaultDatabase);  
					string arguments = string.Format("--set \"prefix={0}\" --set embedded_py=false --set \"exec_prefix={1}\" \"--dbpath={2}\" --set \"mapi_open=true\" --set \"mapi_listenaddr=all\" --set \"mapi_port={3}\"", prefix, prefix, path, DefaultPort);
					return arguments;
				}
		/// <summary>
		/// Static initializers run in textual order, so DefaultDbFarmPath must stay above
		/// DefaultArguments, because GetArguments reads it; if the order were swapped, GetArguments
		/// would see null.
		/// </summary>
		private static readonly string DefaultDbPath = GetDbPath();

		private static readonly string DefaultDbFarmPath = GetDbFarmPath();

		private static readonly string DefaultArguments = GetArguments();
	}
}
