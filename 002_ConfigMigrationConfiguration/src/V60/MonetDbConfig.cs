using System;
using System.IO;
using System.Reflection;
namespace ConfigMigration.Configuration.V60
{

    public class MonetDbConfig : IConfigNode
    {
        /// <summary>
        /// Built with no host argument, so it uses DefaultHost. The const fields it reads are
        /// available before any static initializer runs.
        /// </summary>
        public static readonly string DefaultConnString = GetConnectionString();

        private static readonly string DefaultDbPath = GetDbPath();
        /// <summary>
        /// On non-Unix platforms, initializing this field creates the data folder on disk.
        /// </summary>
        private static readonly string DefaultDbFarmPath = GetDbFarmPath();
        /// <summary>
        /// Must stay below DefaultDbFarmPath, because static fields initialize in text order and
        /// both argument builders read the farm path. Moved above it, that field would still be
        /// null, and Path.Combine would throw.
        /// </summary>
        private static readonly string DefaultArguments = GetArguments();

        private const string DefaultHost = "127.0.0.1";
        private const int DefaultPort = 54321;
        private const string DefaultUserName = "monetdb";
        private const string DefaultPassword = "monetdb";
        private const string DefaultDatabase = "wyndw";

        public string Path { get; set; } = DefaultDbPath;

        public string Arguments { get; set; } = DefaultArguments;

        public string ConnectionString { get; set; } = DefaultConnString;

        public MaintenanceConfig MaintenanceConfig { get; set; } = new MaintenanceConfig();

        /// <summary>
        /// Only the three string values are taken. MaintenanceConfig keeps its fresh default, and a
        /// non-V51 input leaves everything unchanged.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is ConfigMigration.Configuration.V51.MonetDbConfig node)
            {
                Path = node.Path;
                Arguments = node.Arguments;
                ConnectionString = node.ConnectionString;
                return this;
            }

            return this;
        }

        /// <summary>
        /// Returns false only when path and arguments equal their defaults, the connection string
        /// matches one of the three default forms, and MaintenanceConfig is null or unchanged. All
        /// comparisons are ordinal.
        /// </summary>
        public bool NeedSerialize(IConfigNode root)
        {
            var defaultConnectionString = GetConnectionString(((SystemConfig)root).Cluster.Host);
            var defaultConnectionString2 = GetConnectionString("localhost");
            return !(string.Equals(Path, DefaultDbPath) && string.Equals(Arguments, DefaultArguments)
                                                        && (string.Equals(ConnectionString, DefaultConnString) ||
                                                            string.Equals(ConnectionString, defaultConnectionString) || string.Equals(ConnectionString, defaultConnectionString2)) &&
                   (MaintenanceConfig == null || !MaintenanceConfig.NeedSerialize(root)));
        }

        /// <summary>
        /// Unlike NeedSerialize, this also turns empty strings into null.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            var defaultConnectionString = GetConnectionString(((SystemConfig)root).Cluster.Host);
            var defaultConnectionString2 = GetConnectionString("localhost");
            return new MonetDbConfig
            {
                Path = string.IsNullOrEmpty(Path) || Path.Equals(DefaultDbPath) ? null : Path,
                Arguments = string.IsNullOrEmpty(Arguments) || Arguments.Equals(DefaultArguments)
                    ? null
                    : Arguments,
                ConnectionString = string.IsNullOrEmpty(ConnectionString)
                                   || ConnectionString.Equals(DefaultConnString) || ConnectionString.Equals(defaultConnectionString) ||
                                   ConnectionString.Equals(defaultConnectionString2)
                    ? null
                    : ConnectionString,
                MaintenanceConfig = MaintenanceConfig != null && MaintenanceConfig.NeedSerialize(root) ? ((MaintenanceConfig)MaintenanceConfig.Simplize(root)) : null
            };
        }

        private static string GetDbPath()
        {
            var tmp = @"/usr/bin/mserver5";
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                // The path is resolved next to the running assembly. FullName then removes the
                // "..". For an assembly in C:\app\bin, the result is
                // C:\app\MonetDB\bin\mserver5.exe.
                tmp = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"../MonetDB/bin/mserver5.exe");
                tmp = new FileInfo(tmp).FullName;
            }

            return tmp;
        }

        private static string GetDbFarmPath()
        {
            var tmp = @"/var/monetdb5/dbfarm";
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                tmp = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"../MonetDB");
                // CreateDirectory makes the folder if it is missing and returns it with a full,
                // normalized path.
                tmp = Directory.CreateDirectory(tmp).FullName;
            }

            return tmp;
        }

        public static string GetConnectionString(string specifiedIp = null)
        {
            return string.Format("host={0};port={1};username={2};password={3};database={4};", specifiedIp ?? DefaultHost, DefaultPort, DefaultUserName, DefaultPassword, DefaultDatabase);
        }

        private static string GetArguments()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return GetWindowsArguments();
            }

            return GetLinuxArguments();
        }

        private static string GetLinuxArguments()
        {
            var dbPath = System.IO.Path.Combine(DefaultDbFarmPath, DefaultDatabase);
            var tmp = $"--dbpath={dbPath} --set max_clients=200 --set mapi_port={DefaultPort} --set mapi_open=true --set mapi_listenaddr=0.0.0.0 --set embedded_py=false";
            // The key file is checked once, during static initialization. A key file added later
            // does not change the default arguments until the process restarts.
            var keyFile = System.IO.Path.Combine(dbPath, ".vaultkey");
            if (System.IO.File.Exists(keyFile))
            {
                tmp += $" --set monet_vault_key={keyFile}";
            }

            return tmp;
        }

        private static string GetWindowsArguments()
        {
            var farm = DefaultDbFarmPath;
            var dbPath = System.IO.Path.Combine(DefaultDbFarmPath, DefaultDatabase);
            // The paths are quoted because Windows paths may contain spaces.
            return $"--set \"prefix={farm}\" --set embedded_py=false --set \"exec_prefix={farm}\" " +
                   $"\"--dbpath={dbPath}\" --set \"mapi_open=true\" --set" +
                   $" \"mapi_listenaddr=all\" --set \"mapi_port={DefaultPort}\"";
        }
    }
}
