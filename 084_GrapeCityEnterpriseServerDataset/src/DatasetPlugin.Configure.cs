/*
 * Sets up the dataset plugin when the host starts. It first ties a MonetDB cluster maintenance
 * callback to the shared MonetConnection.MaintenanceLock. It then registers attachment
 * serializers, envelope cache keys, relational data provider factories and source loaders, binds
 * extraction settings and subscribes to dataset refresh notices. Next it runs one-time migrations,
 * each gated by a flag in plugin metadata that is written only after its migration method returns,
 * so a migration that throws runs again on the next start. Last, it installs a resolver that swaps
 * a connection string pointing at a stored data source document and version for the connection
 * string saved in that document.
 */
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.DataModel.DataProviders.MSSQL;
using GrapeCity.DataModel.DataProviders.MySQL;
using GrapeCity.DataModel.DataProviders.Oracle;
using GrapeCity.DataModel.DataProviders.PostgreSQL;
using GrapeCity.DataModel.DataProviders.SQLite;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.ResolverInjection;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Plugins;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Threading;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// Assigns the _logger, _providerManagerFactory and _dataExtractionConfig fields. The
        /// refresh subscription below reads _logger, while the maintenance callback and the
        /// resolver capture the logger and documentEngine parameters directly.
        /// </summary>
        public void Configure(IConfiguration config, IStorageSessionFactory documentEngine, INotifyCenter notifyCenter,
            IServiceProvider serviceProvider, ILogger<DatasetPlugin> logger, IPluginMeta<DatasetPlugin> pluginMeta, ILoggerFactory loggerFactory, IProviderManagerFactory providerManagerFactory, IMonetDbClusterClient clusterClient, IHostApplicationLifetime hostApplicationLifetime)
        {
            clusterClient.RegisterStop(hostApplicationLifetime.ApplicationStopping);
            // While the callback holds the maintenance write lock, readers of that lock wait. It
            // keeps the lock until the passed token is cancelled or two minutes pass, whichever
            // comes first, then releases it.
            clusterClient.EnterMaintenanceCallback += (cancellationToken) =>
            {
                var keepLockTime = TimeSpan.FromMinutes(2);
                using var timeoutSource = new CancellationTokenSource(keepLockTime);
                // The linked token cancels when either the caller's token or the two-minute timer
                // fires, so one check covers both ways out.
                using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);
                SpinWait wait = default;
                try
                {
                    // Each attempt waits up to 1000 ms, so the loop notices cancellation within
                    // about a second. The two-minute timer started before this loop, so waiting
                    // time is taken from holding time: if acquiring takes 30 s, the lock is held
                    // for at most about 90 s.
                    while (!MonetConnection.MaintenanceLock.TryEnterWriteLock(1000))
                    {
                        if (linkedSource.IsCancellationRequested)
                        {
                            break;
                        }
                        wait.SpinOnce();
                    }
                }
                catch (Exception e)
                {
                    // The exception is only logged. The IsWriteLockHeld check below then sends
                    // this case to the failure branch.
                    logger.LogWarning(e, "try to acquire the MonetDb maintenance lock failed");
                }

                // Leaving the loop does not mean the lock was taken, because the loop also ends by
                // break or by exception. This check separates success from those two cases.
                if (MonetConnection.MaintenanceLock.IsWriteLockHeld)
                {
                    logger.LogInformation("It is detected that the MonetDb has entered maintenance mode. All READ operations have been blocked by the maintenance lock.");
                    // Spins and yields on this thread until either token source cancels. The
                    // release just after this runs on the same thread that entered the lock.
                    SpinWait.SpinUntil(() => linkedSource.IsCancellationRequested);
                    MonetConnection.MaintenanceLock.ExitWriteLock();
                    // If the caller's token is still live, the linked token fired because of the
                    // two-minute timer, so the lock was released by timeout rather than by the end
                    // of maintenance.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        logger.LogWarning("MonetDb has not exited maintenance mode after {time}, it will be automatically released the maintenance lock", keepLockTime);
                    }
                    else
                    {
                        logger.LogInformation("MonetDb has exited the maintenance mode.");
                    }
                }
                else
                {
                    // The reason is checked in order: timer, then caller's token, then exception.
                    // If both tokens are cancelled, the timeout reason is reported.
                    logger.LogWarning("It is detected that the MonetDb has entered maintenance mode, but the maintenance lock failed to be acquired due to: {reason}.", timeoutSource.IsCancellationRequested ? "Get maintenance lock timeout" : cancellationToken.IsCancellationRequested ? "Monetdb has exited maintenance mode" : "runtime error");
                }
            };

            //Register DataSource Document serializer
            documentEngine.RegisterAttachmentSerializer(
                dataSourceString => ModelSerializer<DataSourceDocument>.Serialize(dataSourceString),
                json => ModelSerializer<DataSourceDocument>.Deserialize(json));


            //Register DataSet Document serializer
            documentEngine.RegisterAttachmentSerializer(
                streamingDatasetString => ModelSerializer<StreamingDatasetModel>.Serialize(streamingDatasetString),
               json => ModelSerializer<StreamingDatasetModel>.Deserialize(json));
            // Each registration pairs a serialize and a deserialize delegate for one attachment
            // model type, so the document engine can store that model and read it back.
            documentEngine.RegisterAttachmentSerializer(
               datasetString => ModelSerializer<DataSetDocument>.Serialize(datasetString),
              json => ModelSerializer<DataSetDocument>.Deserialize(json));
            documentEngine.RegisterAttachmentSerializer(
                pushDatasetString => ModelSerializer<PushDatasetModel>.Serialize(pushDatasetString),
              json => ModelSerializer<PushDatasetModel>.Deserialize(json));
            documentEngine.RegisterAttachmentSerializer(
              metaString => ModelSerializer<DataSourceInfo>.Serialize(metaString),
                            json => ModelSerializer<DataSourceInfo>.Deserialize(json));
            

            // Each call adds a named cache index over envelopes of one type, keyed by the values
            // the selectors take from the envelope. The CotSearchEntry index at 105 is keyed by
            // two values, dataset id and tenant id.
            documentEngine.EnvelopeCacheConfig().For<Dataset>().RegisterCustomCache("DocId", env => env.Value.DocId);
            documentEngine.EnvelopeCacheConfig().For<DataSource>().RegisterCustomCache("DocId", env => env.Value.DocId);
            documentEngine.EnvelopeCacheConfig().For<CotSearchEntry>().RegisterCustomCache("DatasetIdAndTenantId", env => env.Value.DatasetId, env => env.Value.TenantId);
            documentEngine.EnvelopeCacheConfig().For<CotEntry>().RegisterCustomCache("CotKey", env => env.Value.CotKey);
            documentEngine.EnvelopeCacheConfig().For<CotUseRecord>().RegisterCustomCache("CotKey", env => env.Value.CotKey);

            _logger = logger;
            _providerManagerFactory = providerManagerFactory;
            // Bind overwrites only the properties present in the "DataExtraction" section, so any
            // missing setting keeps the default from the new DataExtractionConfig.
            _dataExtractionConfig = new DataExtractionConfig();
            config.Bind("DataExtraction", _dataExtractionConfig);

            // Factories are registered under these upper-case provider keys.
            DataProviderRegistry.Register("ORACLE", new OracleDataProviderFactory());
            DataProviderRegistry.Register("SQLCLIENT", new MsSqlDataProviderFactory());
            DataProviderRegistry.Register("MYSQL", new MySqlDataProviderFactory());
            DataProviderRegistry.Register("POSTGRESQL", new PostgreSqlDataProviderFactory());
            DataProviderRegistry.Register("SQLITE", new SQLiteDataProviderFactory());

            SourceLoaderProvider.Register(new DataSourceFileLoader(serviceProvider));
            SourceLoaderProvider.Register(new FileContentSourceLoader(serviceProvider));

            // The handler only logs. Payloads that are not dictionaries, lack either key, or carry
            // other value types are ignored. For example, a CacheDataChanged value of "true" as a
            // string is not a bool, so nothing is logged.
            notifyCenter.Subscribe("DatasetRefreshed", arg =>
            {
                if (arg is IDictionary dict)
                {
                    if (dict.Contains("DatasetDocId") && dict.Contains("CacheDataChanged"))
                    {
                        if (dict["DatasetDocId"] is string datasetDocId && dict["CacheDataChanged"] is bool cacheDataChanged)
                        {
                            _logger.LogDebug("[NotifyEvent] COT of dataset {@datasetId} refreshed. Cached data {@changed}.", datasetDocId, cacheDataChanged?"changed":"not changed");
                        }
                    }
                }
            });

            // Same gate for every migration below: it runs unless the stored flag parses as true.
            // A missing, empty or unparsable flag ("yes"), or "False", all rerun it. bool.TryParse
            // ignores case, so the "True" written by true.ToString() reads back as true.
            if ((!pluginMeta.TryGet("DocMetaMigration1", out var migrationStatus) || string.IsNullOrEmpty(migrationStatus) || !bool.TryParse(migrationStatus, out bool value)) || value == false)
            {
                DocMetaMigration1(documentEngine);
                pluginMeta.AddOrUpdate("DocMetaMigration1", true.ToString());
            }
            // This migration is separate from the one above: its own flag decides whether it runs,
            // whatever the first flag says.
            if ((!pluginMeta.TryGet("JsonDataSourceMigration1", out var datasourceMigrationStatus) || string.IsNullOrEmpty(datasourceMigrationStatus) || !bool.TryParse(datasourceMigrationStatus, out bool datasourceMigrationValue)) || datasourceMigrationValue == false)
            {
                JsonDataSourceMigration1(documentEngine);
                pluginMeta.AddOrUpdate("JsonDataSourceMigration1", true.ToString());
            }
            // Reuses migrationStatus and value from the first gate. Both are overwritten here, so
            // earlier values do not leak into this test.
            if ((!pluginMeta.TryGet("TenantContextPropertiesMigration1", out migrationStatus) || string.IsNullOrEmpty(migrationStatus) || !bool.TryParse(migrationStatus, out value)) || value == false)
            {
                TenantContextPropertiesMigration1(documentEngine);
                pluginMeta.AddOrUpdate("TenantContextPropertiesMigration1", true.ToString());
            }

            if ((!pluginMeta.TryGet("CotUseRecordMigration", out var cotUseRecord) || string.IsNullOrEmpty(cotUseRecord) || !bool.TryParse(cotUseRecord, out value)) || value == false)
            {
                CotUseRecordMigration(documentEngine);
                pluginMeta.AddOrUpdate("CotUseRecordMigration", true.ToString());
            }
            if ((!pluginMeta.TryGet("RemovePluginTagsMigration", out var removePluginTags) || string.IsNullOrEmpty(removePluginTags) || !bool.TryParse(removePluginTags, out value)) || value == false)
            {
                RemovePluginTagsMigration(documentEngine);
                pluginMeta.AddOrUpdate("RemovePluginTagsMigration", true.ToString());
            }
            if ((!pluginMeta.TryGet("InitDisabledProviders", out var initDisabledProviders) || string.IsNullOrEmpty(initDisabledProviders) || !bool.TryParse(initDisabledProviders, out value)) || value == false)
            {
                // Unlike the other migrations, this one also receives the configuration.
                InitDisabledProviders(documentEngine, config);
                pluginMeta.AddOrUpdate("InitDisabledProviders", true.ToString());
            }

            // The persisted key string, not the method name, decides whether this runs again.
            // Changing the key makes every existing install run the migration once more.
            if ((!pluginMeta.TryGet("DataSourceMetaMigration", out var dataSourceMetaMigration) || string.IsNullOrEmpty(dataSourceMetaMigration) || !bool.TryParse(dataSourceMetaMigration, out value)) || value == false)
            {
                DataSoruceMetaMigration(documentEngine);
                pluginMeta.AddOrUpdate("DataSourceMetaMigration", true.ToString());
            }

            if ((!pluginMeta.TryGet("MultiBaseURIWebJsonDataSourceWithParameterDefinitionMigration", out var webJsonDataSourceMigration) || string.IsNullOrEmpty(webJsonDataSourceMigration) || !bool.TryParse(webJsonDataSourceMigration, out value)) || value == false)
            {
                WebJsonDataSourceMigration(documentEngine);
                pluginMeta.AddOrUpdate("MultiBaseURIWebJsonDataSourceWithParameterDefinitionMigration", true.ToString());
            }
            // Like every gate here, the flag is written only after the migration returns, so an
            // exception leaves it unset and the migration retries on the next start.
            if ((!pluginMeta.TryGet("UpdataStreamingDatasetRetentionTime", out var updateStreamingDatasetRetentionTime) || string.IsNullOrEmpty(updateStreamingDatasetRetentionTime) || !bool.TryParse(updateStreamingDatasetRetentionTime, out value)) || value == false)
            {
                UpdataStreamingDatasetRetentionTime(documentEngine);
                pluginMeta.AddOrUpdate("UpdataStreamingDatasetRetentionTime", true.ToString());
            }
            // The resolver returns its input unchanged unless the string names both a document id
            // and a positive document version.
            RuntimeConnectionStringResolver.RegisterRuntimeConnectionStringResolver(connectionString =>
            {
                DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
                try
                {
                    // Setting ConnectionString throws on text that is not key=value pairs. For
                    // example, "abc" lands in the catch and is returned as is.
                    dbConnectionStringBuilder.ConnectionString = connectionString;
                }
                catch
                {
                    return connectionString;
                }


                // DbConnectionStringBuilder matches keys without regard to case. Example:
                // "documentId=ds1;documentVersion=3" loads version 3 of ds1, while
                // documentVersion=0 or "latest" fails this test and the string is returned
                // unchanged.
                if (dbConnectionStringBuilder.ContainsKey("documentId") && dbConnectionStringBuilder["documentId"] is object docId && !string.IsNullOrEmpty(docId.ToString()) &&
                     dbConnectionStringBuilder.ContainsKey("documentVersion") && dbConnectionStringBuilder["documentVersion"] is object docVersion && int.TryParse(docVersion.ToString(), out var version) && version > 0)
                {
                    // Each resolution opens its own session as the local admin, and the session is
                    // disposed when the lambda returns or throws.
                    using var session = documentEngine.OpenSession(Users.LocalAdmin);
                    try
                    {
                        var attachment = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(docId.ToString(), version);
                        return attachment.ConnectionString;
                    }
                    catch (EntityNotFoundException)
                    {
                        // The new exception carries only the message; the storage exception is not
                        // attached as its inner exception.
                        throw new System.Exception("The datasource referenced by this semantic model was not found.");
                    }
                    catch (NoEntityPermissionException)
                    {
                        throw new System.Exception("You have not enough permission to access the datasource referenced by this semantic model.");
                    }
                }
                return connectionString;
            });
        }
    }
}
