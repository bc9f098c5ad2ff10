/*
 * Resolves the data providers a factory has loaded and opens database connections for them,
 * sometimes redirecting a connection to a local extraction store. The constructor takes the
 * loaded-provider table, the proxy provider and the config from the factory, and checks the
 * extraction config. Before a connection is created, FillContextWithConnectionString replaces
 * @{claim} and #{claim} placeholders with values from the user context. If the filled string
 * begins with a TablePrefix key and the provider can import to the local database,
 * CreateConnection opens the extraction storage's adapter provider instead of the requested one.
 * Otherwise it builds the provider's own connection type, passing the proxy along when the
 * provider is proxied.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DatasetManager;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public class DataProviderManager : IProviderManager
    {
        /// <summary>
        /// Matches @{name} user-claim placeholders. The lookbehind skips an @ that follows another
        /// @, so "@@{x}" is neither replaced nor caught by the leftover check. The lazy group stops
        /// at the first closing brace, so "@{a}}" captures "a".
        /// </summary>
        public const string USER_CONTEXT_PATTERN = @"(?<!@)@\{(.+?)\}";
        /// <summary>
        /// Same shape for #{name} tenant placeholders. The captured name is looked up with
        /// TENANT_CLAIM_PREFIX in front, so "#{region}" reads the claim "tenant$region".
        /// </summary>
        public const string MULTI_TENANT_PATTERN = @"(?<!#)#\{(.+?)\}";
        public const string TENANT_CLAIM_PREFIX = "tenant$";
        private readonly IUserContextProvider _userContextProvider;
        private readonly IReadOnlyDictionary<string, LoadedProviderInfo> _loadedProviders;
        private readonly IProxyProvider _proxyProvider;
        /// <summary>
        /// A tenant placeholder name found among these keys, compared case-insensitively, is
        /// swapped for the mapped value before lookup, so that key resolves to the "tenant$name"
        /// claim.
        /// </summary>
        private readonly Dictionary<string, string> _defaultPropertyDic = new Dictionary<string, string> { { "名称", "name" } };
        /// <summary>
        /// Exposes the shared TablePrefix regex. It matches only when TablePrefix is the very first
        /// key and ends with a semicolon.
        /// </summary>
        public static Regex GetTablePrefixRegex() => _tablePrefixRegex;

        public ILoggerFactory LoggerFactory { get; }

        public ProvidersConfig Config { get; private set; }

        public DataExtractionConfig ExtractionConfig { get; private set; }

        /// <summary>
        /// Null when the factory has no logger factory, which is why every log call goes through ?.
        /// </summary>
        private ILogger? _logger;

        public DataProviderManager(IProviderManagerFactory factory, DataExtractionConfig extractionConfig, IUserContextProvider userContextProvider)
        {
            LoggerFactory = factory.LoggerFactory;
            _logger = factory.LoggerFactory?.CreateLogger<DataProviderManager>();

            Config = factory.Config;
            // Throws when extractionConfig is null or when its ConnectionString or StorageType is
            // empty. The null case short-circuits before StorageType is read.
            if (!(extractionConfig != null && !string.IsNullOrEmpty(extractionConfig.ConnectionString)) || string.IsNullOrEmpty(extractionConfig.StorageType))
            {
                _logger?.LogError("Data extractor not configured.");
                throw new ArgumentException("Data extractor not configured.", nameof(extractionConfig));
            }
            try
            {
                // An unknown StorageType makes this throw NotSupportedException. Here it is only
                // logged, so construction still succeeds and the same exception is thrown later by
                // GetDataExtractor or by the adapter path.
                _ = ExtractionFactory.GetExtractedProviderName(extractionConfig.StorageType); // Try to get provider name to validate storageType
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Data extractor configuration is invalid.");
            }

            ExtractionConfig = extractionConfig;

            // Null when the two-argument constructor is used; FillContextWithConnectionString then
            // leaves placeholders untouched.
            _userContextProvider = userContextProvider;
            _loadedProviders = factory.LoadedProviders;

            _proxyProvider = factory.ProxyProvider;
        }

        public DataProviderManager(IProviderManagerFactory factory, DataExtractionConfig extractionConfig)
            : this(factory, extractionConfig, null)
        {
        }

        /// <summary>
        /// A null or empty name, or one missing from the loaded table, returns null with a warning
        /// rather than throwing.
        /// </summary>
        public ProviderInfoBase GetProviderInfo(string providerName)
        {
            var info = string.IsNullOrEmpty(providerName) ? null :
                _loadedProviders.TryGetValue(providerName, out var ls) ? ls.ProviderInfo : null;
            if (info == null)
            {
                _logger?.LogWarning($"Can not get information of data provider {providerName}.");
            }
            return info;
        }

        /// <summary>
        /// Reports which provider CreateConnection would use, applying the same redirect test.
        /// Unlike CreateConnection, it tests the connection string as given, without filling
        /// placeholders.
        /// </summary>
        public ProviderInfoBase GetExecutingProviderInfo(string providerName, string connectionString)
        {
            var providerInfo = GetProviderInfo(providerName);
            if (providerInfo == null)
            {
                _logger?.LogWarning($"Can not get information of data provider {providerName}.");
                return providerInfo;
            }

            if (!string.IsNullOrEmpty(ExtractionConfig.ConnectionString) && providerInfo.FuncCanImportToLocalDb(connectionString))
            {
                var match = _tablePrefixRegex.Match(connectionString);
                if (match.Success)
                {
                    // Use extraction providers
                    return GetProviderInfo(ExtractionFactory.GetExtractedProviderName(ExtractionConfig.StorageType));
                }
            }

            // Restore original provider
            return providerInfo;
        }

        /// <summary>
        /// When the flag is false, providers marked as extraction data-access adapters are left
        /// out; when true, every loaded provider is returned.
        /// </summary>
        public ProviderInfoBase[] GetLoadedProviders(bool incldueExtractionDataAccessProvider)
        {
            return _loadedProviders.Values
                .Where(s => !s.IsExtractionDataAccessProvider | incldueExtractionDataAccessProvider)
                .Select(s => s.ProviderInfo).ToArray();
        }

        public IReadOnlyDictionary<string, string> GetLoadedProviderEditorConfig()
        {
            // Providers whose EditorConfig is null or empty are left out; the map is keyed by
            // provider name.
            var result = _loadedProviders.Where(s => !string.IsNullOrEmpty(s.Value.EditorConfig))
                .ToDictionary(s => s.Key, s => s.Value.EditorConfig);
            return result;
        }

        public IDataExtractor GetDataExtractor()
        {
            // Builds a new extractor on each call and throws NotSupportedException for an
            // unsupported StorageType.
            return ExtractionFactory.GetExtractor(ExtractionConfig.StorageType, LoggerFactory);
        }

        public (DbConnection, ProviderInfoBase) CreateConnection(string providerName, string connectionString)
        {
            var providerInfo = GetProviderInfo(providerName);
            // Placeholders are filled before the null check on the provider, so a missing claim
            // throws GcException even when the provider name is unknown.
            var fillConnectionString = FillContextWithConnectionString(connectionString);
            if (providerInfo == null) return (null, null);
            // The redirect applies only when an extraction store is configured, the provider
            // accepts the filled string for local import, and the string starts with TablePrefix.
            if (!string.IsNullOrEmpty(ExtractionConfig.ConnectionString) && providerInfo.FuncCanImportToLocalDb(fillConnectionString))
            {
                var match = _tablePrefixRegex.Match(fillConnectionString);
                if (match.Success)
                {
                    // Groups[0] is the whole match, trailing semicolon included, e.g.
                    // "TablePrefix=sales01V2;".
                    var group = match.Groups[0];
                    var schemaDefinitionStr = string.Empty;
                   
                    var connectionBuilder = new DbConnectionStringBuilder { ConnectionString = fillConnectionString };
                    if (connectionBuilder.TryGetValue("SchemaDefinition", out var schemaDefinition))
                    {
                        // Wraps the value in quotes and doubles any inner quotes, so a"b becomes
                        // SchemaDefinition="a""b"; and still parses inside the combined string.
                        schemaDefinitionStr = "SchemaDefinition=\"" + schemaDefinition.ToString().Replace("\"", "\"\"") + "\";";
                    }

                    // Example: "TablePrefix=sales01V2;" + "SchemaDefinition=\"x\";" + the
                    // extraction store's connection string. No other key of the original string is
                    // carried over.
                    var extractionConnectionString =
                        $"{@group}{schemaDefinitionStr}{ExtractionConfig.ConnectionString}";
                    var dataAccessProviderName = ExtractionFactory.GetExtractedProviderName(ExtractionConfig.StorageType);
                    var dataAccessProviderInfo = GetProviderInfo(dataAccessProviderName);

                    // Adapter connection
                    DbConnection dataAccessConnection = Activator.CreateInstance(dataAccessProviderInfo.ConnectionType, extractionConnectionString) as DbConnection;
                    _logger?.LogDebug($"Adapter connection for {providerName} created.");
                    return (dataAccessConnection, dataAccessProviderInfo);
                }
            }

            // The original connection
            _logger?.LogDebug($"{providerName} connection created.");
            try
            {
                // A proxied provider needs a configured proxy URI and a live proxy; otherwise
                // InvalidOperationException is thrown before any connection is built.
                if (IsProxied(providerInfo))
                {
                    if (_proxyProvider == null || string.IsNullOrEmpty(_proxyProvider.ProxyUri))
                    {
                        throw new InvalidOperationException("DataSourceProxy not configured.");
                    }
                    if (!_proxyProvider.IsAlive())
                    {
                        throw new InvalidOperationException("DataSourceProxy is not alive.");
                    }
                    // Proxied connection types are built with two arguments: the filled string and
                    // the proxy provider.
                    var proxiedConnection = Activator.CreateInstance(providerInfo.ConnectionType, new object[] { fillConnectionString, _proxyProvider }) as DbConnection;
                    return (proxiedConnection, providerInfo);
                }
                else
                {
                    return (Activator.CreateInstance(providerInfo.ConnectionType, fillConnectionString) as DbConnection, providerInfo);
                }
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Activator wraps constructor exceptions in TargetInvocationException; rethrowing
                // the inner one hands callers the provider's own error.
                throw e.InnerException;
            }
        }

        private static bool IsProxied(ProviderInfoBase providerInfo)
        {
            return providerInfo.IsProxied;
        }

        /// <summary>
        /// User claims are replaced first and tenant claims second. A claim with several values is
        /// joined with commas, so values a and b become "a,b".
        /// </summary>
        public string FillContextWithConnectionString(string connectionString)
        {
            if (_userContextProvider == null)
            {
                return connectionString;
            }

            var claimedString = _userContextRegex.Replace(connectionString, match =>
            {
                var groups = match.Groups;
                // An unknown claim returns its placeholder unchanged so the check after both
                // passes can detect it.
                string fullClaim = groups[0].Value;
                string claimName = groups[1].Value ?? "";
                if (_userContextProvider.Contains(claimName))
                {
                    return string.Join(",", _userContextProvider[claimName]);
                }
                return fullClaim;
            });
            claimedString = _orgContextRegex.Replace(claimedString, match =>
            {
                var groups = match.Groups;
                string fullClaim = groups[0].Value;
                string claimName = groups[1].Value ?? "";
                if (_defaultPropertyDic.Keys.Contains(claimName, StringComparer.InvariantCultureIgnoreCase))
                {
                    claimName = _defaultPropertyDic[claimName];
                }
                if (_userContextProvider.Contains(TENANT_CLAIM_PREFIX + claimName))
                {
                    return string.Join(",", _userContextProvider[TENANT_CLAIM_PREFIX + claimName]);
                }
                return fullClaim;
            });

            // Any placeholder still present means a claim was missing, so the whole string is
            // rejected instead of being used half filled.
            if (_userContextRegex.IsMatch(claimedString) || _orgContextRegex.IsMatch(claimedString))
            {
                // The query pattern was left in claimedString. That means one or more of the properties are missing.
                throw new GcException(GcErrorCode.userAttributeInconsistentWithConnectionString);
            }
            return claimedString;
        }

        /// <summary>
        /// Compiled once with IgnoreCase, so "tableprefix=ab-1;" also matches. The prefix allows
        /// letters, digits and hyphens, with an optional V-plus-digits suffix.
        /// </summary>
        private static readonly Regex _tablePrefixRegex = new Regex(@"^TablePrefix=([a-z0-9-]+)(V\d+)?;", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex _userContextRegex = new Regex(USER_CONTEXT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex _orgContextRegex = new Regex(MULTI_TENANT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);
    }
}
