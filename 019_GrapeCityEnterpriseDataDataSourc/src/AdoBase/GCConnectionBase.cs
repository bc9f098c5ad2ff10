/*
 * Base ADO.NET connection that turns its connection string into cache settings, an optional user
 * schema definition and optional OAuth settings. Setting ConnectionString reparses those items and
 * then fetches a cache from GCCacheFactory, so caching follows the latest string. Schema requests
 * go through GetSchema, which normalizes restriction values and looks in the shared cache under a
 * key built from Key. It then falls back to virtual per-collection builders that subclasses
 * override. SchemaDefinitions is lazily loaded and memoized per instance, and is also kept in the
 * shared cache. GetCache and SetCache are the single entry point used by both this class and
 * GCCommandBase.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using System;
using System.Data;
using System.Security;
using System.Data.Common;
using Serilog;
using Microsoft.Extensions.Caching.Memory;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Authentication;

namespace GrapeCity.Enterprise.Data.DataSource.Common.AdoBase
{
    /// <summary>
    /// Generic shim whose logger uses Serilog's ForContext with the implementing type; each
    /// constructor forwards to the matching base constructor.
    /// </summary>
    public abstract class GCConnectionBase<TConnectionImpl> : GCConnectionBase
    {
        protected GCConnectionBase()
            : base(Log.ForContext<TConnectionImpl>())
        {
        }

        protected GCConnectionBase(string connectionString)
            : base(connectionString, Log.ForContext<TConnectionImpl>())
        {
        }
    }

    public abstract class GCConnectionBase : DbConnection
    {
        protected Serilog.ILogger Logger { get; private set; }

        private GCConnectionStringBuilder _connectionStringBuilder = null;
        /// <summary>
        /// Null while caching is disabled; GCCacheFactory hands out a MemoryCache shared with every
        /// connection whose settings have the same scan frequency, so keys here must be unique
        /// across connections.
        /// </summary>
        private IMemoryCache _cacheManager;
        private GCCacheSettings _cacheSettings;
        private GCCacheEntrySettings _cacheEntrySettings;
        /// <summary>
        /// Built from _cacheEntrySettings on the first SetCache and kept afterwards, even if
        /// ConnectionString changes later.
        /// </summary>
        private MemoryCacheEntryOptions _cacheEntryOptions;
        /// <summary>
        /// Reset to false at the start of each GetSchema(collection, restrictions) call and set to
        /// true only on a cache hit, so it describes the latest such call.
        /// </summary>
        protected bool _usedSchemaCache = false;

        public abstract CachePolicy CachePolicy { get; }

        protected GCConnectionBase(ILogger logger)
        {
            this.Logger = logger;
        }

        protected GCConnectionBase(string connectionString, ILogger logger)
        {
            this.Logger = logger;
            // Assigning through the property runs the parse and the cache-manager setup; the
            // logger is set first so both can use it.
            ConnectionString = connectionString;
        }

        protected virtual GCConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                return _connectionStringBuilder;
            }
        }

        public string User
        {
            get
            {
                return ConnectionStringBuilder.GetItem("User");
            }
        }

        public string Password
        {
            get
            {
                return ConnectionStringBuilder.GetItem("Password");
            }
        }

        /// <summary>
        /// Memoized by SchemaDefinitions; stays null when the loader returns null, which makes the
        /// next read load again.
        /// </summary>
        private object _schemaDefinitions;

        public override string ConnectionString
        {
            get
            {
                return ConnectionStringBuilder.ConnectionString;
            }

            set
            {
                if (this._connectionStringBuilder == null)
                {
                    this._connectionStringBuilder = new GCConnectionStringBuilder(value);
                }
                else
                {
                    this._connectionStringBuilder.ConnectionString = value;
                }

                // Settings must be parsed first, because UpdateCacheManager reads CacheSettings,
                // which ParseConnectionString replaces.
                ParseConnectionString();

                UpdateCacheManager();
            }
        }

        protected object SchemaDefinitions
        {
            get
            {
                // With caching on, the shared cache is checked before loading, so connections with
                // the same Key share one loaded object. With the base CacheSettings, the non-cache
                // branch only runs without a user definition, because a SchemaDefinition item
                // forces caching on.
                if (_schemaDefinitions == null)
                {
                    if (this.CacheSettings.Enabled)
                    {
                        string key = Key + "::Property=SchemaDefinitions";
                        object cache = GetCache(key);

                        if (cache != null)
                        {
                            _schemaDefinitions = cache;
                        }
                        else
                        {
                            //load user schema definition
                            if (!string.IsNullOrEmpty(UserSchemaDefinition))
                            {
                                _schemaDefinitions = LoadUserDefinitionSchema();
                            }
                            //load server schema
                            else
                            {
                                _schemaDefinitions = LoadSchemaDefinitionsObject();
                            }
                            // SetCache ignores null values, so a null definition is never cached.
                            this.SetCache(key, _schemaDefinitions);
                        }
                    }
                    else
                    {
                        _schemaDefinitions = LoadSchemaDefinitionsObject();
                    }
                }

                return _schemaDefinitions;
            }

            set
            {
                _schemaDefinitions = value;
            }
        }

        protected string UserSchemaDefinition { get; private set; }
        protected AuthenticationSettings OAuthSettings { get; private set; }

        protected virtual void ParseConnectionString()
        {
            // Fresh settings objects are created on every parse, so items missing from the new
            // string fall back to defaults instead of keeping earlier values.
            _cacheSettings = new GCCacheSettings();
            //Cache settings
            var useCache = this.ConnectionStringBuilder.GetItem("Use Cache");
            bool isUseCache;
            // A missing or non-boolean "Use Cache" value leaves caching at its default of false.
            if (!string.IsNullOrEmpty(useCache) && bool.TryParse(useCache, out isUseCache))
            {
                _cacheSettings.Enabled = isUseCache;
            }

            //User schema definition
            UserSchemaDefinition = this.ConnectionStringBuilder.GetItem("SchemaDefinition");

            _cacheEntrySettings = new GCCacheEntrySettings();
            // The expiration items are read only without a user schema definition; with one,
            // caching is forced on and the entry settings keep their defaults.
            if (string.IsNullOrEmpty(UserSchemaDefinition))
            {
                var cacheExpirationMode = this.ConnectionStringBuilder.GetItem("Cache Expiration Mode");
                CacheExpirationMode cacheExpirationModeObject;
                if (!string.IsNullOrEmpty(cacheExpirationMode) &&
                    Enum.TryParse(cacheExpirationMode, true, out cacheExpirationModeObject))
                {
                    _cacheEntrySettings.ExpirationMode = cacheExpirationModeObject;
                }

                var cacheExpiration = this.ConnectionStringBuilder.GetItem("Cache Expiration");
                int expiration;
                // Expiration is a count of minutes, converted in
                // GCCacheEntrySettings.ToCacheEntryOptions; a value that is not an integer keeps
                // the default.
                if (!string.IsNullOrEmpty(cacheExpiration) && int.TryParse(cacheExpiration, out expiration))
                {
                    _cacheEntrySettings.Expiration = expiration;
                }

                var cacheAbsoluteExpiration = this.ConnectionStringBuilder.GetItem("Cache Absolute Expiration");
                DateTime absoluteExpiration;
                // Parsed with the invariant culture, so the accepted date format does not depend
                // on the machine's culture.
                if (!string.IsNullOrEmpty(cacheAbsoluteExpiration) &&
                    DateTime.TryParse(cacheAbsoluteExpiration, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out absoluteExpiration))
                {
                    _cacheEntrySettings.AbsoluteExpiration = absoluteExpiration;
                }
            }
            else
            {
                _cacheSettings.Enabled = true;
            }

            //OAuth
            var oauthTokenEndpoint = this.ConnectionStringBuilder.GetItem("OAuthTokenEndpoint");
            // OAuth settings exist only when a token endpoint is given; otherwise the property is
            // reset to null, clearing values from an earlier string.
            if (!string.IsNullOrEmpty(oauthTokenEndpoint))
            {
                OAuthSettings = new AuthenticationSettings()
                {
                    TokenEndpoint = oauthTokenEndpoint,
                    ClientId = this.ConnectionStringBuilder.GetItem("OAuthClientId"),
                    ClientSecret = this.ConnectionStringBuilder.GetItem("OAuthClientSecret"),
                    UserName = this.ConnectionStringBuilder.GetItem("OAuthUserName"),
                    Password = this.ConnectionStringBuilder.GetItem("OAuthPassword")
                };
            }
            else
            {
                OAuthSettings = null;
            }
        }

        /// <summary>
        /// Collection names match case-insensitively. Example: "Tables" with restrictions
        /// ["dbo","t1"] gives
        /// "Key=ConnectionString=...::Method=GetTablesSchema::RestrictionValues=dbo,t1"; null
        /// restrictions leave the suffix empty.
        /// </summary>
        private string GenerateSchemaKey(string collectionName, string[] restrictionValues)
        {
            string rv = (restrictionValues == null) ? string.Empty : string.Join(",", restrictionValues);

            switch (collectionName.ToLower())
            {
                case "tables":
                    return "Key=" + Key + "::Method=GetTablesSchema::RestrictionValues=" + rv;
                case "columns":
                    return "Key=" + Key + "::Method=GetColumnsSchema::RestrictionValues=" + rv;
                case "views":
                    return "Key=" + Key + "::Method=GetViewsSchema::RestrictionValues=" + rv;
                case "subcolumns":
                    return "Key=" + Key + "::Method=GetSubTableSchema::RestrictionValues=" + rv;
                case "foreignkeys":
                    return "Key=" + Key + "::Method=GetForeignKeySchema::RestrictionValues=" + rv;
                default:
                    // The key is built before any cache lookup, so an unknown collection name
                    // throws here whether or not caching is enabled.
                    throw new GcException(GcErrorCode.InvalidSchemaCollection).AddInfo("CollectionName", collectionName);
            }
        }

        private DataTable GenerateSchema(string collectionName, string[] restrictionValues)
        {
            switch (collectionName.ToLower())
            {
                case "tables":
                    return GetTablesSchema(restrictionValues);
                case "columns":
                    return GetColumnsSchema(restrictionValues);
                case "views":
                    return GetViewsSchema(restrictionValues);
                case "subcolumns":
                    return GetSubTableSchema(restrictionValues);
                case "foreignkeys":
                    return GetForeignKeySchema(restrictionValues);
                default:
                    throw new GcException(GcErrorCode.InvalidSchemaCollection).AddInfo("CollectionName", collectionName);
            }
        }

        /// <summary>
        /// Returns the tables schema directly, without the cache and without touching
        /// _usedSchemaCache.
        /// </summary>
        public override DataTable GetSchema()
        {
            return GetTablesSchema(null);
        }

        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (restrictionValues != null)
            {
                // Trimming and lowercasing make " DBO" and "dbo" share one cache entry. The
                // builders also receive these normalized values, and null or empty entries become
                // empty strings.
                restrictionValues = restrictionValues.Select(t => string.IsNullOrEmpty(t) ? string.Empty : t.Trim().ToLower()).ToArray();
            }

            _usedSchemaCache = false;
            string key = GenerateSchemaKey(collectionName, restrictionValues);
            if (this.CacheSettings.Enabled)
            {
                object cache = GetCache(key);
                if (cache != null)
                {
                    _usedSchemaCache = true;
                    return (DataTable)cache;
                }

                var schema = GenerateSchema(collectionName, restrictionValues);
                SetCache(key, schema);
                return schema;
            }

            // Caching disabled: the schema is rebuilt on every call.
            return GenerateSchema(collectionName, restrictionValues);
        }        

        /// <summary>
        /// Hooks returning null by default; subclasses supply the server-loaded or user-defined
        /// schema object.
        /// </summary>
        protected virtual object LoadSchemaDefinitionsObject()
        {
            return null;
        }

        protected virtual object LoadUserDefinitionSchema()
        {
            return null;
        }

        /// <summary>
        /// Default builders return empty tables with only the expected column layout and ignore the
        /// restrictions; subcolumns also uses the table name "Columns".
        /// </summary>
        protected virtual DataTable GetTablesSchema(string[] restrictionValues)
        {
            var dt = new DataTable { TableName = "Tables" };
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("TableName") });

            return dt;
        }
        protected virtual DataTable GetColumnsSchema(string[] restrictionValues)
        {
            var dt = new DataTable { TableName = "Columns" };
            dt.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ColumnName"),
                new DataColumn("TableName") ,
                new DataColumn("DataType",typeof( Type))

           });
            return dt;
        }

        protected virtual DataTable GetViewsSchema(string[] restrictionValues)
        {
            var dt = new DataTable { TableName = "Views" };
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("TableName") });

            return dt;
        }
    

        protected virtual DataTable GetSubTableSchema(string[] restrictionValues)
        {

            var dt = new DataTable { TableName = "Columns" };
            dt.Columns.AddRange(new DataColumn[]{
             new DataColumn("ColumnName"),
             new DataColumn("Path"),
            new DataColumn("TableName"),
            new DataColumn("DataType",typeof( Type))
            });
            return dt;
        }
        protected virtual DataTable GetForeignKeySchema(string[] restrictionValues)
        {
            return new DataTable();
        }
       
        #region Cache

        /// <summary>
        /// Prefix for every cache key built by this connection and its commands; it embeds the full
        /// connection string, so connections with different strings never share entries.
        /// </summary>
        public virtual string Key
        {
            get
            {
                return "ConnectionString=" + this.ConnectionString;
            }
        }

        public virtual GCCacheSettings CacheSettings
        {
            get
            {
                return _cacheSettings;
            }
        }

        public virtual GCCacheEntrySettings CacheEntrySettings
        {
            get
            {
                return _cacheEntrySettings;
            }
        }

        public virtual bool UsedSchemaCache
        {
            get
            {
                return _usedSchemaCache;
            }
        }

        /// <summary>
        /// A null return means "miss" to every caller: no cache manager, an empty key and disabled
        /// caching all give null.
        /// </summary>
        public object GetCache(string key)
        {
            if (this._cacheManager == null || string.IsNullOrEmpty(key) || !CacheSettings.Enabled)
            {
                return null;
            }

            return _cacheManager.Get(key);
        }

        /// <summary>
        /// Does not check CacheSettings.Enabled itself; it depends on _cacheManager being null
        /// whenever caching is disabled.
        /// </summary>
        public void SetCache(string key, object value)
        {
            if (this._cacheManager == null || string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }

            if (this._cacheEntryOptions == null)
            {
                _cacheEntryOptions = this._cacheEntrySettings.ToCacheEntryOptions();
            }

            this._cacheManager.Set(key, value, _cacheEntryOptions);
        }

        /// <summary>
        /// Returns null when caching is disabled, which makes GetCache and SetCache no-ops.
        /// </summary>
        private void UpdateCacheManager()
        {
            _cacheManager = GCCacheFactory.GetCacheManager(CacheSettings);
        }
        #endregion
    }
}
