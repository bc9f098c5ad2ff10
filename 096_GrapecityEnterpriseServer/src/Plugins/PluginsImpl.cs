/*
 * Discovers and instantiates server plugins named in the Plugins configuration section. Explicit
 * DLL paths and plugin directories are turned into assembly files, and each file is loaded through
 * LoadPluginAssembly. LoadPluginTypesFromAssembly then creates one instance per concrete
 * IServerPlugin class, and each instance is wrapped in a PluginInfo together with its folder and
 * assembly. The whole pipeline is deferred and runs only when LoadPlugins materializes it. Any
 * file, type or constructor that fails is logged and skipped rather than aborting the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Grapecity.Enterprise.Server.Plugins
{
#nullable enable
    public static class PluginsImpl
    {
        public static IEnumerable<PluginInfo> LoadPlugins(IConfiguration configuration)
        {
            var pluginsConfiguration = configuration.GetSection(ConfigurationKeys.Plugins);
            var pluginsConfig = new PluginsConfig();
            // Directories and Paths stay null when the section lacks them, and the Length patterns
            // below treat null the same as an empty array.
            pluginsConfiguration.Bind(pluginsConfig);

            // Registered before the deferred query runs, so the redirect is in place when plugin
            // types are first resolved.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            var result = Enumerable.Empty<PluginInfo>();
            if (pluginsConfig.Paths is { Length: > 0 })
            {
                Log.Debug("Plugins (paths): " + string.Join(", ", pluginsConfig.Paths.Select(d => $"'{d}'")) + ".");
                // Each listed file that exists is loaded by its full path, and its containing
                // folder becomes the PluginInfo directory. Missing files are skipped without a log
                // line; files that fail to load are logged and dropped.
                result = result
                    .Concat(pluginsConfig.Paths
                        .Where(pluginDll => File.Exists(pluginDll))
                        .Select(pluginDll => (pluginDll, pluginDir: Path.GetDirectoryName(pluginDll)))
                        .Select(a => (a, asm: LoadPluginAssembly(Path.GetFullPath(a.pluginDll))))
                        .Where(a => a.asm != null)
                        .SelectMany(a => LoadPluginTypesFromAssembly(a.asm!),
                            (a, module) => new PluginInfo(module, new DirectoryInfo(a.a.pluginDir!), a.asm!)));
            }

            if (pluginsConfig.Directories is { Length: > 0 })
            {
                Log.Debug("Plugin directories: " +
                    string.Join(", ", pluginsConfig.Directories.Select(d => $"'{d}'")) + ".");

                // Scans each existing directory's immediate subfolders, then the directory itself,
                // and tries every top-level *.dll in each of them. Example: with plugins/A/a.dll
                // and plugins/x.dll, a.dll gets DirectoryInfo plugins/A and x.dll gets plugins. A
                // DLL with no plugin classes yields nothing.
                result = result
                    .Concat(pluginsConfig.Directories
                        .Where(directory => Directory.Exists(directory))
                        .SelectMany(
                            directory => Directory.EnumerateDirectories(directory).Concat(new[] {directory}),
                            (directory, pluginDir) => (directory, pluginDir)
                        )
                        .SelectMany(a => Directory.EnumerateFiles(a.pluginDir, "*.dll"),
                            (a, pluginDll) => (a, pluginDll))
                        .Select(a => (a, asm: LoadPluginAssembly(Path.GetFullPath(a.pluginDll))))
                        .Where(a => a.asm != null)
                        .SelectMany(a => LoadPluginTypesFromAssembly(a.asm!),
                            (a, module) => new PluginInfo(module, new DirectoryInfo(a.a.a.pluginDir), a.asm!)));
            }

            // ToList forces the deferred queries, so assembly loading, plugin construction and
            // their log lines all happen here. With neither list configured, the result is an
            // empty list.
            return result.ToList();

            // Maps any request for Belrovan.Server.Facade to the assembly holding IServerPlugin, so
            // plugins built against that name bind to the host's copy of the interface rather than
            // loading a second one.
            static Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
            {
                var name = new AssemblyName(args.Name);
                if (name.Name == "Belrovan.Server.Facade")
                {
                    return typeof(IServerPlugin).Assembly;
                }

                return null;
            }

            IEnumerable<IServerPlugin> LoadPluginTypesFromAssembly(Assembly asm)
            {
                // C# forbids yield return inside a try that has a catch, so the types are fetched
                // in their own try and iterated afterwards. Any failure, such as a type that
                // cannot be loaded, skips the whole assembly.
                Type[]? types = null;
                try
                {
                    types = asm.GetTypes() ?? Array.Empty<Type>();
                }
                catch (Exception e)
                {
                    Log.Error(e, $"Getting types from {asm.FullName} failed");
                    yield break;
                }

                foreach (var type in types)
                {
                    // Only concrete classes whose full interface list, including inherited
                    // interfaces, contains IServerPlugin are instantiated.
                    if (!type.GetTypeInfo().IsClass || type.GetTypeInfo().IsAbstract ||
                        !type.GetTypeInfo().GetInterfaces().Contains(typeof(IServerPlugin)))
                        continue;

                    IServerPlugin? pluginInstance = null;
                    try
                    {
                        // Prefers a public constructor taking exactly one parameter of type
                        // IConfiguration. A parameter of a derived type such as IConfigurationRoot
                        // doesn't match, because the types are compared by equality.
                        var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                            .Select(construtor => (construtor, parameters: construtor.GetParameters()))
                            .Where(a => a.parameters.Length == 1 &&
                                        typeof(IConfiguration) == a.parameters.First().ParameterType)
                            .Select(a => a.construtor)
                            .FirstOrDefault();
                        if (constructor != null)
                        {
                            pluginInstance = constructor.Invoke(new object[] {configuration}) as IServerPlugin;
                        }
                        else
                        {
                            // Without that constructor, a public parameterless one is required;
                            // otherwise Activator throws and the catch below logs it.
                            pluginInstance = Activator.CreateInstance(type) as IServerPlugin;
                        }

                        Log.Information("Loaded plugin {@pluginName}, version {@version}", pluginInstance!.Name,
                            type.Assembly.GetName().Version?.ToString());
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, $"Creating instance of {type.GetTypeInfo().FullName} failed");
                    }

                    // The yield sits outside the try for the same language rule. A type whose
                    // construction threw yields nothing.
                    if (pluginInstance is not null)
                    {
                        yield return pluginInstance;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing, so callers can drop failed loads with a null check.
        /// </summary>
        internal static Assembly? LoadPluginAssembly(string fullPath)
        {
            try
            {
                Log.Debug("Loading plugin assembly from '" + fullPath + "'.");
                return Assembly.LoadFrom(fullPath);
            }
            catch (Exception e)
            {
                Log.Error(e, "Loading plugin assembly from '" + fullPath + "' has failed.");
                return null;
            }
        }

        /// <summary>
        /// Bound from the Plugins configuration section: Directories are scanned for plugin
        /// folders, and Paths name individual plugin DLLs.
        /// </summary>
        public class PluginsConfig
        {
            public string[]? Directories { get; set; }

            public string[]? Paths { get; set; }
        }
    }
}
