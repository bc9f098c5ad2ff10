/*
 * Copies every configured plugin's data from a storage engine that is in maintenance mode into a
 * new database of a given type and connection string. The constructor checks the source session
 * factory and keeps its internal service provider. Migrate builds a separate provider for the
 * target, creates the target database and tables, then processes each plugin in turn: collection
 * ACLs, then attachments, then entity types ordered so that referenced types come first. For each
 * entity type, envelopes are copied, then revisions and row ACLs when those features are on. Every
 * copy reads source rows without tracking, adds them to a fresh target context and saves; any
 * failure surfaces as a ParallelMigrationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Servicing;
using GrapeCity.Enterprise.Storage.Extension;

namespace GrapeCity.Enterprise.Storage.Tools
{
    /// <summary>
    /// One instance serves one migration target; it keeps the source provider and target settings
    /// but builds a new target provider on every Migrate call.
    /// </summary>
    internal class ParallelMigrator
    {
        /// <summary>
        /// Source checks run here, so an unsupported or non-maintenance source fails before any
        /// target work starts; the target type and connection string are stored unchecked and first
        /// used in BuildTempServices.
        /// </summary>
        public ParallelMigrator(IStorageSessionFactory source, StorageEngineDatabaseType targetDatabaseType, string targetDatabaseConnectionString)
        {
            this._sourceServices = GetSourceFactoryInternalServices(source);
            this._targetDatabaseType = targetDatabaseType;
            this._targetDatabaseConnectionString = targetDatabaseConnectionString;
        }

        public async Task Migrate()
        {
            // The logger comes from the source provider, and GetService returns null when none is
            // registered.
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();
            // Every target DbContext created later is built from this provider, so it decides
            // which database and connection the copies write to.
            var targetServices = this.BuildTempServices();
            try
            {
                // This must run before any copy step, because every copy step adds rows to the
                // tables it creates.
                targetServices.GetRequiredService<IDatabaseBuilder>().BuildDatabaseAndTables(null, true);   // Create target engine database and empty tables.
                logger.LogInformation("Parallel migration target database initialized.");

                // These plugin items are the copies made in BuildTempServices, so names and models
                // match the source. Plugins are awaited one at a time, never concurrently.
                foreach (var plugin in targetServices.GetRequiredService<StorageDataPluginConfig>().DataPlugins)   // To migrate specified plugins only.
                {
                    await MigratePlugin(plugin, targetServices);
                }

                logger.LogInformation("Parallel migration finished.");
            }
            catch (ParallelMigrationException)
            {
                // Rethrowing unchanged keeps exceptions already raised as
                // ParallelMigrationException from being wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, from EF Core, reflection or model lookup, is wrapped and kept
                // as the inner exception.
                throw new ParallelMigrationException("Parallel migration failed.", ex);
            }
        }

        /// <summary>
        /// The three steps run strictly in this order for each plugin, each finishing and saving
        /// before the next starts.
        /// </summary>
        private async Task MigratePlugin(StorageDataPluginConfigItem plugin, IServiceProvider targetServices)
        {
            await MigrateCollectionAcl(plugin, targetServices);
            await MigrateAttachment(plugin, targetServices);
            await MigrateEntities(plugin, targetServices);
        }

        /// <summary>
        /// Unlike the other copy methods, this one saves every 20 added rows. For example, with 45
        /// attachments it saves after rows 20 and 40, and the final save writes the last 5.
        /// </summary>
        private async Task MigrateAttachment(StorageDataPluginConfigItem plugin, IServiceProvider targetServices)
        {
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();
            int migrated = 0;

            // The two contexts come from different providers: the first reads the source database
            // and the second writes the target one.
            using (var sourceDbContext = new StorageDbContext(this._sourceServices))
            using (var targetDbContext = new StorageDbContext(targetServices))
            {
                var dataModelProvider = this._sourceServices.GetRequiredService<IDataModelProvider>();
                var attachmentEntityType = dataModelProvider.GetPluginAttachmentType(plugin.PluginName);   // AttachmentStore is always enabled.

                // AsNoTracking leaves the loaded rows unattached to the source context, so the
                // target context can add them as new entities. If the set is not an IQueryable of
                // AttachmentStore, the cast yields null and the call throws; Migrate then wraps
                // the exception.
                var attachmentModels = await (this.GetDbSet(attachmentEntityType, sourceDbContext) as IQueryable<Models.AttachmentStore>).AsNoTracking().ToListAsync();   // Loads all attachments into mem. May consume too much mem in special cases.
                foreach (var attachmentModel in attachmentModels)
                {
                    await targetDbContext.AddAsync(attachmentModel);

                    migrated++;
                    if (migrated % 20 == 0)
                    {
                        await targetDbContext.SaveChangesAsync();
                    }
                }
                await targetDbContext.SaveChangesAsync();
            }

            logger?.LogInformation($"Plugin {plugin.PluginName}: attachment migration finished. {migrated} entries migrated.");
        }

        /// <summary>
        /// All ACL rows are added and written in a single SaveChanges at the end.
        /// </summary>
        private async Task MigrateCollectionAcl(StorageDataPluginConfigItem plugin, IServiceProvider targetServices)
        {
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();
            int migrated = 0;

            using (var sourceDbContext = new StorageDbContext(this._sourceServices))
            using (var targetDbContext = new StorageDbContext(targetServices))
            {
                var dataModelProvider = this._sourceServices.GetRequiredService<IDataModelProvider>();
                var collectionAclEntityType = dataModelProvider.GetPluginCollectionAclType(plugin.PluginName);   // CollectionAcl is always enabled.

                var collectionAclModels = await (this.GetDbSet(collectionAclEntityType, sourceDbContext) as IQueryable<Models.CollectionAcl>).AsNoTracking().ToListAsync();   // Loads all collection acl into mem. May consume too much mem in special cases.
                foreach (var collectionAclModel in collectionAclModels)
                {
                    await targetDbContext.AddAsync(collectionAclModel);
                    migrated++;
                }
                // With no source rows this save has nothing pending and the logged count is 0.
                await targetDbContext.SaveChangesAsync();
            }

            logger?.LogInformation($"Plugin {plugin.PluginName}: collection ACL migration finished. {migrated} entries migrated.");
        }

        /// <summary>
        /// ReorderEntityModels puts referenced entity types before the types whose foreign keys
        /// point to them, so the referenced rows are already saved when dependent rows are
        /// inserted.
        /// </summary>
        private async Task MigrateEntities(StorageDataPluginConfigItem plugin, IServiceProvider targetServices)
        {
            var entityModels = this.ReorderEntityModels(plugin, targetServices);

            foreach (var entityModel in entityModels)
            {
                await this.MigrateEntityEnvelopes(plugin, entityModel, targetServices);

                await this.MigrateEntityRevisions(plugin, entityModel, targetServices);

                await this.MigrateEntityRowAcl(plugin, entityModel, targetServices);
            }
        }

        private async Task MigrateEntityEnvelopes(StorageDataPluginConfigItem plugin, ModelStructure entityModel, IServiceProvider targetServices)
        {
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();
            int migrated = 0;

            // The envelope type is closed at runtime, because entity types are known only from the
            // plugin's model, not at compile time.
            var envelopeType = typeof(Envelope<>).MakeGenericType(entityModel.EntityType);

            using (var sourceDbContext = new StorageDbContext(this._sourceServices))
            using (var targetDbContext = new StorageDbContext(targetServices))
            {
                // The cast to IQueryable<object> works through the covariance of IQueryable<T> for
                // reference types, which lets one loop handle any envelope type.
                var envelopeModels = await (this.GetDbSet(envelopeType, sourceDbContext) as IQueryable<object>).AsNoTracking().ToListAsync();   // EF's entity tracker can not compare 2 models by value.
                foreach(var envelopeModel in envelopeModels)
                {
                    await targetDbContext.AddAsync(envelopeModel);
                    migrated++;
                }
                await targetDbContext.SaveChangesAsync();
            }

            logger?.LogInformation($"Plugin {plugin.PluginName}, Collection {entityModel.EntityTypeName}: envelope migration finished. {migrated} entries migrated.");
        }

        private async Task MigrateEntityRevisions(StorageDataPluginConfigItem plugin, ModelStructure entityModel, IServiceProvider targetServices)
        {
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();

            // Unversioned collections are skipped, and the method returns before any context is
            // opened.
            if (!entityModel.IsVersioned)
            {
                logger?.LogInformation($"Plugin {plugin.PluginName}, Collection {entityModel.EntityTypeName}: revision migration skipped because Versioning feature is not enabled.");
                return;
            }

            int migrated = 0;

            var revisionType = typeof(Revision<>).MakeGenericType(entityModel.EntityType);

            using (var sourceDbContext = new StorageDbContext(this._sourceServices))
            using (var targetDbContext = new StorageDbContext(targetServices))
            {
                var revisionModels = await (this.GetDbSet(revisionType, sourceDbContext) as IQueryable<object>).AsNoTracking().ToListAsync();   // EF's entity tracker can not compare 2 models by value.
                foreach (var revisionModel in revisionModels)
                {
                    await targetDbContext.AddAsync(revisionModel);
                    migrated++;
                }
                await targetDbContext.SaveChangesAsync();
            }

            logger?.LogInformation($"Plugin {plugin.PluginName}, Collection {entityModel.EntityTypeName}: revision migration finished. {migrated} entries migrated.");
        }

        private async Task MigrateEntityRowAcl(StorageDataPluginConfigItem plugin, ModelStructure entityModel, IServiceProvider targetServices)
        {
            var logger = this._sourceServices.GetService<ILogger<ParallelMigrator>>();

            // The same skip pattern as revisions: collections without row ACL get no contexts and
            // no copy.
            if (!entityModel.IsRowAclEnabled)
            {
                logger?.LogInformation($"Plugin {plugin.PluginName}, Collection {entityModel.EntityTypeName}: RowACL migration skipped because RowACL feature is not enabled.");
                return;
            }

            int migrated = 0;

            var rowAclType = typeof(Models.RowAcl<>).MakeGenericType(entityModel.EntityType);

            using (var sourceDbContext = new StorageDbContext(this._sourceServices))
            using (var targetDbContext = new StorageDbContext(targetServices))
            {
                var rowAclModels = await (this.GetDbSet(rowAclType, sourceDbContext) as IQueryable<object>).AsNoTracking().ToListAsync();   // EF's entity tracker can not compare 2 models by value.
                foreach (var rowAclModel in rowAclModels)
                {
                    await targetDbContext.AddAsync(rowAclModel);
                    migrated++;
                }
                await targetDbContext.SaveChangesAsync();
            }

            logger?.LogInformation($"Plugin {plugin.PluginName}, Collection {entityModel.EntityTypeName}: RowACL migration finished. {migrated} entries migrated.");
        }



        /// <summary>
        /// Sorts the given entity models based on the entity dependencies.
        /// For example, models with no dependency will go to the beginning of the sorted collection;
        /// models with dependencies will go to the tail of the sorted collection.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="targetServices"></param>
        /// <returns></returns>
        private ModelStructure[] ReorderEntityModels(StorageDataPluginConfigItem plugin, IServiceProvider targetServices)
        {
            var sourceEntityModels = this._sourceServices.GetRequiredService<IDataModelProvider>().GetPluginModel(plugin.PluginName).Models;
            var orderedEntityModels = new List<ModelStructure>();
            // The visited set stops recursion on reference cycles. For A referring to B and B
            // referring to A, visiting A marks A, recurses into B, B's attempt to revisit A
            // returns at once, and the order becomes B, A. A self-reference simply adds the model
            // once.
            var visitedEntityModels = new HashSet<ModelStructure>();

            void addEntityModel(ModelStructure entityModel)
            {
                if (orderedEntityModels.Contains(entityModel) || !visitedEntityModels.Add(entityModel))
                    return;

                // Duplicate targets are removed, so a model with two foreign keys to the same type
                // recurses into that type only once.
                var foreignKeyModelTypes = entityModel.Properties
                    .Where(p => p.ForeignKey.HasValue)
                    .Select(p => p.ForeignKey.Value.ToEntityType)
                    .Distinct()
                    .ToList();
                if (!foreignKeyModelTypes.Any())
                {
                    orderedEntityModels.Add(entityModel);
                    return;
                }

                foreach (var fkTargetType in foreignKeyModelTypes)
                {
                    // Single throws when the foreign key target is not among this plugin's models,
                    // or appears more than once; Migrate wraps that exception.
                    var fkModelStructure = sourceEntityModels.Single(m => m.EntityType == fkTargetType);
                    addEntityModel(fkModelStructure);
                }
                orderedEntityModels.Add(entityModel);
            }

            // Each model is visited in source order, and already-placed models are skipped. For
            // example, [Order referring to Customer, Customer] yields [Customer, Order].
            foreach (var entityModel in sourceEntityModels)
            {
                addEntityModel(entityModel);
            }

            return orderedEntityModels.ToArray();
        }

        private static IServiceProvider GetSourceFactoryInternalServices(IStorageSessionFactory sourceFactory)
        {
            // The cast result and the type check below both test the same concrete class; only
            // that class exposes internal services.
            var factory = sourceFactory as StorageSessionFactory;
            if (sourceFactory is not StorageSessionFactory)
                throw new ParallelMigrationException("The parallel migration feature is not supported by the given StorageSessionFactory.");

            var sessionFactory = factory as IStorageSessionFactory;
            // Copying while sessions can still write would let source rows change during the read;
            // the check refuses to start unless maintenance mode is on.
            if (!sessionFactory.MaintenanceControl().InMaintenanceMode)
                throw new ParallelMigrationException("The parallel migration is enabled only when the source IStorageSessionFactory is in maintenance mode.");

            // This provider is used for every source DbContext, for model lookups and for logging
            // throughout the migration.
            return factory.GetInternalServices();
        }

        private object GetDbSet(Type t, DbContext dbContext)
        {
            // The cached generic Set method is closed over the runtime type and called with no
            // arguments, which returns that entity's DbSet as an object.
            return _dbContextSetMethod.MakeGenericMethod(t).Invoke(dbContext, null);
        }

        /// <summary>
        /// Builds a standalone provider that points the engine's database services at the target,
        /// reusing the source's plugin models, migrators, validation policy and logger factory.
        /// </summary>
        private IServiceProvider BuildTempServices()
        {
            var services = new ServiceCollection();

            services.AddSingleton(new StorageDataStoreConfig
            {
                DatabaseType = this._targetDatabaseType,
                ConnectionString = this._targetDatabaseConnectionString,
                EnvelopeCacheProvider = new FakeEnvelopeCacheProvider(new FakeEnvelopeCacheOption())
            });

            // Only the properties listed below are carried into each new item; any others keep
            // their defaults.
            services.AddSingleton(new StorageDataPluginConfig
            {
                DataModelValidationPolicy = this._sourceServices.GetRequiredService<StorageDataPluginConfig>().DataModelValidationPolicy,
                DataPlugins = this._sourceServices.GetRequiredService<StorageDataPluginConfig>().DataPlugins.Select(plugin => new StorageDataPluginConfigItem    // This will remove all data-seeds, data-model-validators and access-control-validators.
                {
                    PluginName = plugin.PluginName,
                    Version = plugin.Version,
                    DataSeed = null, // Discards original seeds and creates data by entity data provider directly.
                    DataModelMigrators = plugin.DataModelMigrators,
                    DataModels = plugin.DataModels
                }).ToList()
            });

            // Sharing the source's logger factory sends target-side logging to the same sinks as
            // the source.
            services.AddSingleton(new StorageLoggerConfig { LoggerFactory = this._sourceServices.GetRequiredService<StorageLoggerConfig>().LoggerFactory });

            services.AddSingleton<IDataModelProvider, DataModelProvider>();
            services.AddSingleton<IModelBuilderProvider, ModelBuilderProvider>();
            services.AddSingleton<IDatabaseOptionsBuilder, DatabaseOptionsBuilder>();
            services.AddSingleton<IPluginTableInitializer, PluginTableInitializer>();
            services.AddSingleton<IDbLockFactory, DbLockFactory>();
            services.AddSingleton<ISessionFactoryIdentifier, SessionFactoryIdentifier>();

            services.AddSingleton(typeof(ILogger<>), typeof(StorageLogger<>));    // Adds this for Microsoft.Entity.Core
            services.AddSingleton<ILogger, StorageLogger>();
            services.AddSingleton<IDatabaseBuilder, DatabaseBuilder>();

            return services.BuildServiceProvider();
        }



        /// <summary>
        /// Resolved once in the constructor from the source session factory; all source reads,
        /// model lookups and logging go through it.
        /// </summary>
        private readonly IServiceProvider _sourceServices;
        private readonly StorageEngineDatabaseType _targetDatabaseType;
        private readonly string _targetDatabaseConnectionString;
        /// <summary>
        /// Static, so the reflection lookup of DbContext.Set runs once per process instead of once
        /// for each GetDbSet call.
        /// </summary>
        private static MethodInfo _dbContextSetMethod = typeof(DbContext).GetMethod("Set", BindingFlags.Instance | BindingFlags.Public);
    }
}
