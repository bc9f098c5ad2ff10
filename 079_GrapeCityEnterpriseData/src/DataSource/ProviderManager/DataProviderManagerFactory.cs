/*
 * Builds a registry of data providers, keyed by provider name, once at construction. LoadProviders
 * fills it in a fixed order: built-in connection types, extraction data access provider types,
 * providers that need an extra library beside this assembly, and finally every .dll found under
 * the configured directories. Each source reads a provider description from the
 * ProviderInfoAttributeAttribute on a connection type and attaches an editor configuration from a
 * side file or an embedded resource. A provider is registered only if its name is new, so the
 * first source to claim a name wins, and LoadedProviders then exposes the registry read-only.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Csv;
using GrapeCity.Enterprise.Data.DataSource.Excel;
using GrapeCity.Enterprise.Data.DataSource.Json;
using GrapeCity.Enterprise.Data.DataSource.MongoDB;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.OData;
using GrapeCity.Enterprise.Data.DataSource.ODBC;
using GrapeCity.Enterprise.Data.DataSource.Oracle;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Salesforce;
using GrapeCity.Enterprise.Data.DataSource.SQLite;
using GrapeCity.Enterprise.Data.DataSource.SqlServer;
using GrapeCity.Enterprise.Data.DataSource.Xml;
using GrapeCity.Enterprise.Data.DataSource.DM;
using GrapeCity.Enterprise.Data.DataSource.Snowflake;
using GrapeCity.Enterprise.Data.DataSource.TiDB;
using GrapeCity.Enterprise.Data.DataSource.ALIAnalyticDBMySql;
using GrapeCity.Enterprise.Data.DataSource.GreenPlum;
using GrapeCity.Enterprise.Data.DataSource.Timescale;
using GrapeCity.Enterprise.Data.DataSource.Redshift;
using GrapeCity.Enterprise.Data.DataSource.MariaDB;
using GrapeCity.Enterprise.Data.DataSource.ClickHouse;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL;
using GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch;
using GrapeCity.Enterprise.Data.DataSource.Proxied.Kingbase;
using GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8a;
using GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8s;
using GrapeCity.Enterprise.Data.DataSource.Proxied.Hive;
using GrapeCity.Enterprise.Data.DataSource.Proxied.ClickHouse;
using GrapeCity.Enterprise.Data.DataSource.Proxied.Db2;
using GrapeCity.Enterprise.Data.DataSource.Proxied.BigQuery;
using GrapeCity.Enterprise.Data.DataSource.Proxied.Db2iSeries;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public class DataProviderManagerFactory : IProviderManagerFactory
    {
        /// <summary>
        /// Registry of loaded providers. Keys compare with InvariantCultureIgnoreCase, so names
        /// that differ only in case collide and the later one is skipped.
        /// </summary>
        private Dictionary<string, LoadedProviderInfo> _loadedProviders;
        /// <summary>
        /// File version of the first provider assembly registered from a configured directory; it
        /// stays null when no such assembly is registered.
        /// </summary>
        private string _version;
        private ILogger _logger;

        /// <summary>
        /// Built-in connection types, filled once by the static constructor and registered before
        /// any other source.
        /// </summary>
        private static readonly IReadOnlyList<Type> presetProviderConnectionTypes;

        /// <summary>
        /// Each entry holds an assembly-qualified connection type name, an assembly-qualified
        /// provider info type name, and the file name of a library that must sit beside this
        /// assembly; an empty library name skips the file check.
        /// </summary>
        private static readonly IReadOnlyList<(string connectionTypeName, string providerInfoTypeName, string dependentDllName)> presetDependentProviders;

        public IReadOnlyDictionary<string, LoadedProviderInfo> LoadedProviders => _loadedProviders;

        public ProvidersConfig Config { get; }

        public ILoggerFactory LoggerFactory { get; }

        public IProxyProvider ProxyProvider { get; }

        /// <summary>
        /// Config and the logger are assigned before LoadProviders runs, because loading reads
        /// Config.Directories and logs; a null config makes that read throw. A null loggerFactory
        /// falls back to NullLogger, so the logging calls never fail.
        /// </summary>
        public DataProviderManagerFactory(ProvidersConfig config, IProxyProvider proxyProvider, ILoggerFactory loggerFactory)
        {
            ProxyProvider = proxyProvider;
            _loadedProviders = new Dictionary<string, LoadedProviderInfo>(StringComparer.InvariantCultureIgnoreCase);
            LoggerFactory = loggerFactory;
            _logger = loggerFactory?.CreateLogger<DataProviderManagerFactory>() ?? NullLogger<DataProviderManagerFactory>.Instance;
            Config = config;
            LoadProviders();
        }

        private void LoadProviders()
        {
            // Used only in the summary log line at the end.
            var interfaceVersion = FileVersionInfo.GetVersionInfo(typeof(IGCDataType).Assembly.Location).FileVersion;

            foreach (var connType in presetProviderConnectionTypes)
            {
                AddProvider(connType, false);
            }

            foreach (var connType in ExtractionFactory.ExtractionDataAccessProviderTypes)
            {
                AddProvider(connType, true);
            }

            foreach (var (connectionTypeName, providerInfoTypeName, dependentDllName) in presetDependentProviders)
            {
                AddDependentProvider(connectionTypeName, providerInfoTypeName, dependentDllName);
            }

            // Missing directories are skipped without a message. LoadFiles already searches
            // recursively, so files in subdirectories are reached again by the per-subdirectory
            // pass; the name check in TryLoadDll keeps the first registration.
            if (Config.Directories != null)
            {
                foreach (string dirPath in Config.Directories)
                {
                    if (Directory.Exists(dirPath))
                    {
                        DirectoryInfo dir = new DirectoryInfo(dirPath);
                        LoadFiles(dir);

                        foreach (DirectoryInfo subDir in dir.GetDirectories())
                        {
                            LoadFiles(subDir);
                        }
                    }
                }
            }

            _logger?.LogInformation("Loaded {@loadCount} data providers. Interface version is {@interfaceVersion}.", _loadedProviders.Count(), interfaceVersion);
        }

        private void LoadFiles(DirectoryInfo dir)
        {
            // The recursive search returns every .dll at any depth below dir, including native or
            // unrelated libraries, which TryLoadDll rejects through its catch.
            FileInfo[] files = dir.GetFiles("*.dll", SearchOption.AllDirectories);
            foreach (FileInfo file in files)
            {
                TryLoadDll(file);
            }
        }

        /// <summary>
        /// Registers t when it carries the provider attribute and its provider name is unused;
        /// types without the attribute are ignored without a message. The attribute's ProviderInfo
        /// gets ConnectionType set to t, and the editor configuration comes only from t's embedded
        /// resources.
        /// </summary>
        private void AddProvider(Type t, bool isExtractionDataAccessProvider)
        {
            ProviderInfoBase providerInfo = GetProviderInfo(t);
            if (providerInfo != null)
            {
                if (!_loadedProviders.ContainsKey(providerInfo.ProviderName))
                {
                    providerInfo.ConnectionType = t;
                    string editorConfig = TryGetEditorConf(t.Assembly, providerInfo.ProviderName);
                    _loadedProviders.Add(providerInfo.ProviderName, new LoadedProviderInfo
                    {
                        ProviderInfo = providerInfo,
                        IsExtractionDataAccessProvider = isExtractionDataAccessProvider,
                        EditorConfig = editorConfig
                    });
                    _logger?.LogDebug("Loaded {@providerType} data provider {@provider}.", isExtractionDataAccessProvider ? "adapter" : "datasource", providerInfo.ProviderName);
                }
            }
        }

        /// <summary>
        /// Registers a provider whose code needs an extra library. If dependentDllName is given but
        /// that file is absent from this assembly's directory, nothing is registered. Otherwise the
        /// connection type is resolved by name and handed to AddProvider. If that lookup fails, the
        /// provider info type is instantiated directly and registered with no ConnectionType set.
        /// </summary>
        private void AddDependentProvider(string connectionTypeName, string providerInfoTypeName, string dependentDllName)
        {
            if (!string.IsNullOrEmpty(dependentDllName))
            {
                string selfPath = Assembly.GetExecutingAssembly().Location;
                string dependentDllPath = Path.Combine(Path.GetDirectoryName(selfPath), dependentDllName);
                if (File.Exists(dependentDllPath))
                {
                    try
                    {
                        // A load failure is only logged; the type lookups below still run and may
                        // fail in turn.
                        Assembly.LoadFrom(dependentDllPath);
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogWarning(ex, $"Loading dependent dll '{ dependentDllPath }' failed.");
                    }
                }
                else
                {
                    _logger?.LogDebug("Skipped loading dependent dll {@dllPath}.", dependentDllPath);
                    return;
                }
            }

            Type connectionType = null;
            try
            {
                // throwOnError turns a missing type into an exception, which is logged at
                // information level and leaves connectionType null for the fallback path.
                connectionType = Type.GetType(typeName: connectionTypeName, throwOnError: true);
            }
            catch (Exception ex)
			{
                _logger?.LogInformation(ex, $"Loading dependent provider '{ connectionTypeName }' failed.");
            }

            if (connectionType == null)
            {
                Type providerInfoType = null;
                ProviderInfoBase providerInfo = null;
                try
                {
                    providerInfoType = Type.GetType(typeName: providerInfoTypeName, throwOnError: true);
                    // Activator.CreateInstance needs a public parameterless constructor. Any
                    // failure here, including a failed cast, leaves providerInfo null and the
                    // provider unregistered.
                    providerInfo = (ProviderInfoBase)Activator.CreateInstance(type: providerInfoType);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Loading provider info of dependent provider '{ providerInfoTypeName }' failed.");
                }

                if (providerInfo != null)
                {
                    if (!_loadedProviders.ContainsKey(providerInfo.ProviderName))
                    {
                        // providerInfoType is always set when providerInfo is, so its assembly is
                        // available for the resource lookup.
                        string editorConfig = TryGetEditorConf(providerInfoType.Assembly, providerInfo.ProviderName);
                        _loadedProviders.Add(providerInfo.ProviderName, new LoadedProviderInfo
                        {
                            ProviderInfo = providerInfo,
                            EditorConfig = editorConfig
                        });
                        _logger?.LogDebug("Loaded {@providerType} data provider {@provider}.", "datasource", providerInfo.ProviderName);
                    }
                }
            }
            else
            {
                AddProvider(connectionType, false);
            }
        }

        /// <summary>
        /// Returns null when the type lacks ProviderInfoAttributeAttribute; callers treat null as
        /// "not a provider".
        /// </summary>
        private static ProviderInfoBase GetProviderInfo(Type providerType)
        {
            ProviderInfoAttributeAttribute attr = providerType.GetCustomAttribute<ProviderInfoAttributeAttribute>();
            return attr?.ProviderInfo;
        }

        /// <summary>
        /// Loads one assembly and registers its provider only when exactly one type carries the
        /// provider attribute. With zero such types the file is ignored; with two or more a warning
        /// is logged and the whole file is skipped. Any exception, such as a file that is not a
        /// managed assembly or types that cannot be loaded, is logged as a warning, and the scan
        /// goes on to the next file.
        /// </summary>
        private void TryLoadDll(FileInfo assemblyFile)
        {
            try
            {
                _logger?.LogDebug("Loading assembly " + assemblyFile.FullName + " ...");
                var asm = Assembly.LoadFrom(assemblyFile.FullName);
                var allTypes = asm.GetTypes();
                var typeAttrList = (from t in allTypes
                                    select (t, attr: t.GetCustomAttribute<ProviderInfoAttributeAttribute>()))
                                    .Where(t => t.attr != null)
                                    .ToList();
                if (typeAttrList.Count > 1)
                {
                    _logger?.LogWarning("More than one type has ProviderDescriptorAttribute. Provider ignored.");
                }
                else if (typeAttrList.Count == 1)
                {
                    var t = typeAttrList.First();

                    var providerInfo = t.attr.ProviderInfo;
                    if (!_loadedProviders.ContainsKey(providerInfo.ProviderName))
                    {
                        providerInfo.ConnectionType = t.t;

                        // A side file next to the dll takes priority: for Foo.dll it is
                        // Foo.editorConf in the same directory. An empty or missing file falls
                        // back to the embedded resources.
                        string confPath = Path.Combine(assemblyFile.Directory.FullName, Path.GetFileNameWithoutExtension(assemblyFile.FullName) + ".editorConf");
                        string editorConfig = File.Exists(confPath) ? File.ReadAllText(confPath) : null;

                        if (string.IsNullOrEmpty(editorConfig))
                        {
                            editorConfig = TryGetEditorConf(asm, providerInfo.ProviderName);
                        }

                        _loadedProviders.Add(providerInfo.ProviderName, new LoadedProviderInfo { ProviderInfo = providerInfo, EditorConfig = editorConfig });
                        if (_version == null)
                        {
                            _version = FileVersionInfo.GetVersionInfo(assemblyFile.FullName).FileVersion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger?.LogWarning(ex, $"Failed loading assembly {assemblyFile.FullName}.");
            }
        }

        /// <summary>
        /// Picks the editor configuration from the embedded resources whose names end in
        /// .editorConf, ignoring case. A single such resource is used whatever its name. With
        /// several, the first one ending in providerName plus .editorConf is chosen; for example,
        /// resources X.A.editorConf and X.B.editorConf with provider B give X.B.editorConf. With no
        /// resources or no match it returns null.
        /// </summary>
        private static string TryGetEditorConf(Assembly asm, string providerName)
        {
            string[] confPaths = asm.GetManifestResourceNames().Where(s => s.EndsWith(".editorConf", StringComparison.InvariantCultureIgnoreCase)).ToArray();
            string confPath = confPaths.Length == 1 ? confPaths[0] : confPaths.FirstOrDefault(s => s.EndsWith(providerName + ".editorConf", StringComparison.InvariantCultureIgnoreCase));
            if (!String.IsNullOrEmpty(confPath))
            {
                using (var stream = asm.GetManifestResourceStream(confPath))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so every instance shares both preset lists.
        /// List order decides which built-in type keeps a provider name when two types report the
        /// same one.
        /// </summary>
        static DataProviderManagerFactory()
        {
            var list = new List<Type>();
            list.Add(typeof(GcCsvConnection));
            list.Add(typeof(GcExcelConnection));
            list.Add(typeof(GcJsonConnection));
            list.Add(typeof(GcMongoDBConnection));
            list.Add(typeof(GcMySqlConnection));
            list.Add(typeof(GcODataConnection));
            list.Add(typeof(GcOdbcConnection));
            list.Add(typeof(GcOracleConnection));
            list.Add(typeof(GcPostgresConnection));
            list.Add(typeof(GcSalesforceConnection));
            list.Add(typeof(GcSqliteConnection));
            list.Add(typeof(GcSqlConnection));
            list.Add(typeof(GcXmlConnection));
            list.Add(typeof(GcDMConnection));
            list.Add(typeof(DataSource.Snowflake.GcSnowflakeConnection));
            list.Add(typeof(GcTiDBConnection));
            list.Add(typeof(GcALIAnalyticDBMySqlConnection));
            list.Add(typeof(GcGreenPlumConnection));
            list.Add(typeof(GcTimescaleConnection));
            list.Add(typeof(GcRedshiftConnection));
            list.Add(typeof(GcMariaDBConnection));
            list.Add(typeof(GcClickHouseConnection));
            list.Add(typeof(GcMonetDBConnection));
            list.Add(typeof(GcElasticSearchConnection));
            list.Add(typeof(GcProxiedElasticSearchConnection));
            list.Add(typeof(GcProxiedKingbaseConnection));
            list.Add(typeof(GcProxiedGBase8aConnection));
            list.Add(typeof(GcProxiedGBase8sConnection));
            list.Add(typeof(GcProxiedHiveConnection));
            list.Add(typeof(GcProxiedElasticSearchConnection));
            list.Add(typeof(GcProxiedClickHouseConnection));
            list.Add(typeof(GcProxiedDb2Connection));
            list.Add(typeof(GcProxiedBigQueryConnection));
            list.Add(typeof(GcProxiedDb2iSeriesConnection));
            presetProviderConnectionTypes = list.ToList().AsReadOnly();

            // These entries name their types by assembly-qualified strings, so this assembly needs
            // no compile-time reference to them.
            presetDependentProviders = new List<(string connectionTypeName, string providerInfoTypeName, string dependentDllName)>
            {
                ("GrapeCity.Enterprise.Data.DataSource.Hana.GcHanaConnection, Fennetix.Data.Hana ", "GrapeCity.Enterprise.Data.DataSource.Hana.Internal.HanaProviderInfo, Fennetix.Data.Hana", "Sap.Data.Hana.Core.v2.1.dll")
            }.ToList().AsReadOnly();
        }
    }
}
