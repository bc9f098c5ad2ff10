/*
 * Models the main server's entry in the version 3.0 configuration. It uses the same migrate,
 * simplify, needs-serialize and environment-building calls as the other service nodes, and
 * delegates the data extraction, storage, scheduling and upload sections to their own node types.
 * The plugin list gets special handling. Migration merges the built-in plugin paths with the old
 * ones and keeps only files that exist. The list is written only when it differs from the built-in
 * set. MakeEnvironments turns directory and plugin paths into paths relative to the parent
 * directory.
 */
using ConfigMigration.Configuration.V20;
using DockerVersionConfigure;
using ExtendedXmlSerialization.ContentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ConfigMigration.Configuration.V30
{
    public class Server : Service
    {
        internal const string DefaultName = "Server";
        internal const int DefaultPort = 51981;
        internal const string DefaultUrl = "http://*:51981";
        internal const string DefaultWorkingDirectory = "Server";
        internal const string DefaultAssembly = "Belrovan.Server.dll";
        internal const string DefaultPortalUrl = "http://localhost:51980";
        internal const string DefaultDataProviders = "DataProviders";
        internal const string DefaultPortalUri = "http://localhost:51980";

        /// <summary>
        /// A static list shared by all instances. Each new Server gets its own copy, so editing an
        /// instance's Plugins leaves this list unchanged. PluginsNeedSerialize and MigratePlugins
        /// both compare against it.
        /// </summary>
        private static List<string> DefaultPlugins = new List<string>
        {
            "Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll",
            "Plugins/Reporting/Belrovan.Reporting.Plugin.dll",
            "Plugins/Dataset/Belrovan.Dataset.Plugin.dll",
            "Plugins/Account/Belrovan.Account.Plugin.dll"
        };

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrl;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// Unlike the other services, there is no default dependency, so null is the default state.
        /// </summary>
        public override List<string> DependsOn { get; set; }

        public List<string> Plugins { get; set; } = new List<string>(DefaultPlugins);

        public DataExtraction DataExtraction { get; set; } = new DataExtraction();

        public ServerStorage Storage { get; set; } = new ServerStorage();

        public ServerScheduling Scheduling { get; set; } = new ServerScheduling();

        public ServerUpload Upload { get; set; } = new ServerUpload();

        [DefaultValue(DefaultDataProviders)]
        public string DataProviderDirectory { get; set; } = DefaultDataProviders;

        [DefaultValue(DefaultPortalUri)]
        public string PortalUri { get; set; } = DefaultPortalUri;

        protected override bool DependsOnNeedSerialize()
        {
            // Returns true only when at least one non-empty name is present; null, [] and [""] all
            // count as default.
            return DependsOn != null && DependsOn.Any(d => !string.IsNullOrEmpty(d));
        }

        private bool PluginsNeedSerialize()
        {
            // Returns false only when the counts match and every default path appears by exact,
            // case-sensitive match, in any order. The four defaults reordered give false. Three of
            // them give true. Four entries with one default duplicated and another missing also
            // give true. Null gives true.
            return Plugins == null || DefaultPlugins.Count != Plugins.Count || DefaultPlugins.Any(dp => !Plugins.Any(p => p.Equals(dp)));
        }

        /// <summary>
        /// Returns a fresh Server with defaults nulled. Every nested section must be non-null,
        /// because each is asked NeedSerialize without a null check.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var newNode = new Server();
            FillObject(root, newNode);
            newNode.Name = string.Equals(Name, DefaultName) ? null : Name;
            newNode.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            newNode.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            newNode.DataProviderDirectory = string.Equals(DataProviderDirectory, DefaultDataProviders) ? null : DataProviderDirectory;
            newNode.PortalUri = string.Equals(PortalUri, DefaultPortalUri) ? null : PortalUri;
            newNode.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null;
            newNode.Plugins = PluginsNeedSerialize() ? Plugins?.Where(p => !string.IsNullOrEmpty(p)).Select(p => p).ToList() : null;
            newNode.DataExtraction = DataExtraction.NeedSerialize(root) ? (DataExtraction)DataExtraction.Simplize(root) : null;
            newNode.Storage = Storage.NeedSerialize(root) ? (ServerStorage)Storage.Simplize(root) : null;
            newNode.Scheduling = Scheduling.NeedSerialize(root) ? (ServerScheduling)Scheduling.Simplize(root) : null;
            newNode.Upload = Upload.NeedSerialize(root) ? (ServerUpload)Upload.Simplize(root) : null;
            return newNode;
        }

        /// <summary>
        /// Starts with the defaults, appends the old plugins, and keeps each path whose file exists
        /// under "../" relative to the current directory. Duplicates are then removed ignoring
        /// case, and the first occurrence is kept, so a default's spelling wins over an old entry
        /// differing only in case. A default whose file is missing is dropped too. A null old list
        /// yields only the defaults that exist.
        /// </summary>
        private List<string> MigratePlugins(List<string> plugins)
        {
            var allPlugins = plugins == null ? DefaultPlugins : DefaultPlugins.Concat(plugins);
            return allPlugins.Where(p => File.Exists(Path.Combine("../", p))).Distinct(System.StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Returns null for a null previous node. Otherwise it requires a V20.Server, copies its
        /// values (nulls included) into this instance and returns this.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var oldNode = (V20.Server)prevNode;
                Name = oldNode.Name;
                WorkingDirectory = oldNode.WorkingDirectory;
                Assembly = oldNode.Assembly;
                DataProviderDirectory = oldNode.DataProviderDirectory;
                PortalUri = oldNode.PortalUri;
                DependsOn = oldNode.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                // The migrated list can gain defaults that the old list lacked, as long as their
                // files exist.
                Plugins = MigratePlugins(oldNode.Plugins);
                DataExtraction = (DataExtraction)new DataExtraction().MigrateFromPrevious(oldNode.DataExtraction, root);
                Storage = (ServerStorage)new ServerStorage().MigrateFromPrevious(oldNode.Storage, root);
                Scheduling = (ServerScheduling)new ServerScheduling().MigrateFromPrevious(oldNode.Scheduling, root);
                Upload = (ServerUpload)new ServerUpload().MigrateFromPrevious(oldNode.Upload, root);
                return this;
            }
            return null;
        }

        /// <summary>
        /// Urls counts as changed whenever it is non-empty. The plugin and nested-section checks
        /// are delegated as in Simplize.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) ||
                                                            !string.Equals(Name, DefaultName) ||
                                                            !string.IsNullOrEmpty(Urls) ||
                                                            !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                                                            !string.Equals(Assembly ,DefaultAssembly) ||
                                                            !string.Equals(PortalUri, DefaultPortalUri) ||
                                                            !string.Equals(DataProviderDirectory, DefaultDataProviders) ||
                                                            DependsOnNeedSerialize() ||
                                                            PluginsNeedSerialize() ||
                                                            DataExtraction.NeedSerialize(root) ||
                                                            Storage.NeedSerialize(root) ||
                                                            Scheduling.NeedSerialize(root) ||
                                                            Upload.NeedSerialize(root);

        /// <summary>
        /// Adds server keys after the base class's keys. Storage, Scheduling, DataExtraction,
        /// Upload and Plugins must all be non-null here.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            _environmentVariables["Storage:Engine"] = Storage.Engine;
            _environmentVariables["Storage:ConnectionString"] = Storage.ConnectionString;
            // Path.Combine puts ".." in front using the platform separator, so "DataProviders"
            // becomes "../DataProviders" with '/' separators. Plugin paths below get the same
            // prefix.
            _environmentVariables["DataProviders:Directories:0"] = Path.Combine("..", DataProviderDirectory);
            _environmentVariables["Portal:PortalUri"] = PortalUri;
            _environmentVariables["Scheduling:Engine"] = Scheduling.Engine;
            _environmentVariables["DataExtraction:StorageType"] = DataExtraction.StorageType;
            _environmentVariables["DataExtraction:ConnectionString"] = DataExtraction.ConnectionString;
            _environmentVariables["Upload:TempDirectoryPath"] = Upload.TempDirectory;
            // Each plugin path becomes an indexed key, starting from 0 and following list order.
            for (int i = 0; i < Plugins.Count; i++)
            {
                _environmentVariables[string.Format("Plugins:Paths:{0}", i)] = Path.Combine("..", Plugins[i]);
            }
        }
    }
}
