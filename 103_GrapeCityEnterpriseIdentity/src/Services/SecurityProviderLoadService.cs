/*
 * Discovers security provider plugins by loading every DLL under the content root's
 * SecurityProviders folder and instantiating each class that implements ISecurityProviderFactory,
 * keeping the factories in a case-insensitive map keyed by ProviderName. LoadProvidersAsync fills
 * that map on first call or on forced reload, then syncs the SecurityProviders database table to
 * it. GetProviderAsync needs both: the table row supplies the stored settings, and the map
 * supplies the factory that builds the provider. So LoadProvidersAsync must run before any lookup
 * succeeds.
 */
namespace GrapeCity.Enterprise.Identity.Services
{
    using GrapeCity.Enterprise.Identity.Database;
    using GrapeCity.Enterprise.Identity.Database.Initializer;
    using GrapeCity.Enterprise.Identity.Database.Models;
    using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
    using GrapeCity.Enterprise.Identity.Global;
    using GrapeCity.Enterprise.Identity.SecurityProvider;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    public class SecurityProviderLoadService : ISecurityProviderLoadService
    {
        public const string SecurityProviderDirectoryName = "SecurityProviders";

        readonly string _folderPath;
        readonly ILoggerFactory _loggerFactory;
        readonly ISDbHelper _dbHelper;

        bool _initialized;

        /// <summary>
        /// DLLs skipped during scanning, keyed by file name with the exact file version to match; a
        /// file with the same name but another version is still loaded.
        /// </summary>
        private readonly IDictionary<string, string> FilteredDlls = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"GrapeCity.Enterprise.Identity.ExternalIdentityProvider.dll", "1.0.2.0" },
            { "Microsoft.Extensions.Logging.Abstractions.dll", "2.2.0.18315"},
            { "GrapeCity.Enterprise.Identity.SecurityProvider.dll", "1.0.3.0"},
        };

        /// <summary>
        /// Filled only by LoadAssemblies, cleared by Initialize before each reload, and read by
        /// GetProviderAsync and LoadProvidersAsync.
        /// </summary>
        readonly IDictionary<string, ISecurityProviderFactory> _allProviderFactories = new Dictionary<string, ISecurityProviderFactory>(StringComparer.OrdinalIgnoreCase);

        public SecurityProviderLoadService(IHostEnvironment env, IConfiguration config, ILoggerFactory loggerFactory)
        {
            // Joined with a literal forward slash, so for a content root of /app the folder is
            // /app/SecurityProviders.
            this._folderPath = env.ContentRootPath + $"/{SecurityProviderDirectoryName}";
            this._loggerFactory = loggerFactory;
            this._dbHelper = new ISDbHelper(config);
        }

        /// <summary>
        /// Returns null when the table has no row for the name. Explicit settings replace the row's
        /// stored settings entirely rather than merging with them.
        /// </summary>
        public async Task<ISecurityProvider> GetProviderAsync(string name, IEnumerable<ConfigurationItem> settings = null)
        {
            using var dbContext = this._dbHelper.GetISDbContext();
            var provider = await dbContext.SecurityProviders.FindAsync(name);
            if (provider == null)
            {
                return null;
            }
            try
            {
                var logger = this._loggerFactory?.CreateLogger($"[SecurityProvider][{name}]");
                // A row with no loaded factory, such as the kept "local" row, makes the indexer
                // throw KeyNotFoundException. That exception is logged below and rethrown to the
                // caller.
                return await _allProviderFactories[name].CreateAsync(settings ?? provider.Settings, logger);
            }
            catch (Exception ex)
            {
                var logger = this._loggerFactory?.CreateLogger($"[SecurityProvider:GetProvider]");
                logger?.LogError(ex, $"Get specified security provider '{name}' failed.");
                throw;
            }
        }

        /// <summary>
        /// Scans one folder for DLLs and uses a single load context for every file it finds there.
        /// </summary>
        void LoadAssemblies(string folderPath, SearchOption searchOption, ILogger logger)
        {
            var dinfo = new DirectoryInfo(folderPath);
            var arrDllFiles = dinfo.GetFiles("*.dll", searchOption);
            if (arrDllFiles.Any())
            {
                // Only created when at least one DLL exists, so an empty folder creates no
                // context.
                SecurityProviderLoadContext context = new SecurityProviderLoadContext(folderPath);
                foreach (var dllFile in arrDllFiles)
                {
                    // A file is skipped only when its name is in FilteredDlls and its file version
                    // equals the listed one.
                    if (!(this.FilteredDlls.TryGetValue(dllFile.Name, out string version) && (FileVersionInfo.GetVersionInfo(dllFile.FullName).FileVersion == version)))
                    {
                        try
                        {
                            var dllAssembly = context.LoadFromAssemblyPath(dllFile.FullName);
                            var types = dllAssembly.GetTypes();
                            foreach (var type in types)
                            {
                                if (type.IsClass && type.GetInterfaces().Contains(typeof(ISecurityProviderFactory)))
                                {
                                    try
                                    {
                                        var providerFactoryInstance = Activator.CreateInstance(type) as ISecurityProviderFactory;
                                        // A second factory with an already registered ProviderName
                                        // throws here. The warning below catches it, so the first
                                        // registration wins. Abstract classes or types without a
                                        // public parameterless constructor fail in CreateInstance
                                        // and are logged the same way.
                                        this._allProviderFactories.Add(providerFactoryInstance.ProviderName, providerFactoryInstance);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger?.LogWarning(ex, $"Create security provider factory instance of type '{type.Name}' failed.");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failing to load the assembly or enumerate its types skips the whole
                            // file without stopping the scan.
                            logger?.LogWarning(ex, $"Load assembly '{dllFile.FullName}' failed.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the root folder's own DLLs in one context, then each direct subfolder, including
        /// its nested folders, in its own context. For example, root/a.dll goes to the root
        /// context, while root/P1/x.dll and root/P1/lib/y.dll share P1's context.
        /// </summary>
        void LoadAssemblies(string folderPath, ILogger logger)
        {
            this.LoadAssemblies(folderPath, SearchOption.TopDirectoryOnly, logger);
            var arrChildDire = new DirectoryInfo(folderPath).GetDirectories();
            foreach (var childDir in arrChildDire)
            {
                this.LoadAssemblies(childDir.FullName, SearchOption.AllDirectories, logger);
            }
        }

        void Initialize(ILogger logger)
        {
            // Returns without setting _initialized, so the next LoadProvidersAsync call tries the
            // scan again.
            if (!Directory.Exists(this._folderPath))
            {
                logger?.LogDebug($"Security provider directory '{this._folderPath ?? string.Empty}' does not exist.");
                return;
            }
            // Clearing first means factories whose DLLs were removed disappear on a forced reload.
            this._allProviderFactories.Clear();
            this.LoadAssemblies(this._folderPath, logger);
            this._initialized = true;
        }

        public async Task LoadProvidersAsync(bool forceReload = false)
        {
            var logger = this._loggerFactory?.CreateLogger($"[SecurityProviderLoadService]");
            logger?.LogDebug($"Start loading security provider, forceReload: '{forceReload}'.");
            if (!this._initialized || forceReload)
            {
                this.Initialize(logger);
            }
            // With no factories loaded, the table is left untouched, so existing provider rows are
            // not removed.
            if (this._allProviderFactories == null || !this._allProviderFactories.Any())
            {
                return;
            }
            using var dbContext = this._dbHelper.GetISDbContext();
            try
            {
                var hasChanges = false;
                // remove those unnecessary security providers
                var needRemove = dbContext.SecurityProviders.Where(sp => sp.ProviderName.ToUpper() != "local".ToUpper() && (!this._allProviderFactories.Keys.Contains(sp.ProviderName)));
                if (needRemove.Any())
                {
                    hasChanges = true;
                    dbContext.SecurityProviders.RemoveRange(needRemove);
                    logger?.LogInformation($"Removing security providers '{string.Join(',', needRemove.Select(m => m.ProviderName))}'.");
                }

                // add newly security provider
                var needAdded = this._allProviderFactories.Where(p => !dbContext.SecurityProviders.Any(sp => sp.ProviderName.ToUpper() == p.Key.ToUpper())).Select(p =>
                {
                    return new SecurityProviderModel
                    {
                        ProviderName = p.Key,
                        Description = p.Value.Description,
                        Settings = p.Value.SupportedSettings.ToList()
                    };
                });
                if (needAdded.Any())
                {
                    hasChanges = true;
                    await dbContext.SecurityProviders.AddRangeAsync(needAdded);
                    logger.LogInformation($"Adding security providers '{string.Join(',', needAdded.Select(m => m.ProviderName))}'.");
                }

                if (hasChanges)
                {
                    // One save commits removals and additions together. Failures are logged but
                    // not rethrown, unlike in GetProviderAsync.
                    dbContext.SaveChanges();
                }
                logger?.LogDebug("Security providers loaded successfully.");
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Load security providers failed.");
            }
        }
    }
}
