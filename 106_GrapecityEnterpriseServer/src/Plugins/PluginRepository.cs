using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// The server's plug-ins in the order they were added. It calls the plug-ins' own
    /// ConfigureServices and Configure methods, whose Configure parameters come from the services.
    /// </summary>
    public class PluginRepository : IEnumerable<PluginInfo>
    {
        private readonly List<PluginInfo> _plugins = new List<PluginInfo>();

        public void Add(PluginInfo plugin)
        {
            _plugins.Add(plugin ?? throw new ArgumentNullException(nameof(plugin)));
        }

        public IEnumerable<PluginInfo> Plugins => _plugins;

        public IEnumerable<IServerPlugin> Modules => _plugins.Select(p => p.Module);

        /// <summary>
        /// The plug-in with the key, ignoring case; null if there is none.
        /// </summary>
        public IServerPlugin GetModule(string key)
        {
            return Modules.FirstOrDefault(m => string.Equals(m.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Puts each setting's default value into the configuration as "plugin:group:key" where
        /// the configuration holds no value for it.
        /// </summary>
        public void FillDefaultPluginsSettings(IConfiguration configuration)
        {
            foreach (var module in Modules)
            {
                foreach (var group in module.Settings ?? Array.Empty<SettingsGroup>())
                {
                    foreach (var property in group.Properties ?? Array.Empty<PropertyDescriptor>())
                    {
                        var key = $"{module.Key}:{group.Key}:{property.ValuePath}";
                        if (property.DefaultValue == null || configuration[key] != null)
                        {
                            continue;
                        }
                        configuration[key] = property.DefaultValue switch
                        {
                            string s => s,
                            bool b => b ? "true" : "false",
                            IConvertible c => c.ToString(CultureInfo.InvariantCulture),
                            var o => JsonConvert.SerializeObject(o)
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Calls each plug-in's public ConfigureServices(IServiceCollection, IConfiguration).
        /// </summary>
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            foreach (var module in Modules)
            {
                var method = module.GetType().GetMethod("ConfigureServices", BindingFlags.Public | BindingFlags.Instance,
                    null, new[] { typeof(IServiceCollection), typeof(IConfiguration) }, null);
                method?.Invoke(module, new object[] { services, configuration });
            }
        }

        /// <summary>
        /// Calls each plug-in's public Configure method, its arguments taken from the services
        /// (the application builder itself for an IApplicationBuilder parameter).
        /// </summary>
        public void Configure(IApplicationBuilder app)
        {
            using var scope = app.ApplicationServices.CreateScope();
            foreach (var module in Modules)
            {
                foreach (var method in module.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                             .Where(m => m.Name == "Configure" && m.ReturnType == typeof(void)))
                {
                    var arguments = method.GetParameters()
                        .Select(p => p.ParameterType == typeof(IApplicationBuilder)
                            ? app
                            : scope.ServiceProvider.GetRequiredService(p.ParameterType))
                        .ToArray();
                    method.Invoke(module, arguments);
                }
            }
        }

        /// <summary>
        /// Lets each plug-in fill its stored collections as the local administrator, then tells
        /// it that the server has started.
        /// </summary>
        public void InitializePlugin(IApplicationBuilder app)
        {
            var sessionFactory = app.ApplicationServices.GetRequiredService<IStorageSessionFactory>();
            foreach (var module in Modules)
            {
                using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    module.InitializeDataStore(session);
                }
                module.OnServerStarted(app.ApplicationServices);
            }
        }

        public IEnumerator<PluginInfo> GetEnumerator() => _plugins.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
