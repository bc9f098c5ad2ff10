/*
 * Creates the storage database at startup and keeps it in step with the configured plugins. It
 * makes sure the database and its bookkeeping tables exist. It then compares each configured
 * plugin's data model with the JSON model and version stored in that plugin's PluginInfo row, and
 * for each plugin it creates tables, runs migrators, adds tables, or only updates the version
 * number. BuildDatabaseAndTables is the only public entry and fixes the order: database,
 * InitStatus table, then, inside the table initializer's callback, the internal version table and
 * migrations, the plugin tables and the caller's postAction. CompareModels picks one of three
 * comparison routines from the configured validation policy, and CreateTables acts on the
 * VersionDifference records they yield. Each database step opens and disposes its own DbContext
 * built from the shared options builder.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// Keeps only injected collaborators and the logger, and no per-run state, so each call reads the
/// database again rather than using cached results.
/// </summary>
internal class DatabaseBuilder : IDatabaseBuilder
{
    private readonly StorageDataStoreConfig _dataStoreConfig;
    /// <summary>
    /// Supplies each plugin's configured version, its data model migrators and the
    /// DataModelValidationPolicy that chooses the comparison routine.
    /// </summary>
    private readonly StorageDataPluginConfig _dataPluginConfig;
    private readonly StorageLoggerConfig _loggerConfig;
    /// <summary>
    /// Gives the in-memory plugin models that are compared against the models serialized in the
    /// database, plus each plugin's identity type for building table contexts.
    /// </summary>
    private readonly IDataModelProvider _dataModelProvider;
    /// <summary>
    /// Builds EF models for whole plugins; IncrementalUpdate and CreateNewTables also cast it to
    /// ModelBuilderProvider to build single entity models.
    /// </summary>
    private readonly IModelBuilderProvider _modelBuilderProvider;
    private readonly IDatabaseOptionsBuilder _databaseOptionsBuilder;
    private readonly IPluginTableInitializer _tableInitializer;
    private readonly IStorageInternalMigrator _internalMigrator;
    /// <summary>
    /// Null when the logger config has no LoggerFactory, which is why every log call in this class
    /// goes through the null-conditional operator.
    /// </summary>
    private readonly ILogger _logger;

    public DatabaseBuilder(
        StorageDataStoreConfig dataStoreConfig,
        StorageDataPluginConfig dataPluginConfig,
        StorageLoggerConfig loggerConfig,
        IDataModelProvider dataModelProvider,
        IModelBuilderProvider modelBuilderProvider,
        IDatabaseOptionsBuilder databaseOptionsBuilder,
        IPluginTableInitializer tableInitializer,
        IStorageInternalMigrator internalMigrator)
    {
        _dataStoreConfig = dataStoreConfig;
        _dataPluginConfig = dataPluginConfig;
        _dataModelProvider = dataModelProvider; 
        _modelBuilderProvider = modelBuilderProvider;
        _loggerConfig = loggerConfig;
        _databaseOptionsBuilder = databaseOptionsBuilder;
        _tableInitializer = tableInitializer;
        _internalMigrator = internalMigrator;
        _logger = loggerConfig.LoggerFactory?.CreateLogger<DatabaseBuilder>();
    }

    /// <summary>
    /// The order matters: plugin metadata can only be read after the database and the PluginInfo
    /// table exist, and plugin tables are compared only after the internal migrations have brought
    /// the bookkeeping schema to its latest version. postAction may be null and runs after the
    /// plugin tables are in place.
    /// </summary>
    public void BuildDatabaseAndTables(Action postAction, bool deleteExistingDatabase = false)
    {
        CreateDatabase(deleteExistingDatabase);
        CreateInitStatusTable();
        // Everything that depends on the plugin models runs inside the callback given to the table
        // initializer, so the initializer decides how and when it runs.
        _tableInitializer.Initialize(() =>
        {
            _internalMigrator.CreateSysVersionTable();
            _internalMigrator.MigrateToLatestVersion();

            CreateTables();
            postAction?.Invoke();
        });
    }

    /// <summary>
    /// Makes sure the InitStatus table exists, with at most three attempts. Each attempt probes the
    /// table with a query and, if that query throws, tries to create the table. A failed creation
    /// waits three seconds before the next attempt. After the third failure it logs and throws
    /// StorageInitializationException.
    /// </summary>
    private void CreateInitStatusTable()
    {
        var tried = 0;
        do
        {
            // The context is created with a null logger config, so its own EF logging does not
            // come from the storage logger settings here; the using declaration disposes it at the
            // end of each loop pass.
            using var dbContext = new InitStatusDbContext(null, _databaseOptionsBuilder);
            var databaseCreator = dbContext.GetService<IRelationalDatabaseCreator>();
            try
            {
                // Any() forces a real query; any exception, such as a missing table, is taken to
                // mean the table has to be created.
                var _ = dbContext.Set<InitStatus>().Any();
                return;
            }
            catch
            {
                try
                {
                    // CreateTables creates the tables of this context's model; the database itself
                    // was already made by CreateDatabase.
                    databaseCreator.CreateTables();
                    _logger?.LogDebug("InitStatus table initialized.");
                    return;
                }
                catch
                {
                    Task.Delay(TimeSpan.FromSeconds(3)).Wait();
                    // In a do-while, continue jumps to the loop condition, so this failed attempt
                    // still counts: tried goes 0→1→2→3 and the loop stops after the third pass.
                    continue;
                }
            }
        } while (++tried < 3);
        _logger?.LogError("Failed to create/load {@tableName} table.", "InitStatus");
        throw new StorageInitializationException("Failed to create/load InitStatus table.");
    }

    /// <summary>
    /// Reads the stored PluginInfo rows once. If there are none, this is a fresh database and every
    /// configured plugin gets its full set of tables. Otherwise each configured model is compared
    /// against its stored row under the active policy and the resulting operation is applied.
    /// Plugins that are stored but not configured are only logged, never changed.
    /// </summary>
    private void CreateTables()
    {
        var dbModels = GetDbDataPluginModels();

        // An empty PluginInfo table skips the policy check entirely, so even the FuzzyMatch
        // policy, which otherwise rejects unknown plugins, accepts a brand-new database.
        if (!dbModels.Any())
        {
            _logger?.LogDebug("Found empty target database. Creating tables of all plugins...");
            foreach (var plugin in _dataModelProvider.GetPluginModels())
            {
                _logger?.LogDebug("Creating tables for plugin {@pluginName} ...", plugin.PluginName);
                CreateTablesForNewPlugin(plugin);
            }
        }
        else
        {
            _logger?.LogDebug("Comparing existing database models with plugin models ...");
            var configuratingModels = _dataModelProvider.GetPluginModels();
            // This only writes debug logs; it returns at once unless debug logging is on, and it
            // changes nothing.
            DetectAndLogDetailedDifferences(dbModels, configuratingModels);

            // ToList runs the whole comparison before any migration. A policy error for any plugin
            // is therefore thrown before tables or rows change for the plugins listed before it.
            var migrations = CompareModels(dbModels, configuratingModels).ToList();
            foreach (var migration in migrations)
            {
                switch (migration.Operation)
                {
                    case ModelMigrationOperation.NothingChanged:
                        _logger?.LogDebug("Models of plugin {@pluginName} : {@status}.", migration.PluginName, "Nothing changed");
                        break;
                    case ModelMigrationOperation.CreateNewTables_InitVersionNo:
                        _logger?.LogInformation("Models of plugin {@pluginName} : {@status}.", migration.PluginName, "Will add all tables");
                        _logger?.LogDebug("Creating tables for plugin {@pluginName}...", migration.PluginName);
                        CreateTablesForNewPlugin(GetConfiguratingPluginModels(migration.PluginName));
                        break;
                    case ModelMigrationOperation.MigrateModels_UpdateVersionNo:
                        _logger?.LogInformation("Models of plugin {@pluginName} : {@status}.", migration.PluginName, $"Will migrate from version {migration.OldVersion} to {migration.NewVersion}");
                        _logger?.LogDebug("Migrating data of plugin {@pluginName}...", migration.PluginName);
                        // Keeps only the pairs with no stored model and a configured model, which
                        // is the shape CompareModelsExactly gives to tables that are new in the
                        // configured model; these tables are created before the migrators run.
                        var additions = migration.ModelDifferences
                            .Where(d => d is { Item2: not null, Item1: null })
                            .Select(d => d.Item2.Value);
                        // OldVersion.Value is safe here because only the exact comparison yields
                        // this operation, and it always sets OldVersion from an existing row.
                        MigratePluginData(migration.PluginName, migration.OldVersion.Value, migration.NewVersion, additions);
                        break;
                    case ModelMigrationOperation.UpdateVersionNo:
                        _logger?.LogDebug("Models of plugin {@pluginName} : {@status}.", migration.PluginName, "Model unchanged with version number increased");
                        _logger?.LogDebug("Updating version info of plugin {@pluginName}...", migration.PluginName);
                        UpdateVersionNo(migration.PluginName, migration.NewVersion);
                        break;
                    case ModelMigrationOperation.IncrementalUpdate_KeepVersionNo:
                        _logger?.LogInformation("Models of plugin {@pluginName} : {@status}.", migration.PluginName, "Will add new tables");
                        // Adds the new tables and appends their models to the stored JSON; the
                        // stored version number stays the same.
                        IncrementalUpdate(migration);
                        break;
                }
            }
        }

        _logger?.LogInformation("Storage tables initialized.");
    }

    /// <summary>
    /// Runs a plugin's migrators to move its data from oldVersion to newVersion, then stores the
    /// configured model and the new version in PluginInfo. First it checks that the migrators form
    /// one chain with a single start and a single end, and that oldVersion is a start version and
    /// newVersion an end version. Any tables that are new in the configured model are created
    /// before the migrators run, so migrator SQL can use them.
    /// </summary>
    private void MigratePluginData(string pluginName, int oldVersion, int newVersion, IEnumerable<ModelStructure> newModels)
    {
        // First throws if the plugin is missing from the data plugin config; that cannot happen
        // for names that came from the configured models.
        var migrators = _dataPluginConfig.DataPlugins.First(p => p.PluginName == pluginName).DataModelMigrators;
        if (!migrators.Any())
        {
            _logger?.LogError("No proper migrations found supporting version change from {@oldVersion} to {@newVersion}.", oldVersion, newVersion);
            throw new StorageInitializationException($"No proper migrations found supporting version change from {oldVersion} to {newVersion}");
        }

        var migratorsFrom = migrators.Select(m => m.FromVersion).ToList();
        var migratorsTo = migrators.Select(m => m.ToVersion).ToList();

        // The migrators are valid only if no two share a FromVersion or a ToVersion, each goes
        // strictly upward, and exactly one FromVersion and exactly one ToVersion are left
        // unmatched. Example: 1→2 and 2→3 give from {1,2} and to {2,3}, so the unmatched values
        // are {1} and {3} and the check passes. Adding 2→4 would repeat FromVersion 2 and fail.
        if (migratorsFrom.Distinct().Count() != migratorsFrom.Count
            || migratorsTo.Distinct().Count() != migratorsTo.Count
            || migrators.Any(m => m.FromVersion >= m.ToVersion)
            || migratorsFrom.Except(migratorsTo).Count() != 1
            || migratorsTo.Except(migratorsFrom).Count() != 1)
        {
            _logger?.LogError("Invalid migrators found on plugin {@pluginName}", pluginName);
            throw new StorageInitializationException("Invalid migrators found on plugin " + pluginName);
        }

        // The stored version must be the FromVersion of some migrator and the configured version
        // the ToVersion of some migrator; for the chain above, moving from 1 to 3 or from 2 to 3
        // passes, but moving from 3 to 4 does not.
        if (!migratorsFrom.Contains(oldVersion) || !migratorsTo.Contains(newVersion))
        {
            _logger?.LogError("No proper migrations found supporting version change from {@oldVersion} to {@newVersion}.", oldVersion, newVersion);
            throw new StorageInitializationException($"No proper migrations found supporting version change from {oldVersion} to {newVersion}.");
        }

        // Picks the migrators inside the requested range and runs them in ascending FromVersion
        // order. With the chain 1→2, 2→3 and a move from 2 to 3, only 2→3 is selected.
        var invertedMigrators = migrators
            .Where(m => m.FromVersion >= oldVersion && m.ToVersion <= newVersion)
            .OrderBy(m => m.FromVersion)
            .ToList();
        // newModels is a lazy query over the migration's differences, so it is enumerated again by
        // Any, by the log line and by CreateNewTables.
        if (newModels != null && newModels.Any())
        {
            _logger?.LogDebug("Creating missing tables {@tables}.", string.Join(",", newModels.Select(m => $"[{m.MapToTable}]")));
            try
            {
                CreateNewTables(pluginName, newModels);
            }
            catch (Exception ex)
            {
                _logger?.LogError("Migration (creating new tables) failed. {@ex}", ex.ToString());
                throw;
            }
        }

        // Every migrator gets the same opened connection from one context and the configured
        // database type, so a migrator can branch its SQL by database type.
        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            DbConnection connection = dbContext.Database.GetDbConnection();
            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                _logger?.LogError("Migration failed when opening connection. {@ex}", ex.ToString());
                throw;
            }

            foreach (var migrator in invertedMigrators)
            {
                try
                {
                    // A migrator whose Action is null is skipped; an exception from any action is
                    // logged and rethrown, leaving the plugin's stored version unchanged so the
                    // next start tries the migration again.
                    migrator.Action?.Invoke(connection, _dataStoreConfig.DatabaseType);
                }
                catch (Exception ex)
                {
                    _logger?.LogError("Migration (executing SQL) failed. {@ex}", ex.ToString());
                    throw;
                }
            }
        }

        // A fresh context is used to rewrite the PluginInfo row only after all migrators have
        // succeeded; the stored JSON is replaced with the full configured model, not merged with
        // the old one.
        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            var record = dbContext.Set<PluginInfo>().First(p => p.Plugin == pluginName);
            var pluginModel = _dataModelProvider.GetPluginModel(pluginName);
            record.Model = JsonSerializer.SerializeToUtf8Bytes(pluginModel);
            record.ModelVersion = newVersion;
            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Used when the model is unchanged but the configured version is higher: only ModelVersion is
    /// rewritten and the stored model bytes stay as they are.
    /// </summary>
    private void UpdateVersionNo(string pluginName, int newVersion)
    {
        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            var record = dbContext.Set<PluginInfo>().First(p => p.Plugin == pluginName);
            record.ModelVersion = newVersion;
            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Reads the version from the data plugin config, not from the model provider; First throws if
    /// no plugin has that name.
    /// </summary>
    private int GetConfiguratingVersion(string pluginName)
    {
        return _dataPluginConfig.DataPlugins.First(p => p.PluginName == pluginName).Version;
    }

    private PluginModelStructure GetConfiguratingPluginModels(string pluginName)
    {
        return _dataModelProvider.GetPluginModel(pluginName);
    }

    /// <summary>
    /// The default branch throws StorageInternalException for any policy value other than the three
    /// handled here. The routines are iterators, so nothing is checked until the result is
    /// enumerated.
    /// </summary>
    private IEnumerable<VersionDifference> CompareModels(
        PluginInfo[] dbModels,
        IEnumerable<PluginModelStructure> configuratingModels)
    {
        switch (_dataPluginConfig.DataModelValidationPolicy)
        {
            case DataModelValidationPolicy.ExactMatch:
                return CompareModelsExactly(dbModels, configuratingModels);
            case DataModelValidationPolicy.FuzzyMatch:
                return CompareModelsPartially(dbModels, configuratingModels);
            case DataModelValidationPolicy.FuzzyMatchWithUpdate:
                return CompareModelsForIncrementalUpdate(dbModels, configuratingModels);
            default:
                throw new StorageInternalException("Unsupported DataModelValidationPolicy");
        }
    }

    /// <summary>
    /// For each configured plugin: no stored row means create all of its tables. An equal stored
    /// model means nothing changed if the versions match, or only a version update if the
    /// configured version is higher. A different model needs a strictly higher configured version
    /// and leads to a migration. A lower configured version is always an error, and a changed model
    /// under the same version is an error too.
    /// </summary>
    private IEnumerable<VersionDifference> CompareModelsExactly(
        PluginInfo[] dbModels,
        IEnumerable<PluginModelStructure> configuratingModels)
    {
        foreach (var configuratingModel in configuratingModels)
        {
            // Matching is by plugin name only; stored rows without a configured plugin are never
            // visited.
            var model = dbModels.FirstOrDefault(dbm => dbm.Plugin == configuratingModel.PluginName);
            if (model is null)
            {
                //create
                yield return new VersionDifference
                {
                    PluginName = configuratingModel.PluginName,
                    OldVersion = null,
                    NewVersion = GetConfiguratingVersion(configuratingModel.PluginName),
                    Operation = ModelMigrationOperation.CreateNewTables_InitVersionNo,
                };
                continue;
            }

            var bytes = model.Model;
            var dbModel = JsonSerializer.Deserialize<PluginModelStructure>(bytes);
            // Equality between whole plugin models decides between a version-only update and a
            // data migration.
            if (dbModel.Equals(configuratingModel))
            {
                var ov = model.ModelVersion;
                var newVersion = GetConfiguratingVersion(configuratingModel.PluginName);
                // Example: stored version 3 and configured version 2 throws, 3 and 3 yields
                // NothingChanged, and 3 and 4 yields UpdateVersionNo.
                if (ov > newVersion)
                {
                    //error
                    _logger?.LogError("Version of current loading plugin {@pluginName} is less than version recorded in database.", configuratingModel.PluginName);
                    throw new StorageInitializationException("Version of current loading plugin " + configuratingModel.PluginName + " is less than version recorded in database.");
                }
                else if (ov == newVersion)
                {
                    //equals
                    yield return new VersionDifference
                    {
                        PluginName = configuratingModel.PluginName,
                        OldVersion = ov,
                        NewVersion = newVersion,
                        Operation = ModelMigrationOperation.NothingChanged,
                    };
                }
                else
                {
                    yield return new VersionDifference
                    {
                        PluginName = configuratingModel.PluginName,
                        OldVersion = ov,
                        NewVersion = newVersion,
                        Operation = ModelMigrationOperation.UpdateVersionNo,
                    };
                }
            }
            else
            {
                var ov = model.ModelVersion;
                var newVersion = GetConfiguratingVersion(configuratingModel.PluginName);
                if (ov > newVersion)
                {
                    //error
                    _logger?.LogError("Version of current loading plugin {@pluginName} is less than version recorded in database.", configuratingModel.PluginName);
                    throw new StorageInitializationException("Version of current loading plugin " + configuratingModel.PluginName + " is less than version recorded in database.");
                }
                else if (ov == newVersion)
                {
                    _logger?.LogError("Version of current loading plugin {@pluginName} is equal to version recorded in database, but data model has been changed.", configuratingModel.PluginName);
                    throw new StorageInitializationException("Version of current loading plugin " + configuratingModel.PluginName + " is equal to version recorded in database, but data model has been changed.");
                }
                else
                {
                    // New tables are found by comparing MapToTable case-insensitively with the
                    // stored models. Each is paired as (null, configured model), so stored tables
                    // that changed or disappeared are not part of ModelDifferences.
                    var newAdditions = configuratingModel.Models.Where(cm => !dbModel.Models.Any(dbm => dbm.MapToTable.Equals(cm.MapToTable, StringComparison.OrdinalIgnoreCase))).Select(cm => new ValueTuple<ModelStructure?, ModelStructure?>(null, cm)).ToList();

                    yield return new VersionDifference
                    {
                        PluginName = configuratingModel.PluginName,
                        OldVersion = ov,
                        NewVersion = newVersion,
                        Operation = ModelMigrationOperation.MigrateModels_UpdateVersionNo,
                        ModelDifferences = newAdditions
                    };
                }
            }
        }
    }

    /// <summary>
    /// FuzzyMatch only checks the database and never changes it. Every configured plugin must
    /// already have a row with exactly the configured version, and each configured entity model
    /// must equal some stored entity model. Stored models that are not configured are allowed. Any
    /// mismatch throws; otherwise the plugin yields NothingChanged.
    /// </summary>
    private IEnumerable<VersionDifference> CompareModelsPartially(
        PluginInfo[] dbModels,
        IEnumerable<PluginModelStructure> configuratingModels)
    {
        foreach (var configuratingModel in configuratingModels)
        {
            var dbModel = dbModels.FirstOrDefault(dbm => dbm.Plugin == configuratingModel.PluginName);
            if (dbModel is null)
            {
                //error
                _logger?.LogError("Did not find matched data plugin {@pluginName} in database.", configuratingModel.PluginName);
                throw new StorageInitializationException("Did not find matched data plugin [" + configuratingModel.PluginName + "] in database.");
            }

            var version = GetConfiguratingVersion(configuratingModel.PluginName);
            // Any version difference fails here, whether the configured version is higher or
            // lower.
            if (dbModel.ModelVersion != version)
            {
                //error
                _logger?.LogError("Plugin version must match the one in the database when storage option {@mode} is enabled.", "DataModelValidationPolicy.FuzzyMatch");
                throw new StorageInitializationException("Plugin version must match the one in the database when storage option 'DataModelValidationPolicy.FuzzyMatch' is enabled.");
            }

            var deserializedDbModel = JsonSerializer.Deserialize<PluginModelStructure>(dbModel.Model);
            foreach (var pluginModel in configuratingModel.Models)
            {
                // Equality covers the whole entity model, so a configured model fails even if only
                // one property differs from the stored one.
                if (!deserializedDbModel.Models.Any(dbm => dbm.Equals(pluginModel)))
                {
                    //error
                    _logger?.LogError("Data model {@entityType} of plugin {@pluginName} must match the one in the database when storage option {@mode} is enabled.", pluginModel.EntityTypeName, configuratingModel.PluginName, "DataModelValidationPolicy.FuzzyMatch");
                    throw new StorageInitializationException($"Data model [{pluginModel.EntityTypeName}] of plugin [{configuratingModel.PluginName}] must match the one in the database when storage option 'DataModelValidationPolicy.FuzzyMatch' is enabled.");
                }
            }

            yield return new VersionDifference
            {
                PluginName = configuratingModel.PluginName,
                OldVersion = dbModel.ModelVersion,
                NewVersion = dbModel.ModelVersion,
                Operation = ModelMigrationOperation.NothingChanged,
            };
        }
    }

    /// <summary>
    /// FuzzyMatchWithUpdate creates missing plugins and may add new tables to existing plugins
    /// without changing the version. Entity models that match a stored table must equal it, and the
    /// version must match exactly. New entity models may have foreign keys only to other new entity
    /// models. Stored tables that are no longer configured are kept.
    /// </summary>
    private IEnumerable<VersionDifference> CompareModelsForIncrementalUpdate(
        PluginInfo[] dbModels,
        IEnumerable<PluginModelStructure> configuratingModels)
    {
        foreach (var configuratingModel in configuratingModels)
        {
            var dbModel = dbModels.FirstOrDefault(dbm => dbm.Plugin == configuratingModel.PluginName);
            if (dbModel is null)
            {
                //create
                yield return new VersionDifference
                {
                    PluginName = configuratingModel.PluginName,
                    OldVersion = null,
                    NewVersion = GetConfiguratingVersion(configuratingModel.PluginName),
                    Operation = ModelMigrationOperation.CreateNewTables_InitVersionNo,
                };
                continue;
            }

            var version = GetConfiguratingVersion(configuratingModel.PluginName);
            if (dbModel.ModelVersion != version)
            {
                //error
                _logger?.LogError("Version of plugin {@pluginName} must match the one in the database when storage option {@mode} is enabled.", configuratingModel.PluginName, "DataModelValidationPolicy.FuzzyMatchWithUpdate");
                throw new StorageInitializationException("Plugin version must match the one in the database when storage option 'DataModelValidationPolicy.FuzzyMatchWithUpdate' is enabled.");
            }

            var deserializedDbModel = JsonSerializer.Deserialize<PluginModelStructure>(dbModel.Model);
            var newAdditions = new List<(ModelStructure? origin, ModelStructure? update)>();
            foreach (var pluginModel in configuratingModel.Models)
            {
                // Here table names are compared with ==, so only an exact, case-sensitive name
                // counts as a match, unlike the case-insensitive comparison in
                // CompareModelsExactly.
                var dbMatch = deserializedDbModel.Models.FirstOrDefault(m => m.MapToTable == pluginModel.MapToTable);
                // ModelStructure is a struct, so a miss returns the default value; a null
                // MapToTable is how a miss is detected.
                if (dbMatch.MapToTable == null)
                {
                    newAdditions.Add((null, pluginModel));
                    continue;
                }

                if (!dbMatch.Equals(pluginModel))
                {
                    //error
                    _logger?.LogError("Data model {@modelName} of plugin {@pluginName} does not match the one with same name in the database when storage option {@mode} is enabled.", pluginModel.EntityTypeName, configuratingModel.PluginName, "DataModelValidationPolicy.FuzzyMatchWithUpdate");
                    throw new StorageInitializationException($"Data model [{pluginModel.EntityTypeName}] of plugin [{configuratingModel.PluginName}] does not match the one with same name in the database when storage option 'DataModelValidationPolicy.FuzzyMatchWithUpdate' is enabled.");
                }
            }

            // The plugin name is taken from the stored row; both versions stay at the stored value
            // because this policy never changes version numbers.
            var incremental = new VersionDifference
            {
                PluginName = dbModel.Plugin,
                OldVersion = dbModel.ModelVersion,
                NewVersion = dbModel.ModelVersion,
            };

            //check FK for new model
            if (newAdditions.Any())
            {
                // Only the new entity models are checked. Example: a new model A whose foreign key
                // points at new model B passes, but if it points at an entity type that already
                // has a table, it is rejected.
                var incrementalEntityTypeNames = newAdditions.Select(i => i.update.Value.EntityTypeName).ToList();
                var problematicModel = newAdditions.FirstOrDefault(update => update.update.Value.Properties.Any(p => p.ForeignKey.HasValue && !incrementalEntityTypeNames.Contains(p.ForeignKey.Value.ToEntityTypeName))).update;
                if (problematicModel.HasValue)
                {
                    //error
                    _logger?.LogError("Data model {@newEntityTypeName} of plugin {@existingPlugin} contains invalid foreign keys when storage option {@mode} is enabled.", problematicModel.Value.EntityTypeName, dbModel.Plugin, "DataModelValidationPolicy.FuzzyMatchWithUpdate");
                    throw new StorageInitializationException($"Data model [{problematicModel.Value.EntityTypeName}] of plugin [{dbModel.Plugin}] contains invalid foreign keys when storage option 'DataModelValidationPolicy.FuzzyMatchWithUpdate' is enabled.");
                }
                incremental.Operation = ModelMigrationOperation.IncrementalUpdate_KeepVersionNo;
                incremental.ModelDifferences = newAdditions;
            }
            else
            {
                incremental.Operation = ModelMigrationOperation.NothingChanged;
            }

            yield return incremental;
        }
    }

    /// <summary>
    /// Builds the plugin's full EF model, creates all of its tables in one CreateTables call, and
    /// then inserts a PluginInfo row with a new GUID id, the configured version and the plugin
    /// model as UTF-8 JSON.
    /// </summary>
    private void CreateTablesForNewPlugin(PluginModelStructure plugin)
    {
        var pluginName = plugin.PluginName;
        var pluginIdentityType = _dataModelProvider.GetPluginIdentityType(plugin.PluginName);
        var mb = _modelBuilderProvider.CreateModelBuilder(pluginName);
        using (var dbContext = PluginTableBuilderDbContext.CreateDbContext(pluginIdentityType, mb, _loggerConfig, _databaseOptionsBuilder))
        {
            var databaseCreator = dbContext.GetService<IRelationalDatabaseCreator>();
            // The tables are created before the PluginInfo row is written, so if creation fails no
            // row is saved and the plugin looks new again on the next start.
            databaseCreator.CreateTables();
            // Tables without MapToTable are logged under their entity type name.
            _logger?.LogDebug("Table created: {@created}.", string.Join(",", plugin.Models.Select(m => m.MapToTable ?? m.EntityTypeName)));
        }

        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            dbContext.Add(new PluginInfo
            {
                Id = Guid.NewGuid().ToString(),
                Plugin = pluginName,
                ModelVersion = GetConfiguratingVersion(pluginName),
                Model = JsonSerializer.SerializeToUtf8Bytes(plugin)
            });
            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Makes sure the main database exists and holds the PluginInfo table, with at most three
    /// attempts. If deleteIfExisting is true and the database exists, it is dropped first and
    /// created again. A new database gets its tables from EnsureCreated. An existing database is
    /// probed and gets the missing tables created. Only a failed CreateTables waits three seconds;
    /// failed deletes and creates retry at once.
    /// </summary>
    private void CreateDatabase(bool deleteIfExisting)
    {
        var tried = 0;
        do
        {
            // The context is created with a null logger config, like the one in
            // CreateInitStatusTable.
            using var dbContext = new PluginInfoManagementDbContext(null, _databaseOptionsBuilder);
            var databaseCreator = dbContext.GetService<IRelationalDatabaseCreator>();
            var createNew = !databaseCreator.Exists();
            if (!createNew && deleteIfExisting)
            {
                try
                {
                    databaseCreator.EnsureDeleted();
                    _logger?.LogDebug("Storage database deleted.");
                }
                catch
                {
                    // As in CreateInitStatusTable, continue moves to the loop condition, so a
                    // failed delete uses up one of the three attempts.
                    continue;
                }
                createNew = true;
            }
            if (createNew)
            {
                try
                {
                    // EnsureCreated makes the database and this context's tables in one step,
                    // which is why success returns without the probe below.
                    databaseCreator.EnsureCreated();
                    _logger?.LogDebug("New storage database initialized.");
                    return;
                }
                catch
                {
                    continue;
                }
            }
            try
            {
                // Reaching this point means the database already existed; Any() checks whether the
                // PluginInfo table is there.
                var _ = dbContext.Set<PluginInfo>().Any();
                return;
            }
            catch
            {
                try
                {
                    databaseCreator.CreateTables();
                    _logger?.LogDebug("Storage database initialized.");
                    return;
                }
                catch
                {
                    Task.Delay(TimeSpan.FromSeconds(3)).Wait();
                    continue;
                }
            }
        } while (++tried < 3);
        _logger?.LogError("Failed to create primary storage database.");
        throw new StorageInitializationException("Failed to create primary storage database.");

    }

    /// <summary>
    /// Reads every PluginInfo row into an array; each later step that changes a row loads it again
    /// in its own context.
    /// </summary>
    private PluginInfo[] GetDbDataPluginModels()
    {
        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            return dbContext.Set<PluginInfo>().ToArray();
        }
    }

    /// <summary>
    /// Creates tables only for the new entity models in the differences, through a context whose
    /// model holds just those models. It then loads the plugin's stored JSON, appends the new
    /// models and saves it again. Stored models and the version number are not touched.
    /// </summary>
    private void IncrementalUpdate(VersionDifference differences)
    {
        var pluginName = differences.PluginName;
        // Item2 is never null here because CompareModelsForIncrementalUpdate only adds (null,
        // model) pairs.
        var newModels = differences.ModelDifferences.Select(d => d.Item2.Value).ToList();
        var pluginIdentityType = _dataModelProvider.GetPluginIdentityType(pluginName);
        var modelBuilder = _modelBuilderProvider as ModelBuilderProvider;
        using (var dbContext = PluginTableBuilderDbContext.CreateDbContext(pluginIdentityType, builder =>
        {
            foreach (var model in newModels)
            {
                modelBuilder.BuildTables(builder, model, pluginName);
            }
        }, _loggerConfig, _databaseOptionsBuilder))
        {
            var databaseCreator = dbContext.GetService<IRelationalDatabaseCreator>();
            databaseCreator.CreateTables();
        }

        using (var dbContext = new PluginInfoManagementDbContext(_loggerConfig, _databaseOptionsBuilder))
        {
            var record = dbContext.Set<PluginInfo>().FirstOrDefault(p => p.Plugin == pluginName);
            var plugin = JsonSerializer.Deserialize<PluginModelStructure>(record.Model);
            // New models go after the stored ones, so the order of the stored JSON is kept and the
            // next FuzzyMatchWithUpdate run finds these tables as matches.
            plugin.Models = plugin.Models.Concat(newModels).ToArray();
            record.Model = JsonSerializer.SerializeToUtf8Bytes(plugin);
            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Builds a context holding only the given entity models and creates their tables, unless every
    /// table in that context already exists.
    /// </summary>
    private void CreateNewTables(string pluginName, IEnumerable<ModelStructure> newModels)
    {
        var pluginIdentityType = _dataModelProvider.GetPluginIdentityType(pluginName);
        var modelBuilder = _modelBuilderProvider as ModelBuilderProvider;
        using var dbContext = PluginTableBuilderDbContext.CreateDbContext(pluginIdentityType, builder =>
        {
            foreach (var model in newModels)
            {
                modelBuilder.BuildTables(builder, model, pluginName);
            }
        }, _loggerConfig, _databaseOptionsBuilder);

        var databaseCreator = dbContext.GetService<IRelationalDatabaseCreator>();
        // Tables already left by an earlier run whose migrators failed are reused, not created again.
        var tables = dbContext.Model.GetEntityTypes().Select(e => (e.GetTableName(), e.GetSchema())).Where(t => t.Item1 != null).Distinct().ToList();
        // Creation is skipped only when all tables exist; if only some do, CreateTables runs for
        // the whole set. An empty set also goes on to CreateTables.
        if (tables.Any() && tables.All(t => TableExists(dbContext, t.Item1, t.Item2)))
        {
            return;
        }
        databaseCreator.CreateTables();
    }

    /// <summary>
    /// Checks for a table by running a query that returns no rows on the delimited,
    /// schema-qualified name; any exception is taken to mean the table is missing.
    /// </summary>
    private static bool TableExists(DbContext dbContext, string table, string schema)
    {
        try
        {
            var name = dbContext.GetService<ISqlGenerationHelper>().DelimitIdentifier(table, schema);
            dbContext.Database.ExecuteSqlRaw("SELECT 1 FROM " + name + " WHERE 1 = 0");
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Writes debug logs on how the stored plugins differ from the configured ones: plugins on only
    /// one side, version changes, tables on only one side, and, for tables on both sides,
    /// attribute, property and foreign key differences. It reads data and writes logs only, and
    /// returns at once unless a logger exists with debug logging on.
    /// </summary>
    private void DetectAndLogDetailedDifferences(PluginInfo[] dbModels, IEnumerable<PluginModelStructure> models)
    {
        if (_logger is null || !_logger.IsEnabled(LogLevel.Debug))
        {
            return;
        }

        var dbPlugins = dbModels.Select(m => m.Plugin).ToList();
        var memPlugins = models.Select(m => m.PluginName).ToList();

        // 1. 列出删除的插件（数据库中有，内存中没有）
        var removedPluginsInDb = dbPlugins.Except(memPlugins).ToList();
        foreach (var removedPlugin in removedPluginsInDb)
        {
            _logger.LogDebug("[StoragePlugin] DB Plugin {@diff} is not required to be loaded.", removedPlugin);
        }

        // 2. 列出新增的插件（内存中有，数据库中没有）
        var newPluginsInMem = memPlugins.Except(dbPlugins).ToList();
        foreach (var newPlugin in newPluginsInMem)
        {
            _logger.LogDebug("[StoragePlugin] MEM Plugin {@diff} is new to db plugin.", newPlugin);
        }

        // 3. 比较共有的插件
        var sharedPlugins = dbPlugins.Intersect(memPlugins).ToList();
        foreach (var sharedPluginName in sharedPlugins)
        {
            var dbModel = dbModels.First(m => m.Plugin == sharedPluginName);
            // Despite its name, memVersion holds the version stored in the database;
            // memModelVersion is the configured one.
            var memVersion = dbModel.ModelVersion;
            var dbDeserializedModel = JsonSerializer.Deserialize<PluginModelStructure>(dbModel.Model);

            var memModel = models.First(m => m.PluginName == sharedPluginName);
            var memModelVersion = GetConfiguratingVersion(sharedPluginName);
            var memDeserializedmodel = memModel;

            if (memVersion != memModelVersion || !memDeserializedmodel.Equals(dbDeserializedModel))
            {
                if (memVersion != memModelVersion)
                {
                    _logger.LogDebug("[StoragePlugin] Plugin {@sharedPluginName} version number changed: {@dbPluginVersion} -> {@memPluginVersion}", sharedPluginName, memVersion, memModelVersion);
                }
                foreach (var dbMapName in dbDeserializedModel.Models)
                {
                    // Table names are compared case-sensitively here with Equals, so a name that
                    // differs only in case is logged as both missing and new.
                    if (memDeserializedmodel.Models.Any(m => m.MapToTable.Equals(dbMapName.MapToTable)))
                    {
                        continue;
                    }

                    _logger.LogDebug("[StoragePlugin] DB Plugin {@sharedPluginName} entity model {@MapToTable} is not required to be loaded.", sharedPluginName, dbMapName.MapToTable);
                }

                foreach (var memMapName in memDeserializedmodel.Models)
                {
                    if (dbDeserializedModel.Models.Any(m => m.MapToTable.Equals(memMapName.MapToTable)))
                    {
                        continue;
                    }

                    _logger.LogDebug("[StoragePlugin] MEM Plugin {@sharedPluginName} entity model {@MapToTable} is new to db models.", sharedPluginName, memMapName.MapToTable);
                }

                // 3.1 比较共有的实体模型
                var sharedModelNames = dbDeserializedModel.Models.Select(m => m.MapToTable).ToList()
                    .Intersect(memDeserializedmodel.Models.Select(m => m.MapToTable)).ToList();
                foreach (var sharedModelName in sharedModelNames)
                {
                    // Single throws if a table name appears more than once in either model.
                    var dbEntityModel =
                        dbDeserializedModel.Models.Single(m => m.MapToTable == sharedModelName);
                    var memEntityModel =
                        memDeserializedmodel.Models.Single(m => m.MapToTable == sharedModelName);

                    if (!dbEntityModel.Equals(memEntityModel))
                    {
                        _logger.LogDebug($"[StoragePlugin] Plugin [{sharedPluginName}] model [{sharedModelName}] changes:");
                        // IsVersioned
                        if (dbEntityModel.IsVersioned != memEntityModel.IsVersioned)
                        {
                            _logger.LogDebug($" -- attribute [{nameof(dbEntityModel.IsVersioned)}] changed: {dbEntityModel.IsVersioned} -> {memEntityModel.IsVersioned}");
                        }
                        // IsCollectionAclEnabled
                        if (dbEntityModel.IsCollectionAclEnabled != memEntityModel.IsCollectionAclEnabled)
                        {
                            _logger.LogDebug($" -- attribute [{nameof(dbEntityModel.IsCollectionAclEnabled)}] changed: {dbEntityModel.IsCollectionAclEnabled} -> {memEntityModel.IsCollectionAclEnabled}");
                        }
                        // IsRowAclEnabled
                        if (dbEntityModel.IsRowAclEnabled != memEntityModel.IsRowAclEnabled)
                        {
                            _logger.LogDebug($" -- attribute [{nameof(dbEntityModel.IsRowAclEnabled)}] changed: {dbEntityModel.IsRowAclEnabled} -> {memEntityModel.IsRowAclEnabled}");
                        }
                        // CompositeIndexes
                        if (!DisorderedEqual.DisorderedEquals(dbEntityModel.CompositeIndexes, memEntityModel.CompositeIndexes))
                        {
                            _logger.LogDebug(" -- complex attribute [CompositeIndexes] changed.");
                        }

                        // Properties are matched by column name: names only in the stored model
                        // are logged as missing and names only in the configured model as new.
                        var dbPropNames = dbEntityModel.Properties.Select(p => p.MapToColumn).ToList();
                        var memPropNames = memEntityModel.Properties.Select(p => p.MapToColumn).ToList();

                        foreach (var dbPropName in dbPropNames.Except(memPropNames))
                        {
                            var dbm = dbEntityModel.Properties.Single(p => p.MapToColumn == dbPropName);
                            _logger.LogDebug(" -- property [" + dbm.MapToColumn + "] is missing.");
                        }

                        foreach (var memPropName in memPropNames.Except(dbPropNames))
                        {
                            var memm = memEntityModel.Properties.Single(p => p.MapToColumn == memPropName);
                            _logger.LogDebug(" -- property [" + memm.MapToColumn + "] is newly added.");
                        }

                        // 3.2 比较共有的属性
                        var sharedPropNames = dbEntityModel.Properties.Select(p => p.MapToColumn)
                            .Intersect(memEntityModel.Properties.Select(p => p.MapToColumn)).ToList();
                        foreach (var sharedPropName in sharedPropNames)
                        {
                            var dbProp =
                                dbEntityModel.Properties.First(p => p.MapToColumn == sharedPropName);
                            var memProp =
                                memEntityModel.Properties.First(p => p.MapToColumn == sharedPropName);
                            // Only properties that differ get their attribute checks; each changed
                            // attribute gets its own log line.
                            if (!dbProp.Equals(memProp))
                            {
                                if (dbProp.PropertyDataTypeName != memProp.PropertyDataTypeName)
                                {
                                    _logger.LogDebug($" -- property [{sharedPropName}] attribute [{nameof(dbProp.PropertyDataTypeName)}] changed: {dbProp.PropertyDataTypeName} -> {memProp.PropertyDataTypeName}");
                                }

                                if (dbProp.IsIndexed != memProp.IsIndexed)
                                {
                                    _logger.LogDebug($" -- property [{sharedPropName}] attribute [{nameof(dbProp.IsIndexed)}] changed: {dbProp.IsIndexed} -> {memProp.IsIndexed}");
                                }

                                if (dbProp.IsUnique != memProp.IsUnique)
                                {
                                    _logger.LogDebug($" -- property [{sharedPropName}] attribute [{nameof(dbProp.IsUnique)}] changed: {dbProp.IsUnique} -> {memProp.IsUnique}");
                                }

                                if (dbProp.IsRequired != memProp.IsRequired)
                                {
                                    _logger.LogDebug($" -- property [{sharedPropName}] attribute [{nameof(dbProp.IsRequired)}] changed: {dbProp.IsRequired} -> {memProp.IsRequired}");
                                }

                                // A foreign key on only one side is logged as added or missing,
                                // and continue skips the detailed foreign key comparison below,
                                // which only makes sense when both sides have one.
                                if (!dbProp.ForeignKey.HasValue)
                                {
                                    if (memProp.ForeignKey.HasValue)
                                    {
                                        _logger.LogDebug(" -- property [" + sharedPropName +
                                                           "] foreign key is newly added.");
                                        continue;
                                    }
                                }

                                if (dbProp.ForeignKey.HasValue)
                                {
                                    if (!memProp.ForeignKey.HasValue)
                                    {
                                        _logger.LogDebug(" -- property [" + sharedPropName +
                                                           "] foreign key is missing.");
                                        continue;
                                    }
                                }

                                if (dbProp.ForeignKey.HasValue)
                                {
                                    if (memProp.ForeignKey.HasValue)
                                    {
                                        var dbfk = dbProp.ForeignKey.Value;
                                        // Only the fact that the foreign key changed is logged,
                                        // not which of its fields differ.
                                        if (!dbfk.Equals(memProp.ForeignKey.Value))
                                        {
                                            _logger.LogDebug(" -- property [" + sharedPropName + "] foreign key changed.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
