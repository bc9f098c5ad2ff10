/*
 * Brings the storage database's internal schema up to date. CreateSysVersionTable makes sure the
 * SysVersion table exists and seeds version 0 when it is empty. MigrateToLatestVersion reads the
 * highest recorded version, asks StorageMigrations for the pending migrations, and generates SQL
 * for every model of every stored plugin. It then runs that SQL and writes the new version rows in
 * one transaction. Each step opens its own short-lived DbContext from the shared database options
 * builder, and reading the version needs the table to exist, which CreateSysVersionTable provides.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Servicing.InternalMigration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Task = System.Threading.Tasks.Task;
using TimeSpan = System.TimeSpan;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal class StorageInternalMigrator : IStorageInternalMigrator
{
    private readonly StorageLoggerConfig _loggerConfig;

    private readonly ILogger _logger;

    private readonly IDatabaseOptionsBuilder _databaseBuilder;

    public StorageInternalMigrator(StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseBuilder)
    {

        _loggerConfig = loggerConfig;
        // Falls back to a no-op logger when the config has no logger factory, so the log calls
        // below need no null checks.
        _logger = loggerConfig.LoggerFactory?.CreateLogger<StorageInternalMigrator>() ?? NullLogger<StorageInternalMigrator>.Instance;
        _databaseBuilder = databaseBuilder;
    }

    public void CreateSysVersionTable()
    {
        CreateSysVersionTableImpl();
        // Seeds version 0 only after the table is known to exist.
        SetupVersion0();
    }

    public void MigrateToLatestVersion()
    {
        // Yields 0 when the table has no rows.
        int databaseVersion = GetDatabaseVersion();

        var unAppliedMigrations = StorageMigrations.ComputeRequiredMigrations(databaseVersion);

        // With nothing pending, returns before loading plugins or opening a transaction.
        if (unAppliedMigrations.Any())
        {
            _logger.LogInformation(
                $"Running storage internal migrations {databaseVersion} -> {unAppliedMigrations.Last().Version} ...");
        }
        else
        {
            return;
        }

        var plugins = GetDbPlugins();

        List<string> generatedSql = new();

        // SQL is ordered by migration first, then by plugin, then by model, so an earlier
        // migration's statements all run before a later one's.
        foreach (var migration in unAppliedMigrations)
        {
            foreach (var plugin in plugins)
            {
                foreach (var model in plugin.Models)
                {
                    generatedSql.AddRange(migration.CreateMigrationSQLs(plugin.PluginName, model, _databaseBuilder.NativeSQLGenerator));
                }
            }
        }

        ApplyMigrations(generatedSql, unAppliedMigrations);

        _logger.LogInformation("Finished storage internal migrations.");
    }

    #region DbService

    private PluginModelStructure[] GetDbPlugins()
    {
        using var context = new PluginInfoManagementDbContext(_loggerConfig, _databaseBuilder);

        // ToArray loads the rows before deserialising, so JSON parsing runs in memory rather than
        // being translated to SQL; each row's Model holds a serialized PluginModelStructure.
        return context.Set<PluginInfo>().ToArray().Select(plugin => JsonSerializer.Deserialize<PluginModelStructure>(plugin.Model))
            .ToArray();
    }

    private int GetDatabaseVersion()
    {
        using var context = new SysVersionDbContext(_databaseBuilder);

        return context.Set<SysVersion>()
            .OrderByDescending(s => s.Version)
            .Select(s => s.Version)
            .FirstOrDefault();
    }



    private void SetupVersion0()
    {
        using var context = new SysVersionDbContext(_databaseBuilder);
        // Only an empty table gets the version 0 row, so repeated calls add nothing.
        if (!context.Set<SysVersion>().Any())
        {
            context.Add(SysVersion.FromMigration(new StorageMigration_Version_0()));
            context.SaveChanges();
        }
    }

    private void ApplyMigrations(IReadOnlyList<string> sqlList, IReadOnlyList<IStorageMigration> appliedMigrations)
    {
        // Checking the level first avoids building each message string when debug logging is off.
        if (_logger.IsEnabled(LogLevel.Debug))
        {
            foreach (var sql in sqlList)
            {
                _logger.LogDebug("Will execute storage migration SQL: " + sql);
            }
        }

        try
        {
            using var context = new SysVersionDbContext(_databaseBuilder);
            // Version rows and migration SQL share this transaction, so if any statement fails
            // nothing is committed and the recorded version stays unchanged.
            using var transaction = context.Database.BeginTransaction();

            foreach (var migration in appliedMigrations)
            {
                context.Add(SysVersion.FromMigration(migration));
            }
            foreach (var sql in sqlList)
            {
                context.Database.ExecuteSqlRaw(sql);
            }
            // The version rows are written after the raw SQL has run, still inside the
            // transaction.
            context.SaveChanges();
            transaction.Commit();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to apply storage internal migrations.");
            // The cause is logged above but not attached to this exception.
            throw new StorageInitializationException("Failed to apply storage internal migrations.");
        }
    }

    private void CreateSysVersionTableImpl()
    {
        int _try = 0;
        // Up to three attempts, three seconds apart: each one probes the table with a query, and
        // if that throws, it tries to create the tables; success at either step returns.
        while (_try++ < 3)
        {
            using var context = new SysVersionDbContext(_databaseBuilder);
            var svc = context.GetService<IRelationalDatabaseCreator>();

            try
            {
                context.Set<SysVersion>().Any();
                return;
            }
            catch
            {
                try
                {
                    // An exception here is swallowed so the loop can retry.
                    svc.CreateTables();
                    _logger.LogInformation("SysVersion table initialized.");
                    return;
                }
                catch
                {
                }
            }

            Task.Delay(TimeSpan.FromSeconds(3)).Wait();
        }

        // Reached only after all three attempts fail.
        throw new StorageInitializationException("Failed to create/load SysVersion table.");
    }

    #endregion
}
