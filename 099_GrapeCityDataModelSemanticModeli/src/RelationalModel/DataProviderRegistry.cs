/*
 * Keeps a process-wide map from provider names to DataProviderFactory instances, built lazily by
 * scanning a providers folder for assemblies and creating every concrete factory type found in
 * them. The first read of RegisteredFactories runs InitRegisteredFactories under a lock. That
 * method finds the folder with GetProvidersLocation, hooks an AssemblyResolve handler so provider
 * assemblies and their dependencies can be found, and then fills the map through
 * LoadFoundDataProviders. GetFactory, GetRegisteredProviderFactories and Register all work on that
 * same map. Names are always stored upper-cased, so lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public static class DataProviderRegistry
    {
        /// <summary>
        /// Null until the first scan finishes. It is volatile so that the check made outside the
        /// lock in RegisteredFactories sees a dictionary fully published by another thread.
        /// </summary>
        private static volatile Dictionary<string, DataProviderFactory> _registeredFactories;

        /// <summary>
        /// Used when the settings give no directory. Because it is relative, GetProvidersLocation
        /// resolves it against the assembly folder or the current directory.
        /// </summary>
        private static readonly string DefaultProvidersPath = Path.Combine("..", "DataProviders");
        private static readonly object SyncRoot = new object();

        private static Dictionary<string, DataProviderFactory> RegisteredFactories
        {
            get
            {
                if (_registeredFactories == null)
                {
                    lock (SyncRoot)
                    {
                        // Checked again inside the lock because another thread may have finished
                        // the scan while this one waited. Without this second check the folder
                        // would be scanned, and the resolve handler hooked, twice.
                        if (_registeredFactories == null)
                        {
                            InitRegisteredFactories();
                        }

                    }
                }

                return _registeredFactories;
            }
        }

        private static void InitRegisteredFactories()
        {

            // The scan fills a local dictionary, published only once it is complete, so another
            // thread never sees a registry that is still being filled.
            var factories = new Dictionary<string, DataProviderFactory>();
            var providers_path = GetProvidersLocation();

            // The handler is attached to the whole AppDomain and is never removed here. It
            // captures providers_path, so later resolutions keep looking in the same folder.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name);

                // Assemblies of this library's own family are never loaded from the providers
                // folder. They are either answered from what is already loaded or declined.
                if (name.Name.StartsWith("GrapeCity.DataModel.SemanticModeling", StringComparison.InvariantCulture))
                {
                    var names = args.Name.Split(',');

                    var assemblyName = names[0];
                    // The full name is split on commas, and its third part is the culture entry,
                    // for example "Culture=de". Only satellites for a specific culture are
                    // refused; neutral ones go on.
                    var cutureName = names[2];
                    var isResourceAssembly = assemblyName.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase)
                                              && !cutureName.EndsWith("neutral", StringComparison.InvariantCultureIgnoreCase);

                    if (isResourceAssembly)
                    {
                        Trace(TraceLevel.Error, string.Format("Cannot resolve '{0}' resources for assembly {1}", cutureName, "GrapeCity.DataModel.SemanticModeling"));
                        return null;
                    }

                    var version = name.Version;

                    // A request for version 1.0 with revision 651 is declined outright, whatever
                    // its build number.
                    if (version.Major == 1 && version.Minor == 0 && version.Revision == 651)
                    {
                        return null;
                    }

                    var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies()
                        .FirstOrDefault(assembly => string.Equals(assembly.GetName().Name, name.Name, StringComparison.InvariantCultureIgnoreCase));

                    if (loadedAssembly == null)
                    {
                        return null;
                    }

                    var loadedAssemblyVersion = loadedAssembly.GetName().Version;
                    // Binds to the loaded copy when the major versions match and the requested
                    // minor is not newer. Asking for 2.1 while 2.3 is loaded returns 2.3; asking
                    // for 2.4 or 3.0 returns null.
                    if (version.Major == loadedAssemblyVersion.Major && version.Minor <= loadedAssemblyVersion.Minor)
                    {
                        return loadedAssembly;
                    }

                    return null;
                }

                // Any other name is looked up as "<simple name>.dll" directly in the providers
                // folder; subfolders are not searched.
                var file_path = Path.Combine(providers_path, name.Name + ".dll");

                if (File.Exists(file_path))
                {
                    Assembly assembly = null;

                    try
                    {
                        // A load failure is only traced; assembly stays null and the handler
                        // declines.
                        assembly = Assembly.LoadFile(file_path);
                    }
                    catch (Exception exception)
                    {
                        Trace(TraceLevel.Error, exception);
                    }

                    if (assembly == null)
                    {
                        return null;
                    }

                    // The file is handed back only when its full name matches the request
                    // case-insensitively, including version, culture and public key token. A copy
                    // with a different version is therefore not substituted, even though it has
                    // been loaded by now.
                    if (!assembly.FullName.Equals(name.FullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return null;
                    }

                    return assembly;
                }

                Trace(TraceLevel.Error, string.Format("Cannot find assembly {0} in the path {1}.", name.Name, file_path));

                return null;
            };
            // The handler is hooked before the scan, so provider assemblies loaded by
            // LoadFoundDataProviders can resolve their dependencies from the same folder.
            LoadFoundDataProviders(providers_path, factories);
            // If the scan throws, this line is never reached and the field stays null. The next
            // access then runs InitRegisteredFactories again and hooks another handler.
            _registeredFactories = factories;
        }

        public static DataProviderFactory GetFactory(string dataProviderName)
        {
            // The name is upper-cased, so "sqlite" and "SQLite" both find the key "SQLITE". An
            // unknown name throws a plain Exception rather than returning null.
            if (!RegisteredFactories.Keys.Contains(dataProviderName.ToUpper()))
            {
                throw new Exception("Factory with provided name is not registered!");
            }

            return RegisteredFactories[dataProviderName.ToUpper()];
        }

        public static IDictionary<string, DataProviderFactory> GetRegisteredProviderFactories()
        {
            // Returns a copy, so callers can read or change it without altering the registry.
            return new Dictionary<string, DataProviderFactory>(RegisteredFactories);
        }

        public static void Register(string dataProviderName, DataProviderFactory factory)
        {
            if (string.IsNullOrEmpty(dataProviderName))
            {
                throw new ArgumentNullException("dataProviderName");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            var upperName = dataProviderName.ToUpper();

            // Reading RegisteredFactories first forces the folder scan. A factory registered here
            // therefore replaces a scanned one of the same name, and the scan never overwrites it
            // later. Names that differ only in case count as the same provider.
            if (RegisteredFactories.Keys.Contains(upperName))
            {
                RegisteredFactories[upperName] = factory;

                return;
            }

            RegisteredFactories.Add(upperName, factory);
        }

        private static void Trace(TraceLevel level, string message)
        {
            // Only Info and Error are mapped to DiagContext.Engine; messages at any other level,
            // such as Warning or Verbose, are dropped.
            var traces = new Dictionary<TraceLevel, Action<string>>
            {
                { TraceLevel.Info, DiagContext.Engine.TraceInformation },
                { TraceLevel.Error, DiagContext.Engine.TraceError }
            };

            if (traces.ContainsKey(level))
            {
                traces[level](message);
            }
        }

        private static void Trace(TraceLevel level, Exception exception)
        {
            Trace(level, exception.ToString());
        }

        private static string AssemblyDirectory
        {
            get
            {
                // Folder of the file this class was loaded from.
                return Path.GetDirectoryName(typeof(DataProviderRegistry).Assembly.Location);
            }
        }

        private static string GetProvidersLocation()
        {
            var location = DataProvidersSettings.GetLocationPath();

            if (string.IsNullOrEmpty(location))
            {
                Trace(TraceLevel.Info, string.Format("Cannot locate 'SemanticDataProviders->Directory' setting in semanticDataProviders.json file, defaulting to relative path '{0}'", DefaultProvidersPath));
                location = DefaultProvidersPath;
            }

            // A relative path is tried against each root in order, and the first existing folder
            // wins. For example, with the default "../DataProviders" and the assembly in /app/bin,
            // /app/DataProviders is tried first.
            if (!Path.IsPathRooted(location))
            {
                var candidate_roots = new[]
                {
                    /* bin path is a good choice, the current directory changes when the VS tests are run */
                    AssemblyDirectory,
                    Directory.GetCurrentDirectory()
                };

                foreach (var root in candidate_roots)
                {
                    var candidate_path = Path.Combine(root, location);

                    if (Directory.Exists(candidate_path))
                    {
                        Trace(TraceLevel.Info, string.Format("Full path of 'SemanticDataProviders->Directory' is '{0}'", candidate_path));
                        return candidate_path;
                    }
                }
            }

            // Rooted paths, and relative ones found under neither root, come back unchanged.
            // LoadFoundDataProviders then checks such a relative path against the current
            // directory, and a missing folder simply yields no factories.
            return location;
        }

        private static void LoadFoundDataProviders(string path, Dictionary<string, DataProviderFactory> factories)
        {
            // A missing folder is not an error; the registry then holds only factories added later
            // through Register.
            if (Directory.Exists(path))
            {
                // After each stage, OnError traces any exception thrown while that stage advances
                // and asks it for its next element, instead of letting the exception end the query
                // at once. The chain is lazy and runs only at ToList below.
                var types = Directory.GetFiles(path)
                    .OnError(exception => Trace(TraceLevel.Error, exception))
                    .Where(p => ".dll".Equals(Path.GetExtension(p), StringComparison.OrdinalIgnoreCase))
                    .OnError(exception => Trace(TraceLevel.Error, exception))
                    .Select(Assembly.LoadFile)
                    .OnError(exception => Trace(TraceLevel.Error, exception))
                    .SelectMany(assembly =>  {
                        // An assembly whose types cannot all be loaded contributes no factories,
                        // and this failure is not traced.
                        try {
                            return assembly.GetTypes();
                        } catch {
                            return new Type[]{}; 
                        }})
                    .Where(type => typeof(DataProviderFactory).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    .OnError(exception => Trace(TraceLevel.Error, exception));

                // The types kept are concrete, assignable to DataProviderFactory, and have the
                // public parameterless constructor that Activator.CreateInstance needs.
                foreach (var type in types.ToList())
                {
                    var provider = (DataProviderFactory)Activator.CreateInstance(type);
                    // A factory with an empty Name aborts the whole scan with this exception, and
                    // the registry stays unpublished.
                    if (string.IsNullOrEmpty(provider.Name))
                    {
                        throw new ArgumentNullException("dataProviderName");
                    }

                    // Factories whose upper-cased names collide do not raise an error; the one met
                    // last, in file and type order, wins.
                    factories[provider.Name.ToUpper()] = provider;
                }
            }
        }
    }
}
