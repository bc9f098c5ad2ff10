using System;
using System.Linq;
using Grapecity.Enterprise.Server.Plugins;
using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server
{
    internal static partial class StorageServicesConfiguration
    {
        /// <summary>
        /// Every plug-in is a data plug-in of the storage: its storage collections become tables
        /// named after the plug-in key ("server_Document"), at the plug-in's data model version,
        /// brought there by its migrators (which get the database type's name, e.g. "Postgres").
        /// </summary>
        private static void DataPluginAction(IServiceProvider serviceProvider, IStorageDataPluginConfigurator configurator)
        {
            var plugins = serviceProvider.GetRequiredService<PluginRepository>();
            foreach (var module in plugins.Modules)
            {
                configurator.AddPlugin(new StorageDataPluginConfigItem
                {
                    PluginName = module.Key,
                    Version = module.DataModelVersion,
                    DataModels = (module.StorageCollections ?? Array.Empty<Type>()).ToArray(),
                    DataModelMigrators = (module.Migrators ?? Enumerable.Empty<Grapecity.Enterprise.Server.Storage.ModelMigrator>())
                        .Select(m => new PluginModelsMigrator
                        {
                            FromVersion = m.FromVersion,
                            ToVersion = m.ToVersion,
                            Action = (connection, databaseType) => m.Action(connection, databaseType.ToString())
                        })
                        .ToList()
                });
            }
        }
    }
}
