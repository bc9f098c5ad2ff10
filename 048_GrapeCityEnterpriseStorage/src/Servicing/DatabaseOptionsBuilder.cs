/*
 * Resolves the database backend from configuration and applies it to EF Core option builders. It
 * pulls the command timeout out of the connection string so the timeout can be passed separately.
 * The constructor does all resolution once; UseDatabase and CreateNativeConnection then reuse the
 * cleaned connection string and timeout. The transaction, column-type and SQL-generator members
 * expose the backend's own values.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Databases;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class DatabaseOptionsBuilder : IDatabaseOptionsBuilder
    {
        /// <summary>
        /// Default command timeout in seconds, used when the connection string sets none or sets
        /// one that cannot be parsed.
        /// </summary>
        private const int COMMAND_TIMEOUT = 3600;

        private int _commandTimeoutConfig;
        private readonly ILogger _logger;
        private readonly StorageDataStoreConfig _dataStoreConfig;

        private readonly IStorageDatabase _dbInterface;
        private readonly string _connectionString;

        public DatabaseOptionsBuilder(StorageDataStoreConfig dataStoreConfig, ILogger<DatabaseOptionsBuilder> logger)
        {
            _logger = logger;
            _dataStoreConfig = dataStoreConfig;
            // An externally supplied database takes precedence over the built-in description for
            // DatabaseType.
            _dbInterface = _dataStoreConfig.ExternalDatabase
                ?? StorageDatabaseCollection.GetDatabaseDescription(_dataStoreConfig.DatabaseType);
            if (_dbInterface.TransactionController != null)
                TryBeginTransaction = _dbInterface.TransactionController.TryBeginTransaction;
            RemappPluginInfoModelBytesColumnType = _dbInterface.RemappPluginInfoModelBytesColumnType;
            NativeSQLGenerator = _dbInterface.NativeSQLGenerator;

            // Extract CommandTimeout
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = dataStoreConfig.ConnectionString;
            // Keys are matched case-insensitively in either spelling. For example, "Command
            // Timeout=120" gives a 120-second timeout.
            var commandTimeoutItem =
                builder.Keys.Cast<string>().FirstOrDefault(s => s.Equals("CommandTimeout", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("Command Timeout", StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(commandTimeoutItem) && int.TryParse(builder[commandTimeoutItem].ToString(), out int commandTimeout))
            {
                _commandTimeoutConfig = commandTimeout;
                _logger?.LogInformation("StorageSession command timeout set to {@commandTimeout} seconds.", commandTimeout);
                // Both spellings are removed so the provider never sees the key; the value travels
                // only through _commandTimeoutConfig.
                builder.Remove("CommandTimeout");
                builder.Remove("Command Timeout");
                _connectionString = builder.ConnectionString;
            }
            else
            {
                _commandTimeoutConfig = COMMAND_TIMEOUT;
                _logger?.LogInformation("StorageSession command timeout set to DEFAULT {@commandTimeout} seconds.", COMMAND_TIMEOUT);
                // A timeout entry that cannot be parsed stays in the string unchanged.
                _connectionString = dataStoreConfig.ConnectionString;
            }
        }

        /// <summary>
        /// Stays null when the backend has no transaction controller.
        /// </summary>
        public Func<DatabaseFacade, IDbContextTransaction> TryBeginTransaction { get; }
        public string RemappPluginInfoModelBytesColumnType { get; }

        public INativeSQLGenerator NativeSQLGenerator { get; }

        public void UseDatabase(DbContextOptionsBuilder optionsBuilder)
        {
            // Parameter values appear in logs only when debug logging is on.
            if (_logger?.IsEnabled(LogLevel.Debug) == true)
            {
                optionsBuilder.EnableSensitiveDataLogging(true);
            }

            _dbInterface.UseDatabase(optionsBuilder, _connectionString, _commandTimeoutConfig);

            bool preventLinqEvaluation = _dataStoreConfig.PreventClientLINQEvaluation;

            // Lets contexts that implement IModelCacheKeyProvider get their own cached model
            // instead of one model per CLR type.
            optionsBuilder.ReplaceService<IModelCacheKeyFactory, DynamicModelCacheKeyFactory>();

            optionsBuilder.ConfigureWarnings(warnings =>
            {
                warnings
                    .Ignore(RelationalEventId.ModelValidationKeyDefaultValueWarning)
                    .Ignore(RelationalEventId.OptionalDependentWithAllNullPropertiesWarning)
                    .Ignore(RelationalEventId.OptionalDependentWithoutIdentifyingPropertyWarning)
                    .Ignore(RelationalEventId.MultipleCollectionIncludeWarning)
                    .Ignore(CoreEventId.RowLimitingOperationWithoutOrderByWarning);
            });
        }

        public IDbConnection CreateNativeConnection()
        {
            return _dbInterface.CreateNativeConnection(_connectionString);
        }
    }
}
