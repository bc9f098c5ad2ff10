using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource
{
    /// <summary>
    /// Generic form that only tags the logger with the concrete connection type.
    /// </summary>
    public abstract class FileDataSourceConnection<TConnectionImpl> : FileDataSourceConnection
    {
        protected FileDataSourceConnection()
            : base(Log.ForContext<TConnectionImpl>())
        {
        }

        protected FileDataSourceConnection(string connectionString)
            : base(connectionString, Log.ForContext<TConnectionImpl>())
        {
        }
    }

    /// <summary>
    /// Connection to one file (local, embedded or over HTTP through a source loader). Opening reads
    /// the file into <see cref="FileDataTable"/>s, perhaps only the rows needed to infer the column
    /// types; commands load the rest and query the tables in memory.
    /// </summary>
    public abstract class FileDataSourceConnection : GCConnectionBase
    {
        private const int DefaultSchemaInferPolicy = 3;

        protected ConnectionState _state = ConnectionState.Closed;
        private ILoadSource _sourceLoader;

        protected FileDataSourceConnection(ILogger logger) : base(logger)
        {
        }

        protected FileDataSourceConnection(string connectionString, ILogger logger) : base(connectionString, logger)
        {
        }

        /// <summary>
        /// Results of a file source are cached per query.
        /// </summary>
        public override CachePolicy CachePolicy => CachePolicy.CacheQueryResult;

        /// <summary>
        /// How many records are read to infer the column types ("SIP" or "SchemaInferPolicy");
        /// zero or less reads all of them.
        /// </summary>
        public int SchemaInferPolicy { get; private set; } = DefaultSchemaInferPolicy;

        /// <summary>
        /// The tables read at open.
        /// </summary>
        public List<FileDataTable> FileDataCache { get; protected internal set; }

        /// <summary>
        /// The loader that reads the source the connection string names.
        /// </summary>
        protected ILoadSource SourceLoader
        {
            get
            {
                if (_sourceLoader == null)
                {
                    _sourceLoader = SourceLoaderProvider.GetLoader(ConnectionString);
                    if (_sourceLoader == null)
                    {
                        throw new GcException(GcErrorCode.LoaderTypeNotSupported);
                    }
                }
                return _sourceLoader;
            }
        }

        /// <summary>
        /// What the loader tells of the source (its address).
        /// </summary>
        protected string SourceDescription => SourceLoader.GetDescription(ConnectionString);

        public override string Database => string.Empty;

        public override string DataSource => SourceDescription;

        public override string ServerVersion => string.Empty;

        public override ConnectionState State => _state;

        protected override void ParseConnectionString()
        {
            base.ParseConnectionString();
            _sourceLoader = null;
            FileDataCache = null;

            var sip = ConnectionStringBuilder.GetItem("SIP");
            if (string.IsNullOrEmpty(sip))
            {
                sip = ConnectionStringBuilder.GetItem("SchemaInferPolicy");
            }
            SchemaInferPolicy = int.TryParse(sip, out var value) ? value : DefaultSchemaInferPolicy;

            ParseExtraPropertiesFromConnectionString();
        }

        /// <summary>
        /// Reads the provider's own settings from the connection string.
        /// </summary>
        protected abstract void ParseExtraPropertiesFromConnectionString();

        /// <summary>
        /// Reads the file into tables at open.
        /// </summary>
        protected abstract List<FileDataTable> OpenReadFileDataTable();

        /// <summary>
        /// The provider's column schema, with its own fields, of one column of a schema definition.
        /// </summary>
        protected virtual ColumnSchema GetColumnSchemaWithSpecificValue(JObject jObject) => new ColumnSchema();

        /// <summary>
        /// The columns of the user's schema definition ("SchemaDefinition"): a list of columns, or
        /// tables each holding "columns".
        /// </summary>
        protected IEnumerable<ColumnSchema> LoadColumnSchemas()
        {
            var root = JToken.Parse(UserSchemaDefinition);
            var columns = root is JArray array
                ? array.OfType<JObject>()
                : root.SelectTokens("$..columns[*]").OfType<JObject>();

            foreach (var column in columns)
            {
                var schema = GetColumnSchemaWithSpecificValue(column);
                schema.ColumnName = column.GetValue("ColumnName", StringComparison.OrdinalIgnoreCase)?.Value<string>();
                var dataType = column.GetValue("DataType", StringComparison.OrdinalIgnoreCase)?.Value<string>();
                schema.DataType = string.IsNullOrEmpty(dataType) ? typeof(string) : Type.GetType(dataType) ?? typeof(string);
                schema.AllowNull = column.GetValue("AllowNull", StringComparison.OrdinalIgnoreCase)?.Value<bool?>() ?? true;
                yield return schema;
            }
        }

        public override void Open()
        {
            if (_state == ConnectionState.Open)
            {
                return;
            }

            var key = Key + "::Property=FileDataCache";
            FileDataCache = GetCache(key) as List<FileDataTable>;
            if (FileDataCache == null)
            {
                FileDataCache = OpenReadFileDataTable();
                SetCache(key, FileDataCache);
            }
            _state = ConnectionState.Open;
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new GcException(GcErrorCode.NotSupported);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new GcException(GcErrorCode.NotSupported);
        }
    }
}
