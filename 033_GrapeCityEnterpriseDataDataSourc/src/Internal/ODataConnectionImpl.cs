/*
 * Holds the OData service settings parsed from the connection string, and the service metadata
 * that backs both command creation and schema queries. ParseConnectionString reads Url and
 * ExpandComplexType (default true) and obtains a network loader. Open reads SchemaSet, which
 * downloads the metadata XML once, parses it into an ODataSchemaSet and caches it. A failing or
 * unparsable service therefore fails at Open. Changing the connection string clears that cache and
 * sets the state to Closed. Commands can only be created while open, and each gets the cached
 * schema set. The tables, columns and foreign key schema tables are all built from it.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml;

#nullable disable
namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    /// <summary>
    /// Implements ODataConnectionImpl class.
    /// </summary>
    public class ODataConnectionImpl : GCConnectionBase<ODataConnectionImpl>
    {
        #region fields
        /// <summary>
        /// Taken from the Url connection-string item; it is reported as DataSource and used to
        /// build both the metadata URL and the query URLs.
        /// </summary>
        internal string BaseUrl { get; private set; }

        internal bool ExpandComplexType { get; private set; }

        internal NetSourceLoader SourceLoader {get; private set; }

        private ConnectionState _state;
        private ODataSchemaSet _schemaSet;
        /// <summary>
        /// Guards the one-time metadata load in SchemaSet, so concurrent first callers do not each
        /// fetch it.
        /// </summary>
        private object _schemaLock = new object();
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ODataConnectionImpl"/> class.
        /// </summary>
        public ODataConnectionImpl()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ODataConnectionImpl"/> class.
        /// </summary>
        /// <param name="connectionString"></param>
        public ODataConnectionImpl(string connectionString) : base(connectionString)
        {
            // The overridden setter below also sets the state to Closed and clears the cached
            // schema set.
            ConnectionString = connectionString;
        }
        #endregion

        #region overrides
        /// <inheritdoc/>
        public override CachePolicy CachePolicy => CachePolicy.CacheQueryResult;

        /// <inheritdoc/>
        public override ConnectionState State => _state;

        /// <inheritdoc/>
        public override string Database => string.Empty;

        /// <inheritdoc/>
        public override string DataSource => BaseUrl;

        /// <inheritdoc/>
        public override string ServerVersion => string.Empty;
        #endregion

        #region methods
        /// <inheritdoc/>
        public override void ChangeDatabase(string databaseName)
        {
            throw new GcException(GcErrorCode.OperationNotSupportedException);
        }

        /// <inheritdoc/>
        public override void Close()
        {
            // Only the state changes and the cached schema set is kept, so reopening does not
            // refetch metadata unless the connection string has changed.
            _state = ConnectionState.Closed;
        }

        /// <inheritdoc/>
        public override void Open()
        {
            try
            {
                // Reading SchemaSet triggers the metadata download on first use; the state becomes
                // Open only if that succeeds.
                var schema = this.SchemaSet;
                _state = ConnectionState.Open;
            }
            catch (GcException)
            {
                // A GcException passes through as is; any other failure is wrapped in
                // InvalidOperationException with its message prefixed.
                throw;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Open connection failed. " + e.Message, e);
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Fetches the service metadata document and parses it. HttpRequestException, and any
        /// non-GcException raised while loading or parsing the XML, are wrapped as
        /// RemoteFileAccessError.
        /// </summary>
        private ODataSchemaSet LoadTableSchema()
        {
            string responseBody = null;
            try
            {
                using (var stream = SourceLoader.LoadTargetURLWithConnectionStringConfig(this.ConnectionString, null, ODataRequestBuilder.BuildGetSchemaString(this.BaseUrl)))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        responseBody = reader.ReadToEnd();
                    }
                }
            }
            catch (HttpRequestException httpEx)
            {
                throw new GcException(GcErrorCode.RemoteFileAccessError, httpEx);
            }

            // Create new XML document
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading the document does not fetch external resources it
                // references, such as a DTD.
                doc.XmlResolver = null;
                doc.LoadXml(responseBody);

                var parser = new ODataSchemaParser();
                var schemaSet = parser.Parse(doc);

                this.Logger?.Debug("Whole schema table loaded from remote endpoint.");

                return schemaSet;
            }
            catch (GcException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new GcException(GcErrorCode.RemoteFileAccessError, e);
            }
        }

        /// <inheritdoc/>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new GcException(GcErrorCode.OperationNotSupportedException);
        }

        /// <inheritdoc/>

        protected override DbCommand CreateDbCommand()
        {
            // Commands need the schema set, so a connection that is not open is rejected with
            // ConnectionClosed.
            if (ConnectionState.Open != _state)
            {
                throw new GcException(GcErrorCode.ConnectionClosed);
            }

            return new ODataCommandImpl(this, SchemaSet);
        }
        #endregion

        /// <inheritdoc/>
        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                // A new string invalidates the previous open state and the cached metadata, so the
                // next Open reloads from the new URL.
                base.ConnectionString = value;
                _state = ConnectionState.Closed;
                _schemaSet = null;
            }
        }

        protected override void ParseConnectionString()
        {
            this.BaseUrl = this.ConnectionStringBuilder.GetItem("Url");
            
            // For example, ExpandComplexType=false gives false, while a missing or unparsable
            // value such as "yes" gives true.
            this.ExpandComplexType = bool.TryParse(this.ConnectionStringBuilder.GetItem("ExpandComplexType"), out var flag) ? flag : true;
            this.SourceLoader = SourceLoaderProvider.GetLoader("URI=http://;" + this.ConnectionString) as NetSourceLoader ?? throw new GcException(GcErrorCode.LoaderTypeNotSupported);
            base.ParseConnectionString();
        }

        protected ODataSchemaSet SchemaSet
        {
            get
            {
                // The unlocked check skips the lock once the metadata is loaded. The check inside
                // the lock stops a thread that waited on the lock from loading the metadata again.
                if (_schemaSet == null)
                {
                    lock (_schemaLock)
                    {
                        if (_schemaSet == null)
                        {
                            _schemaSet = LoadTableSchema();
                        }
                    }
                }

                return _schemaSet;
            }
        }

        /// <inheritdoc/>
        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            // The result has one row per entity set name, filtered by the first restriction value.
            DataTable target = new DataTable("Tables");
            target.Columns.Add("TableName", typeof(string));

            var filtered = GetFilteredTables(restrictionValues);

            foreach (var table in filtered)
            {
                target.Rows.Add(new object[] {table.EntitySetName});
            }

            return target;
        }

        /// <inheritdoc/>
        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            DataTable target = new DataTable("Columns");
            target.Columns.Add("ColumnName", typeof(string));
            target.Columns.Add("DataType", typeof(Type));
            target.Columns.Add("FieldType", typeof(string));
            target.Columns.Add("AllowDBNull", typeof(bool));
            target.Columns.Add("TableName", typeof(string));

            // Tables without a column list are skipped.
            var filteredTables = GetFilteredTables(restrictionValues).Where(s => s.Columns != null);
            foreach (var table in filteredTables)
            {
                foreach (var column in table.Columns)
                {
                    if (column.ComplexType == null || !ExpandComplexType) // complex类型仍旧作为一个JSON字符串展示
                    {
                        // Collection, complex and enum columns are reported as string; every other
                        // column keeps its own DataType, which may be null, giving a null type
                        // name.
                        var type = column.IsCollection ? typeof(string) : column.ComplexType != null ? typeof(string) : column.EnumType != null ? typeof(string) : column.DataType;
                        var typeName = type?.ToString();

                        target.Rows.Add(new object[] {column.ColumnName, type, typeName, column.AllowNull, table.EntitySetName});
                    }
                    else
                    {
                        // Each field of an expanded complex column becomes its own row named
                        // TypeName_field, with the parent column's nullability. For example, type
                        // Address with field City gives Address_City.
                        foreach (var field in column.ComplexType.Fields)
                        {
                            var name = column.ComplexType.TypeName + "_" + field.Key;
                            target.Rows.Add(new object[] { name , field.Value, field.Value.ToString(), column.AllowNull, table.EntitySetName });
                        }
                    }
                }
            }
            return target;
        }

        /// <inheritdoc/>
        protected override DataTable GetForeignKeySchema(string[] restrictionValues)
        {
            DataTable target = new DataTable("foreignkeys");
            target.Columns.Add("Schema", typeof(string));
            target.Columns.Add("Table", typeof(string));
            target.Columns.Add("Column", typeof(string));
            target.Columns.Add("ReferencedSchema", typeof(string));
            target.Columns.Add("ReferencedTable", typeof(string));
            target.Columns.Add("ReferencedColumn", typeof(string));

            // Every reference relation becomes one row with empty schema columns;
            // restrictionValues is not applied here.
            foreach (var reference in SchemaSet.ReferenceRelations)
            {
                target.Rows.Add(new object[]{"", reference.TableName, reference.ColumnName, "", reference.ReferencedTableName, reference.ReferencedColumnName});
            }

            return target;
        }

        private IEnumerable<ODataTable> GetFilteredTables(string[] restrictionValues)
        {
            // Only the first restriction value is used, and it is matched case-insensitively
            // against entity set names. A null array, an empty array or an empty first value
            // returns all tables.
            var restrict = restrictionValues?.FirstOrDefault();
            return SchemaSet.Tables.Where(s => string.IsNullOrEmpty(restrict) || string.Equals(s.EntitySetName, restrict, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
