/*
 * Base class for ADO.NET connections whose work goes through a proxy. It wraps a
 * ProxiedConnection, gives it the proxy and the provider name registered for this subclass, and
 * builds commands of type TCommandWrap. All three public GetSchema overloads pass through the
 * explicit IGetUnifiedSchema members to a TSchemaUnifier, which reshapes schema read from the
 * inner connection. The other overrides only call the base members but are sealed, which fixes
 * connection behavior for every subclass. The second class sets the unifier to DummySchemaUnifier,
 * so subclasses need only choose a command type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    public abstract class ProxiedDbConnectionWrap<TCommandWrap, TSchemaUnifier> : DbConnectionWrap<ProxiedConnection, ProxiedCommand, GCDbParameter>, IGetUnifiedSchema, IGetDatabases
        where TCommandWrap : ProxiedDbCommandWrap, new()
        where TSchemaUnifier : SchemaUnifierBase, new()
    {
        /// <summary>
        /// Each connection gets its own unifier through the new() constraint. Field initializers
        /// run before the base constructor.
        /// </summary>
        private SchemaUnifierBase _unifier = new TSchemaUnifier();

        protected ProxiedDbConnectionWrap(string connectionString, IProxyProvider proxy)
            : base(connectionString)
        {
            // Looks up provider info keyed by this instance, then copies its name and the proxy
            // onto the inner connection that the base constructor set up.
            ProviderInfoBase provider = ProxiedConnectionProviderMap.GetOrAddProviderInfo(this);
            UnderlyingConnection.ProxyProviderName = provider.ProviderName;
            UnderlyingConnection.Proxy = proxy;
        }

        protected sealed override ProxiedConnection CreateInnerConnection()
        {
            return new ProxiedConnection();
        }

        protected sealed override ProxiedConnection CreateInnerConnection(string connectionString)
        {
            // For ElasticSearch, every "?user=&password=" substring is removed. For ClickHouse, it
            // is removed only when the string ends with it, so "host:8123?user=&password=" becomes
            // "host:8123". Other providers keep the string as given.
            if (ProxiedConnectionProviderMap.GetOrAddProviderInfo(this).ProviderName == "ElasticSearch" ||
                (ProxiedConnectionProviderMap.GetOrAddProviderInfo(this).ProviderName == "ClickHouse" && connectionString.EndsWith("?user=&password=")))
            {
                connectionString = connectionString.Replace("?user=&password=", "");
            }
            return new ProxiedConnection(connectionString);
        }

        protected sealed override DbCommandWrap<ProxiedConnection, ProxiedCommand, GCDbParameter>
            CreateDbCommandWrap()
        {
            // The new() constraint on TCommandWrap lets each subclass choose its command type
            // without overriding this method.
            return new TCommandWrap();
        }

        #region get schema

        /// <summary>
        /// Casting to the interface sends the call to the explicit implementations below.
        /// </summary>
        public sealed override System.Data.DataTable GetSchema() =>
            ((IGetUnifiedSchema)this).GetSchema();

        public sealed override System.Data.DataTable GetSchema(string collectionName) =>
            ((IGetUnifiedSchema)this).GetSchema(collectionName);

        public sealed override System.Data.DataTable GetSchema(string collectionName, string[] restrictionValues) =>
            ((IGetUnifiedSchema)this).GetSchema(collectionName, restrictionValues);

        /// <summary>
        /// With no collection name, the call defaults to the "tables" collection.
        /// </summary>
        System.Data.DataTable IGetUnifiedSchema.GetSchema() =>
            ((IGetUnifiedSchema)this).GetSchema("tables");

        System.Data.DataTable IGetUnifiedSchema.GetSchema(string collectionName) =>
            ((IGetUnifiedSchema)this).GetSchema(collectionName, null);

        /// <summary>
        /// Every schema overload ends here. The unifier reads from the inner connection and returns
        /// the reshaped table.
        /// </summary>
        System.Data.DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return _unifier.UnifySchema(UnderlyingConnection, collectionName, restrictionValues);
        }

        /// <summary>
        /// The only virtual member here; by default it asks the inner connection.
        /// </summary>
        public virtual string[] GetDatabases()
        {
            return UnderlyingConnection.GetDatabases();
        }

        #endregion


        #region move from wrap

        /// <summary>
        /// This and the following sealed overrides only call the base, so subclasses cannot replace
        /// them.
        /// </summary>
        protected sealed override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
        {
            return base.BeginDbTransaction(isolationLevel);
        }

        public sealed override void ChangeDatabase(string databaseName)
        {
            base.ChangeDatabase(databaseName);
        }

        protected sealed override bool CanRaiseEvents
        {
            get
            {
                return base.CanRaiseEvents;
            }
        }

        public sealed override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }
            set
            {
                base.ConnectionString = value;
            }
        }

        public sealed override int ConnectionTimeout
        {
            get
            {
                return base.ConnectionTimeout;
            }
        }

        protected sealed override System.Data.Common.DbCommand CreateDbCommand()
        {
            return base.CreateDbCommand();
        }

        public sealed override string Database
        {
            get
            {
                return base.Database;
            }
        }

        public sealed override string DataSource
        {
            get
            {
                return base.DataSource;
            }
        }

        protected sealed override System.Data.Common.DbProviderFactory DbProviderFactory
        {
            get
            {
                return base.DbProviderFactory;
            }
        }

        public sealed override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            base.EnlistTransaction(transaction);
        }

        public sealed override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public sealed override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }

        protected sealed override object GetService(Type service)
        {
            return base.GetService(service);
        }

        public sealed override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public sealed override void Open()
        {
            base.Open();
        }

        public sealed override Task OpenAsync(System.Threading.CancellationToken cancellationToken)
        {
            return base.OpenAsync(cancellationToken);
        }

        protected sealed override void OnStateChange(System.Data.StateChangeEventArgs stateChange)
        {
            base.OnStateChange(stateChange);
        }

        public sealed override string ServerVersion
        {
            get
            {
                return base.ServerVersion;
            }
        }

        public sealed override System.ComponentModel.ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                base.Site = value;
            }
        }

        public sealed override System.Data.ConnectionState State
        {
            get
            {
                return base.State;
            }
        }

        public sealed override event System.Data.StateChangeEventHandler StateChange;

        public sealed override string ToString()
        {
            return base.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Fixes the unifier to DummySchemaUnifier.
    /// </summary>
    public abstract class ProxiedDbConnectionWrap<TCommandWrap> : ProxiedDbConnectionWrap<TCommandWrap, DummySchemaUnifier>
        where TCommandWrap : ProxiedDbCommandWrap, new()
    {
        protected ProxiedDbConnectionWrap(string connectionString, IProxyProvider proxy)
            : base(connectionString, proxy)
        {
        }
    }
}
