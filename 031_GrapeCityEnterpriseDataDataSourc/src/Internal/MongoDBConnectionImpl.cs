using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.DataType;
using global::MongoDB.Bson;
using global::MongoDB.Driver;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    /// <summary>
    /// Connection to one MongoDB database. The connection string holds the server address as a
    /// MongoDB URL ("Url"), the database ("Database", else the one the URL names) and an optional
    /// cursor batch size ("BatchSize"). Collections are the tables; their columns are inferred from
    /// sampled documents, nested documents flattened ("a_b") and arrays offered as sub tables.
    /// </summary>
    public class MongoDBConnectionImpl : GCConnectionBase<MongoDBConnectionImpl>
    {
        /// <summary>
        /// How many documents of a collection are read to infer its columns.
        /// </summary>
        private const int SchemaSampleSize = 100;

        internal MongoClient _client;
        internal IMongoDatabase _database;

        private ConnectionState _state = ConnectionState.Closed;
        private MongoUrl _url;
        private string _databaseName;
        private List<string> _collectionNames;

        public MongoDBConnectionImpl()
        {
        }

        public MongoDBConnectionImpl(string connectionString) : base(connectionString)
        {
        }

        public override CachePolicy CachePolicy => CachePolicy.CacheQueryResult;

        /// <summary>
        /// Documents per cursor batch; null leaves it to the server.
        /// </summary>
        public int? BatchSize { get; private set; }

        /// <summary>
        /// The collections of the database, read when the connection opens.
        /// </summary>
        public IEnumerable<string> CollectionNames => _collectionNames ?? Enumerable.Empty<string>();

        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                base.ConnectionString = value;
                _state = ConnectionState.Closed;
            }
        }

        public override string Database => _databaseName;

        public override string DataSource => _url == null ? string.Empty : string.Join(",", _url.Servers.Select(s => s.ToString()));

        public override string ServerVersion => _database?.GetServerVersion().ToString();

        public override ConnectionState State => _state;

        protected override void ParseConnectionString()
        {
            base.ParseConnectionString();
            try
            {
                _url = new MongoUrl(ConnectionStringBuilder.GetItem("Url"));
            }
            catch (MongoConfigurationException ex)
            {
                throw new GcException(GcErrorCode.ConnectionStringInvalid, ex);
            }
            _databaseName = ConnectionStringBuilder.GetItem("Database");
            if (string.IsNullOrEmpty(_databaseName))
            {
                _databaseName = _url.DatabaseName;
            }
            BatchSize = int.TryParse(ConnectionStringBuilder.GetItem("BatchSize"), out var batchSize) ? batchSize : null;
        }

        public override void Open()
        {
            if (string.IsNullOrEmpty(_databaseName))
            {
                throw new GcException(GcErrorCode.ConnectionStringInvalid);
            }
            _client = new MongoClient(_url);
            _database = _client.GetDatabase(_databaseName);
            _collectionNames = _database.ListCollectionNames().ToList();
            _state = ConnectionState.Open;
        }

        public override void Close()
        {
            _client = null;
            _database = null;
            _collectionNames = null;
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

        protected override DbCommand CreateDbCommand()
        {
            if (_state != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.CommandWithClosedConnection);
            }
            return new MongoDBCommandImpl(this);
        }

        /// <summary>
        /// The collections; restriction values (lower-cased by the base) name the ones wanted.
        /// </summary>
        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            var result = base.GetTablesSchema(restrictionValues);
            foreach (var name in GetCollections(restrictionValues))
            {
                result.Rows.Add(name);
            }
            return result;
        }

        /// <summary>
        /// Columns of the restricted collections: ColumnName, TableName, DataType, Path (the
        /// comma-joined path of the parent document; of the array itself for a sub table) and IsSubTable.
        /// </summary>
        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            var result = CreateColumnsTable("Columns");
            foreach (var collection in GetCollections(restrictionValues))
            {
                var documents = SampleDocuments(collection).Cast<BsonValue>();
                AddInferredColumns(result, collection, documents);
            }
            return result;
        }

        /// <summary>
        /// Columns of the sub table that the array at restriction [1] (a comma-joined path) of
        /// collection [0] forms: the parent's id, the element's index, and the element's own columns.
        /// </summary>
        protected override DataTable GetSubTableSchema(string[] restrictionValues)
        {
            if (restrictionValues == null || restrictionValues.Length < 2)
            {
                throw new GcException(GcErrorCode.InvalidRestrictionValues);
            }

            var collection = GetCollections(new[] { restrictionValues[0] }).FirstOrDefault()
                ?? throw new GcException(GcErrorCode.TableDoesNotExist).AddInfo("TableName", restrictionValues[0]);
            var path = restrictionValues[1].Split(',');
            var tableName = collection + "." + string.Join(".", path);

            var result = CreateColumnsTable("Columns");
            result.Rows.Add(MongoDBConstants.ParentIdColumnName, tableName, typeof(string), string.Empty, false);
            result.Rows.Add(MongoDBConstants.IndexColumnName, tableName, typeof(long), string.Empty, false);

            var elements = SampleDocuments(collection)
                .Select(d => GetValue(d, path))
                .OfType<BsonArray>()
                .SelectMany(a => a);
            AddInferredColumns(result, tableName, elements);
            return result;
        }

        private IEnumerable<string> GetCollections(string[] restrictionValues)
        {
            var wanted = restrictionValues?.Where(v => !string.IsNullOrEmpty(v)).ToList();
            return CollectionNames.Where(c => wanted == null || wanted.Count == 0 || wanted.Contains(c, StringComparer.OrdinalIgnoreCase));
        }

        private IEnumerable<BsonDocument> SampleDocuments(string collection)
        {
            return _database.GetCollection<BsonDocument>(collection).Find(FilterDefinition<BsonDocument>.Empty).Limit(SchemaSampleSize).ToList();
        }

        /// <summary>
        /// The value at a field path; names are matched ignoring case, as schema restrictions come
        /// lower-cased.
        /// </summary>
        private static BsonValue GetValue(BsonDocument document, IEnumerable<string> path)
        {
            BsonValue value = document;
            foreach (var segment in path)
            {
                value = (value as BsonDocument)?.Elements.FirstOrDefault(e => string.Equals(e.Name, segment, StringComparison.OrdinalIgnoreCase)).Value;
                if (value == null)
                {
                    return null;
                }
            }
            return value;
        }

        private static DataTable CreateColumnsTable(string name)
        {
            var table = new DataTable(name);
            table.Columns.Add("ColumnName", typeof(string));
            table.Columns.Add("TableName", typeof(string));
            table.Columns.Add("DataType", typeof(Type));
            table.Columns.Add("Path", typeof(string));
            table.Columns.Add("IsSubTable", typeof(bool));
            return table;
        }

        /// <summary>
        /// Flattens every sampled value and merges the columns seen, in order of first sight; a
        /// column's type is refined over its non-null values, text when it has none.
        /// </summary>
        private static void AddInferredColumns(DataTable result, string tableName, IEnumerable<BsonValue> values)
        {
            var traverser = new BsonValueTraverser();
            var columns = new List<(string Name, Type Type, string Path, bool IsSubTable)>();
            foreach (var value in values)
            {
                foreach (var column in DataFlattener<BsonValue>.Flatten(value, traverser).Columns)
                {
                    var type = column.IsSubTable ? typeof(string) : MongoDBHelper.BsonValueToNetValue(column.Value)?.GetType();
                    var index = columns.FindIndex(c => string.Equals(c.Name, column.Name, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        columns.Add((column.Name, type, string.Join(",", column.Path), column.IsSubTable));
                    }
                    else if (type != null)
                    {
                        var known = columns[index];
                        columns[index] = (known.Name, known.Type == null ? type : DataTypeInfer.Refine(known.Type, type), known.Path, known.IsSubTable);
                    }
                }
            }

            foreach (var column in columns)
            {
                result.Rows.Add(column.Name, tableName, column.Type ?? typeof(string), column.Path, column.IsSubTable);
            }
        }
    }
}
