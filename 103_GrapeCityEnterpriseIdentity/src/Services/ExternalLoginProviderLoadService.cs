/*
 * Discovers login provider plug-ins from DLLs in an ExternalLoginProviders folder under the
 * content root, records their providers in the database and hands out configured provider
 * instances. Initialize fills two paired lists: the factories, and the assembly each one came
 * from. Each load method runs it first if it has not yet succeeded. LoadProvidersAsync then
 * creates or refreshes one database row per factory, and GetProviderAsync needs both a loaded
 * factory and that row to build a provider. LoadExternalControllers and LoadExternalRazorPages
 * expose the same plug-in assemblies to MVC as application parts and as embedded view sources.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Razor.RuntimeCompilation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.Loader;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class ExternalLoginProviderLoadService : IExternalLoginProviderLoadService
    {
        /// <summary>
        /// Appended to the content root to form the scanned folder; if that folder does not exist,
        /// Initialize does nothing.
        /// </summary>
        public const string ExternalLoginProviderDirectoryName = "ExternalLoginProviders";

        /// <summary>
        /// Set only at the end of an Initialize pass that found the folder, so while the folder is
        /// missing every later load call retries the scan.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Each factory is paired with the assembly at the same index in _assemblies; at most one
        /// factory is taken from any one DLL.
        /// </summary>
        private readonly IList<IExternalLoginProviderFactory> _factories = new List<IExternalLoginProviderFactory>();
        private readonly IList<Assembly> _assemblies = new List<Assembly>();
        private readonly IServiceProvider _serviceProvider;

        private readonly string _folderPath;
        private readonly ISDbHelper _dbHelper;

        public ExternalLoginProviderLoadService(IHostEnvironment env, IConfiguration config, IServiceCollection services)
        {
            _folderPath = env.ContentRootPath + "/" + ExternalLoginProviderDirectoryName;
            _dbHelper = new(config);
            // Builds a separate provider from the collection as it stands now; loggers and
            // ITmpDataStore are resolved from it later, so they must already be registered when
            // this service is constructed.
            _serviceProvider = services.BuildServiceProvider();
        }

        #region Service
        private void Initialize(ILogger logger)
        {
            // Returning here leaves the lists and _initialized untouched, so a forced reload after
            // the folder is removed keeps the factories found by an earlier pass.
            if (!Directory.Exists(_folderPath))
            {
                return;
            }

            // Clearing first stops a forced reload from duplicating the factories found by an
            // earlier pass.
            _assemblies.Clear();
            _factories.Clear();
            var files = Directory.GetFiles(_folderPath, "*.dll");
            foreach (var filePath in files)
            {
                Assembly assembly;
                Type[] types;
                try
                {
                    // A file that fails to load, or whose types cannot all be read, is logged and
                    // skipped, and the scan goes on with the other files.
                    assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(filePath);
                    types = assembly.GetTypes();
                }
                catch (Exception e)
                {
                    logger?.LogWarning(e, $"Load external login provider '{filePath}' failed.");
                    continue;
                }

                foreach (var type in types)
                {
                    // IsClass also admits abstract classes, whose construction then fails into the
                    // catch below; Activator.CreateInstance needs a parameterless constructor
                    // here.
                    if (type.IsClass && type.GetInterfaces().Contains(typeof(IExternalLoginProviderFactory)))
                    {
                        try
                        {
                            if (Activator.CreateInstance(type) is IExternalLoginProviderFactory factory)
                            {
                                _factories.Add(factory);
                                _assemblies.Add(assembly);
                            }
                        }
                        catch (Exception e)
                        {
                            logger?.LogWarning(e, $"Create external login provider factory instance of type '{type.Name}' failed.");
                        }
                        // Stops after the first matching type whether or not it could be
                        // instantiated, so later factory types in the same DLL are never tried.
                        break;
                    }
                }
            }

            _initialized = true;
        }

        public async Task LoadProvidersAsync(bool forceReload = false)
        {
            var logger = _serviceProvider.GetRequiredService<ILoggerFactory>()?.CreateLogger("[ExternalLoginProviderLoadService]");
            logger?.LogDebug($"Start loading external login providers, forceReload: '{forceReload}'.");
            // Initializes on first use or when a reload is forced; both operands are plain bools,
            // so the non-short-circuit | gives the same result as ||.
            if (!_initialized | forceReload)
            {
                Initialize(logger);
            }
            if (_factories.IsNullOrEmpty())
            {
                return;
            }

            // One context covers the whole sync, so all additions and updates go out in the single
            // SaveChangesAsync below.
            using var dbContext = _dbHelper.GetISDbContext();
            try
            {
                var hasChanges = false;
                foreach (var factory in _factories)
                {
                    // The provider name is the row's key; a missing row is created with the
                    // factory's default settings, and an existing row is left alone unless a
                    // reload is forced.
                    var model = await dbContext.ExternalLoginProviders.FindAsync(factory.ProviderName);
                    if (model is null)
                    {
                        model = new(factory.ProviderName, null);
                        model.Settings = factory.SupportedSettings.ToList();
                        await dbContext.ExternalLoginProviders.AddAsync(model);
                        hasChanges = true;
                        logger?.LogInformation($"Loading external login provider '{factory.ProviderName}'...");
                    }
                    else if (forceReload)
                    {
                        // The stored settings are replaced by the factory's current list, keeping
                        // an old value only where a name matches and the value type is unchanged;
                        // a setting whose type changed takes the factory default, and a stored
                        // setting the factory no longer lists is dropped.
                        var settings = factory.SupportedSettings.ToList();
                        foreach (var newSetting in settings)
                        {
                            var oldSetting = model.Settings?.FirstOrDefault(s => s.Name.IgnoreCaseEquals(newSetting.Name));
                            if (oldSetting != null && oldSetting.ValueType == newSetting.ValueType)
                            {
                                newSetting.Value = oldSetting.Value;
                            }
                        }
                        model.Settings = settings;
                        dbContext.ExternalLoginProviders.Update(model);
                        hasChanges = true;
                    }
                }

                // Skips the database round trip when every factory already had a row and no reload
                // was forced.
                if (hasChanges)
                {
                    await dbContext.SaveChangesAsync();
                }
                logger?.LogInformation($"Loading external login providers finished.");
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so callers never see them; if one happens
                // before SaveChangesAsync, nothing from this pass is saved.
                logger?.LogError(e, $"Load external login providers failed.");
            }
        }

        /// <summary>
        /// Lists names from the loaded factories rather than the database; it is empty until
        /// Initialize has found plug-ins.
        /// </summary>
        public IEnumerable<string> AvailableProviders => _factories.Select(f => f.ProviderName);

        /// <summary>
        /// Returns null when no factory name matches ignoring case, when no row exists, or when the
        /// factory throws; the row is looked up with providerName as passed, not the factory's own
        /// spelling.
        /// </summary>
        public async Task<IExternalLoginProvider> GetProviderAsync(string providerName)
        {
            var factory = _factories.FirstOrDefault(f => f.ProviderName.Equals(providerName, StringComparison.OrdinalIgnoreCase));
            if (factory is null)
            {
                return null;
            }

            ExternalLoginProviderModel model = null;
            // The context is disposed before CreateAsync runs, so the factory receives only the
            // settings already loaded into the model.
            using (var dbContext = _dbHelper.GetISDbContext())
            {
                model = await dbContext.ExternalLoginProviders.FindAsync(providerName);
            }
            if (model is null)
            {
                return null;
            }

            var loggerFactory = _serviceProvider.GetRequiredService<ILoggerFactory>();
            try
            {
                var logger = loggerFactory?.CreateLogger($"[ExternalLoginProvider][{providerName}]");
                var tmpDataStore = _serviceProvider.GetRequiredService<ITmpDataStore>();
                // Each provider gets a logger named after it and the shared temporary data store.
                return await factory.CreateAsync(model.Settings, logger, tmpDataStore);
            }
            catch (Exception e)
            {
                loggerFactory?.CreateLogger("[ExternalLoginProvider][GetProviderAsync]")
                    ?.LogError(e, $"Get the specified external login provider '{providerName}' failed.");
                return null;
            }
        }

        public void LoadExternalControllers(IMvcBuilder mvcBuilder)
        {
            var logger = _serviceProvider.GetRequiredService<ILoggerFactory>()?.CreateLogger("[ExternalLoginProviderLoadService][LoadExternalControllers]");
            // Initializes on demand, so this can run during startup before LoadProvidersAsync.
            if (!_initialized)
            {
                Initialize(logger);
            }

            // Only assemblies that yielded a factory are in this list, so a DLL without one
            // contributes no controllers.
            foreach (var assembly in _assemblies)
            {
                try
                {
                    mvcBuilder.AddApplicationPart(assembly);
                }
                catch (Exception e)
                {
                    logger?.LogError(e, $"Add application part for assembly '{assembly.FullName}' failed.");
                }
            }
        }

        public void LoadExternalRazorPages(IServiceCollection services)
        {
            var logger = _serviceProvider.GetRequiredService<ILoggerFactory>()?.CreateLogger("[ExternalLoginProviderLoadService][LoadExternalRazorPages]");
            if (!_initialized)
            {
                Initialize(logger);
            }

            // The lambda runs when the options are first built, not now, so it reads _assemblies
            // as they stand at that time.
            services.Configure<MvcRazorRuntimeCompilationOptions>(options =>
            {
                foreach (var assembly in _assemblies)
                {
                    var assemblyName = assembly.GetName().Name;
                    // For an assembly named Foo the root is
                    // GrapeCity.Enterprise.Identity.ExternalLoginProvider.Foo, so views must be
                    // embedded under that namespace to be found.
                    var baseNamespace = $"GrapeCity.Enterprise.Identity.ExternalLoginProvider.{assemblyName}";
                    try
                    {
                        options.FileProviders.Add(new EmbeddedFileProvider(assembly, baseNamespace));
                    }
                    catch (Exception e)
                    {
                        logger?.LogError(e, $"Add embedded file provider '{baseNamespace}' failed.");
                    }
                }
            });
        }
        #endregion
    }
}
