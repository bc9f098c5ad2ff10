/*
 * Creates storage sessions and execute sessions for a user, each bound to a scope of the outer
 * application's services, and holds runtime configuration objects that are built once when the
 * factory is constructed. The constructor stores its dependencies, builds those configuration
 * objects, then asks the database builder to create the database and tables, passing a callback
 * that seeds plugin data through local-admin sessions. Public OpenSession overloads take a user
 * and create a new service scope, while the internal overloads take a scope from the caller and
 * get the user from the configured user provider. The same file also holds the cache, maintenance
 * and raw SQL facades exposed through the factory's properties.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class StorageSessionFactory : IStorageSessionFactory, IExtendedStorageSessionFactory,IExtendedStorageSessionFactory10262021,IExtendedStorageSessionFactory12012021,IExtendedStorageSessionFactory12032021, IExtendedStorageSessionFactory01142022, IExtendedStorageSessionFactory08112022
    {
        private readonly IServiceProvider _storageServices;
        private readonly StorageUserProviderConfig _userProviderConfig;
        private readonly StorageDataPluginConfig _pluginConfig;
        private readonly IOuterServiceProvider _outerServiceProvider;
        private readonly ILogger<IStorageSessionFactory> _logger;
        private readonly StorageExecuteSessionConfig _executeSessionConfig;
        private readonly IAttachmentSerializerCollection _attachmentSerializers;
        private IEnvelopeCacheRuntimeConfig _envelopeCacheRuntimeConfig;
        private ITriggerRuntimeConfig _triggerRuntimeConfig;
        private IVersionUpdateConfig _versionUpdateConfig;
        private IMaintenanceControl _maintenanceControl;
        private IRawSQLFacade _rawSQLFacade;
        private ISoftDeletionTriggerRuntimeConfig _softDeletionTriggerConfig;
        private IRoleAclCacheRuntimeConfig _roleAclCacheConfig;

        public StorageSessionFactory(IServiceProvider storageServices,
            StorageUserProviderConfig userProviderConfig,
            IDatabaseBuilder databaseBuilder,
            StorageDataPluginConfig pluginConfig,
            IOuterServiceProvider outerServiceProvider,
            ILogger<IStorageSessionFactory> logger,
            StorageExecuteSessionConfig executeSessionConfig,
            IAttachmentSerializerCollection attachmentSerializers)
        {
            _storageServices = storageServices;
            _userProviderConfig = userProviderConfig;
            _pluginConfig = pluginConfig;
            _outerServiceProvider = outerServiceProvider;
            _logger = logger;
            _executeSessionConfig = executeSessionConfig;
            _attachmentSerializers = attachmentSerializers;

            // These fields are set before the database build because the seed callback passed
            // below opens sessions that read _storageServices and _outerServiceProvider.
            InitExtensions();

            // build database
            databaseBuilder.BuildDatabaseAndTables(InitializeDataForPlugins, false);
        }

        public IStorageSession OpenSession(IUser user)
        {
            // Each call creates its own scope, so scoped outer services are not shared between
            // sessions opened this way.
            var outerServicesScope = _outerServiceProvider.OuterServices.CreateScope();
            return OpenSessionImpl(user, outerServicesScope.ServiceProvider);
        }


        public IExecuteSession OpenExecuteSession(IUser user)
        {
            var outerServicesScope = _outerServiceProvider.OuterServices.CreateScope();
            return OpenExecuteSessionImpl(user, outerServicesScope.ServiceProvider);
        }

        // for internal use only
        internal IStorageSession OpenSession(IServiceProvider scopedOuterServices)
        {
            IUser user = null;
            try
            {
                // The provider is invoked with the caller's scope, so it can resolve
                // request-scoped services. Any exception it throws, including one from a null
                // provider, becomes a StorageSessionFactoryException that carries only the fixed
                // message, not the original exception.
                user = this._userProviderConfig.UserProvider.Invoke(scopedOuterServices);
            }
            catch
            {
                const string message = "Can not get current user from services.";
                _logger.LogError(message);

                throw new StorageSessionFactoryException(message);
            }

            return OpenSessionImpl(user, scopedOuterServices);
        }

        // for internal use only
        internal IExecuteSession OpenExecuteSession(IServiceProvider scopedOuterServices)
        {
            IUser user = null;
            try
            {
                user = this._userProviderConfig.UserProvider.Invoke(scopedOuterServices);
            }
            catch
            {
                const string message = "Can not get current user from services.";
                _logger.LogError(message);

                throw new StorageSessionFactoryException(message);
            }

            return OpenExecuteSessionImpl(user, scopedOuterServices);
        }


        private void InitializeDataForPlugins()
        {
            // for each plugin
            foreach (var item in _pluginConfig.DataPlugins)
            {
                // Plugins with a null DataSeed are skipped, and each plugin that has one gets its
                // own session, which is disposed as soon as its seed returns.
                if (item.DataSeed != null)
                {
                    using var session = this.OpenSessionInternal();
                    item.DataSeed(session);
                }
            }
        }

        private IStorageSession OpenSessionInternal()
        {
            // Seeding runs as the local admin user, and unlike OpenSessionImpl it passes this
            // factory as the third constructor argument instead of null.
            var user = Users.LocalAdmin;

            var outerServicesScope = _outerServiceProvider.OuterServices.CreateScope();

            var session = new StorageSession(_storageServices, user, this)
            {
                Services = outerServicesScope.ServiceProvider
            };
            return session;
        }


        private IStorageSession OpenSessionImpl(IUser user, IServiceProvider scopedOuterServices)
        {
            var session = new StorageSession(this._storageServices, user, null)
            {
                Services = scopedOuterServices
            };
            return session;
        }

        private IExecuteSession OpenExecuteSessionImpl(IUser user, IServiceProvider scopedOuterServices)
        {
            var session = new ExecuteSession(_executeSessionConfig, this._storageServices, user, null)
            {
                Services = scopedOuterServices
            };
            return session;
        }

        public void RegisterAttachmentSerializer<TValue>(Func<TValue, Task<Stream>> serializer, Func<Stream, Task<TValue>> deserializer) where TValue : class
        {
            _attachmentSerializers.Register(serializer, deserializer);
        }

        public void RegisterAttachmentSerializer<TValue>(Func<TValue, Stream> serializer, Func<Stream, TValue> deserializer) where TValue : class
        {
            // The synchronous serializer and deserializer are wrapped with Task.FromResult so both
            // overloads register the same asynchronous shape. An exception from them is thrown
            // directly when the wrapper is called, not returned as a faulted task.
            Func<TValue, Task<Stream>> serializeFunc = (val) =>
                Task.FromResult(serializer(val));

            Func<Stream, Task<TValue>> deserializeFunc = (stream) =>
                Task.FromResult(deserializer(stream));

            _attachmentSerializers.Register(serializeFunc, deserializeFunc);
        }

        /// <summary>
        /// Exposes the internal service provider that sessions and the configuration facades are
        /// built from.
        /// </summary>
        internal IServiceProvider GetInternalServices() => _storageServices;

        private void InitExtensions()
        {
            this._envelopeCacheRuntimeConfig = new EnvelopeCacheRuntimeConfig(this._storageServices);
            this._triggerRuntimeConfig = new TriggerRuntimeConfig(this._storageServices);
            // VersionUpdatePolicy and RoleAclCacheRuntimeConfig are taken from the container as
            // registered, while the other facades are constructed here around the same service
            // provider.
            this._versionUpdateConfig = this._storageServices.GetRequiredService<VersionUpdatePolicy>();
            
            var loggerConfig = this._storageServices.GetRequiredService<StorageLoggerConfig>();
            // The logger factory from the configuration may be null, in which case
            // MaintenanceControl falls back to a logger that discards output.
            this._maintenanceControl = new MaintenanceControl(loggerConfig.LoggerFactory);

            this._rawSQLFacade = new RawSQLFacade(_storageServices);
            this._softDeletionTriggerConfig = new SoftDeletionTriggerRuntimeConfig(this._storageServices);
            this._roleAclCacheConfig = this._storageServices.GetRequiredService<RoleAclCacheRuntimeConfig>();
        }


        public IEnvelopeCacheRuntimeConfig EnvelopeCacheConfig => _envelopeCacheRuntimeConfig;

        public ITriggerRuntimeConfig TriggerConfig => _triggerRuntimeConfig;

        public IVersionUpdateConfig VersionUpdateConfig => _versionUpdateConfig;
        public IMaintenanceControl MaintenanceControl => _maintenanceControl;

        public IRawSQLFacade RawSQLFacade => _rawSQLFacade;

        public ISoftDeletionTriggerRuntimeConfig SoftDeletionTriggerConfig => _softDeletionTriggerConfig;

        public IRoleAclCacheRuntimeConfig RoleAclCacheConfig => _roleAclCacheConfig;
    }

    internal class EnvelopeCacheRuntimeConfig : IEnvelopeCacheRuntimeConfig
    {
        private readonly IConfigurableCacheProvider _cacheConfig;

        public EnvelopeCacheRuntimeConfig(IServiceProvider storageInternalServices)
        {
            // The as cast leaves the field null when the configured provider is null or does not
            // support runtime configuration. Then every For call returns a register wrapping null,
            // and each of its registration methods does nothing.
            _cacheConfig = storageInternalServices.GetRequiredService<StorageDataStoreConfig>()
                .EnvelopeCacheProvider as IConfigurableCacheProvider;
        }

        public IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator)
        {
            return new EnvelopeCacheRuntimeRegister<TEntity>(_cacheConfig?.For<TEntity>(valueReplicator));
        }

        public IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>() where TEntity : ICloneable
        {
            return new EnvelopeCacheRuntimeRegister<TEntity>(_cacheConfig?.For<TEntity>());
        }


        public IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<TEntity, TEntity> valueReplicator, Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer)
        {
            return new EnvelopeCacheRuntimeRegister<TEntity>(_cacheConfig?.For<TEntity>(valueReplicator, serializer, deserializer));
        }

        public IEnvelopeCacheRuntimeRegister<TEntity> For<TEntity>(Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer) where TEntity : ICloneable
        {
            return new EnvelopeCacheRuntimeRegister<TEntity>(_cacheConfig?.For<TEntity>(serializer, deserializer));
        }

        class EnvelopeCacheRuntimeRegister<TEntity> : IEnvelopeCacheRuntimeRegister<TEntity>
        {
            private readonly IEnvelopeCacheRegister<TEntity> _register;

            public EnvelopeCacheRuntimeRegister(IEnvelopeCacheRegister<TEntity> register)
            {
                _register = register;
            }

            public IEnvelopeCacheRuntimeRegister<TEntity> RegisterCustomCache(string cacheKeyName, System.Linq.Expressions.Expression<Func<Envelope<TEntity>, string>> keyValueCalculator)
            {
                // A null expression is ignored, so RegisterCustomCache never forwards a null key
                // calculator.
                if (keyValueCalculator is not null)
                {
                    _register?.RegisterCustomCache(cacheKeyName, keyValueCalculator);
                }

                return this;
            }

            public IEnvelopeCacheRuntimeRegister<TEntity> RegisterCustomCache(string cacheKeyName, params System.Linq.Expressions.Expression<Func<Envelope<TEntity>, string>>[] keyValueCalculators)
            {
                // Both a null array and an empty one, such as a call with no calculators after the
                // name, are skipped.
                if (keyValueCalculators is not null && keyValueCalculators.Any())
                {
                    _register?.RegisterCustomCache(cacheKeyName, keyValueCalculators);
                }

                return this;
            }

            public IEnvelopeCacheRuntimeRegister<TEntity> RegisterStandardCache()
            {
                _register?.RegisterStandardCache();
                return this;
            }
        }
    }


    internal class MaintenanceControl : IMaintenanceControl
    {
        private readonly ILogger _logger;

        public MaintenanceControl(ILoggerFactory loggerFactory)
        {
            this._logger = loggerFactory?.CreateLogger<MaintenanceControl>() ?? NullLogger<MaintenanceControl>.Instance;
        }

        private bool _inMaintenanceMode;
        public bool InMaintenanceMode
        {
            get => _inMaintenanceMode;
            set
            {
                // Only a real change of state is handled, so setting true twice logs the warning
                // once, and switching back to false logs nothing.
                if (value != _inMaintenanceMode)
                {
                    _inMaintenanceMode = value;
                    if (_inMaintenanceMode)
                    {
                        _logger.LogWarning("StorageSessionFactory entered MAINTENANCE mode. UPDATE, INSERT and DELETE operations will be prevented from now on.");
                    }
                }
            }
        }
    }

    internal class RawSQLFacade : IRawSQLFacade
    {
        private readonly StorageDbContextPool _dbContextPool;
        /// <summary>
        /// The DatabaseType enum name is stored as text, so the SQL builder can choose a dialect by
        /// provider name.
        /// </summary>
        private readonly string _databaseProvider;

        public RawSQLFacade(IServiceProvider storageServices)
        {
            _dbContextPool = storageServices.GetRequiredService<StorageDbContextPool>();
            _databaseProvider = storageServices.GetRequiredService<StorageDataStoreConfig>()
                .DatabaseType.ToString();
        }


        public int ExecuteSQL(Func<string, string> sqlBuilder)
        {
            // A null builder returns 0 affected rows without renting a context.
            if (sqlBuilder is null)
                return 0;

            // A context is rented for each call and disposed when the method returns, after the
            // SQL has run.
            using var db = _dbContextPool.Rent();
            string sql = sqlBuilder(_databaseProvider);

            // Returns the affected-row count that ExecuteSqlRaw reports for the built statement.
            return db.Database.ExecuteSqlRaw(sql);
        }
    }
}
