/*
 * Registers the storage services in the application's container. The session factory singleton is
 * built lazily from a separate inner container. There, each configuration delegate becomes a
 * config singleton and the internal services are added. Initializing callbacks then run with null,
 * the factory is resolved, and Initialized callbacks run with it. Scoped session and
 * execute-session registrations open sessions from that factory through the current scope's
 * provider.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Servicing;

// ReSharper disable once CheckNamespace
namespace GrapeCity.Enterprise.Storage
{
    /// <summary>
    /// 服务注册/服务配置
    /// </summary>
    public static class ServiceConfiguration
    {

        /// <summary>
        /// 注册 Storage 服务
        /// </summary>
        /// <param name="services">依赖注入容器</param>
        /// <param name="dataStore">数据存储相关配置</param>
        /// <param name="dataPlugin">插件相关设置</param>
        /// <param name="userProvider">用户身份相关设置</param>
        /// <param name="filter">行级安全相关设置</param>
        /// <param name="trigger">触发器相关设置</param>
        /// <param name="logger">日志相关设置</param>
        /// <param name="executeSession">高级数据操作相关设置</param>
        /// <param name="events">SessionFactory事件</param>
        /// <param name="deletionPolicy">删除策略相关设置</param>
        public static IServiceCollection AddStorageServices(
            this IServiceCollection services, 
            Action<IServiceProvider, IStorageDataStoreConfigurator> dataStore = null,
            Action<IServiceProvider, IStorageDataPluginConfigurator> dataPlugin = null,
            Action<IServiceProvider, IStorageUserProviderConfigurator> userProvider = null,
            Action<IServiceProvider, IStorageQueryFilterConfigurator> filter = null,
            Action<IServiceProvider, IStorageTriggerConfigurator> trigger = null,
            Action<IServiceProvider, IStorageLoggerConfigurator> logger = null,
            Action<IServiceProvider, IStorageExecuteSessionConfigurator> executeSession = null,
            Action<IServiceProvider, IStorageSessionFactoryEventConfigurator> events = null,
            Action<IServiceProvider, IStorageDeletionPolicyConfigurator> deletionPolicy = null
            )
        {
            // This lambda runs when IStorageSessionFactory is first resolved from the outer
            // container, not when AddStorageServices is called. Because the registration is a
            // singleton, the delegates and validation run once per outer container.
            services.AddSingleton<IStorageSessionFactory>(outerServiceProvider =>
            {
                // Internal services live in their own container, apart from the application's
                // registrations. The outer provider reaches them only through
                // IOuterServiceProvider and the configuration delegates. The config calls must
                // come first in the chain, because AddSingleton returns a plain
                // IServiceCollection.
                var configCollection = new StorageServiceCollection()
                    .AddStorageConfigService<IStorageDataStoreConfigurator, StorageDataStoreConfigurator,
                        StorageDataStoreConfig>(dataStore, outerServiceProvider)
                    .AddStorageConfigService<IStorageDataPluginConfigurator, StorageDataPluginConfigurator,
                        StorageDataPluginConfig>(dataPlugin, outerServiceProvider)
                    .AddStorageConfigService<IStorageUserProviderConfigurator, StorageUserProviderConfigurator,
                        StorageUserProviderConfig>(userProvider, outerServiceProvider)
                    .AddStorageConfigService<IStorageQueryFilterConfigurator, StorageQueryFilterConfigurator,
                        StorageQueryFilterConfig>(filter, outerServiceProvider)
                    .AddStorageConfigService<IStorageTriggerConfigurator, StorageTriggerConfigurator,
                        StorageTriggerConfig>(trigger, outerServiceProvider)
                    .AddStorageConfigService<IStorageLoggerConfigurator, StorageLoggerConfigurator, StorageLoggerConfig
                    >(logger, outerServiceProvider)
                    .AddStorageConfigService<IStorageExecuteSessionConfigurator, StorageExecuteSessionConfigurator,
                        StorageExecuteSessionConfig>(executeSession, outerServiceProvider)
                    .AddStorageConfigService<IStorageSessionFactoryEventConfigurator,
                        StorageSessionFactoryEventConfigurator, StorageSessionFactoryEventConfig>(events,
                        outerServiceProvider)
                    .AddStorageConfigService<IStorageDeletionPolicyConfigurator, StorageDeletionPolicyConfigurator,
                        StorageDeletionPolicyConfig>(deletionPolicy, outerServiceProvider)
                    .AddSingleton<IStorageInternalMigrator, StorageInternalMigrator>()
                    .AddSingleton<StorageDbContextPool>()
                    .AddSingleton<VersionUpdatePolicy>()
                    .AddSingleton<IAttachmentSerializerCollection, AttachmentSerializerCollection>()
                    .AddSingleton<ISessionFactoryIdentifier, SessionFactoryIdentifier>()
                    .AddSingleton<IPluginTableInitializer, PluginTableInitializer>()
                    .AddSingleton<IDbLockFactory, DbLockFactory>()
                    .AddSingleton<IAttachmentStreamFactory, AttachmentStreamFactory>()
                    .AddSingleton<IAttachmentCacheManager, AttachmentCacheManager>()
                    .AddSingleton<IDatabaseOptionsBuilder, DatabaseOptionsBuilder>()
                    .AddSingleton<IOuterServiceProvider>(new OuterServiceProvider(outerServiceProvider))
                    .AddSingleton<IStorageSessionFactory, StorageSessionFactory>()
                    .AddSingleton<IDatabaseBuilder, DatabaseBuilder>()
                    .AddSingleton<IDataModelProvider, DataModelProvider>()
                    .AddSingleton<IModelBuilderProvider, ModelBuilderProvider>()
                    .AddSingleton(typeof(ILogger<>), typeof(StorageLogger<>))
                    .AddSingleton<ILogger, StorageLogger>()
                    .AddSingleton<ITriggerProvider, TriggerProvider>()
                    .AddSingleton<RoleAclCacheRuntimeConfig>()
                    .AddSingleton<IQueryFilterProvider, QueryFilterProvider>()
                    ;

                var sp = configCollection.BuildServiceProvider();
                // Resolving this config runs the events delegate and its validation before the
                // factory exists.
                var eventConfig = sp.GetRequiredService<StorageSessionFactoryEventConfig>();
                if (eventConfig.Events.TryGetValue(StorageSessionFactoryEvent.Initializing, out var list)
                    && list.Any())
                {
                    // Initializing handlers get null because the factory is only constructed at
                    // the next step.
                    list.ForEach(action => action(null));
                }

                var factory = sp.GetRequiredService<IStorageSessionFactory>();

                if (eventConfig.Events.TryGetValue(StorageSessionFactoryEvent.Initialized, out var list2)
                    && list2.Any())
                {
                    // Initialized handlers get the factory after it and its dependencies have been
                    // built from the inner container.
                    list2.ForEach(action => action(factory));
                }
                return factory;
            });
            // Each scope gets one session, and the container disposes it at scope end if it
            // implements IDisposable. The cast throws if a different IStorageSessionFactory
            // implementation is registered later in the outer container, since the last
            // registration wins.
            services.AddScoped<IStorageSession>(sp =>
            {
                //先用适用于web的方式实现Session释放
                var sf = (StorageSessionFactory)sp.GetRequiredService<IStorageSessionFactory>();

                // The scope's own provider is passed in, not the inner container, so the session
                // can resolve services from the current scope.
                return sf.OpenSession(sp);
            });
            services.AddScoped<IExecuteSession>(sp =>
            {
                var sf = (StorageSessionFactory)sp.GetRequiredService<IStorageSessionFactory>();
                // Execute sessions are a separate scoped registration, so a scope that uses both
                // gets two distinct objects from the same factory.
                return sf.OpenExecuteSession(sp);
            });

            return services;
        }
    }

    /// <summary>
    /// A ServiceCollection subclass whose config method returns the derived type, so several config
    /// registrations can be chained before the standard extensions.
    /// </summary>
    class StorageServiceCollection : ServiceCollection
    {
        /// <summary>
        /// TConfig is registered as a singleton built from a fresh TConfigurator. The new()
        /// constraint allows the configurator to be constructed without the container.
        /// </summary>
        public StorageServiceCollection AddStorageConfigService<TIConfigurator, TConfigurator, TConfig>(Action<IServiceProvider, TIConfigurator> configAction, IServiceProvider outerServices)
            where TConfigurator : TIConfigurator, IStorageConfigProvider<TConfig>, new()
        {
            // The factory runs only on the first resolution of TConfig in the inner container, and
            // that result is reused afterwards.
            this.AddSingleton(typeof(TConfig), _ =>
            {
                var configurator = new TConfigurator();
                // With a null delegate, the configurator keeps its defaults. outerServices is the
                // application's provider, so delegates can read application services while
                // configuring.
                configAction?.Invoke(outerServices, configurator);
                // Validation runs before GetConfig, so an invalid setup throws when TConfig is
                // first resolved rather than at registration.
                configurator.ValidateConfig();
                return configurator.GetConfig();
            });
            return this;
        }
    }
}
