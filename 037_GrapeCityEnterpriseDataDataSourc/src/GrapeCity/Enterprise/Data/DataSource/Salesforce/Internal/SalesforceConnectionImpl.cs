/*
 * Holds Salesforce connection settings and a lazily filled schema cache for the provider. Parsing
 * the connection string reads the security token and login URL and clears any cached server
 * session. ServerAccessInfo then logs in on first use, with the password followed by the token.
 * Open and Close only change a state flag. The schema cache first holds only object names, each
 * mapped case-insensitively to null. GetSObjectDefintion fetches full definitions just for names
 * still null. Column and foreign-key schema read definitions through it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    public class SalesforceConnectionImpl : GCConnectionBase<SalesforceConnectionImpl>
    {
        private const string ObjectsEndPoint = "sobjects";

        private System.Data.ConnectionState _connectionState;

        private ServerAccessInfo _serverAccessInfo;

        /// <summary>
        /// One HttpClient is created per connection and handed to every command it creates.
        /// </summary>
        internal System.Net.Http.HttpClient Client { get; private set; } = new System.Net.Http.HttpClient();

        public SalesforceConnectionImpl():base()
        {
        }

        public SalesforceConnectionImpl(string connectionString):base(connectionString)
        {
        }

        protected override void ParseConnectionString()
        {
            base.ParseConnectionString();
            SecurityToken = ConnectionStringBuilder.GetItem("Security Token");
            LoginUrl = ConnectionStringBuilder.GetItem("Login URL");
            // Clearing the cached session forces a fresh login with the new settings on the next
            // ServerAccessInfo read.
            _serverAccessInfo = null;
        }

        public override CachePolicy CachePolicy => CachePolicy.CacheQueryResult;

        public string SecurityToken { get; private set; }

        /// <summary>
        /// The address logins go to; the public login address when not given.
        /// </summary>
        public string LoginUrl { get; private set; }

        public override string Database => string.Empty;

        public override string DataSource => "GC Ado provider for Salesforce";

        public override string ServerVersion => "1.0.0.0";

        public override ConnectionState State => _connectionState;

        private string SalesforceConnectPassword
        {
            get
            {
                // The security token is appended to the password, e.g. "pass" and "TOKEN" give
                // "passTOKEN".
                return Password + SecurityToken;
            }
        }

        internal ServerAccessInfo ServerAccessInfo
        {
            get
            {
                if (_serverAccessInfo == null)
                {
                    // The login runs on the first read and its result is reused until the
                    // connection string is parsed again.
                    _serverAccessInfo = SalesforceSoapVisitor.GetServerAccessInfo(User, SalesforceConnectPassword, LoginUrl);
                }
                return _serverAccessInfo;
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new GcException(GcErrorCode.NotSupport);
        }

        public override void Close()
        {
            _connectionState = ConnectionState.Closed;
        }

        public override void Open()
        {
            _connectionState = ConnectionState.Open;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new GcException(GcErrorCode.NotSupport);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SalesforceCommandImpl(this, string.Empty);
        }

        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            DataTable schema = base.GetTablesSchema(restrictionValues);
            (SchemaDefinitions as SalesforceSet).SObjects.Keys.Where(n => restrictionValues == null || restrictionValues.Contains(n.ToLower())).ToList().ForEach(n =>
            {
                DataRow row = schema.NewRow();
                row["TableName"] = n;
                schema.Rows.Add(row);
            });

            return schema;
        }

        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            DataTable columnsSchema = base.GetColumnsSchema(restrictionValues);
            columnsSchema.Columns.Add(new DataColumn("Size", typeof(int)));

            // Each column of each requested object becomes one row, with its Size taken from the
            // column size.
            foreach (var tableSchema in GetSObjectDefintion(restrictionValues))
            {
                foreach (var col in tableSchema.Columns)
                {
                    var row = columnsSchema.NewRow();
                    columnsSchema.Rows.Add(row);
                    row["ColumnName"] = col.ColumnName;
                    row["TableName"] = tableSchema.SObjectName;
                    row["Size"] = col.ColumnSize;
                    row["DataType"] = col.DataType;
                }
            }

            return columnsSchema;
        }

        protected override DataTable GetForeignKeySchema(string[] restrictionValues)
        {
            var dataTable = new DataTable("foreignkeys");
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("Column", typeof(string));
            dataTable.Columns.Add("ReferencedSchema", typeof(string));
            dataTable.Columns.Add("ReferencedTable", typeof(string));
            dataTable.Columns.Add("ReferencedColumn", typeof(string));

            foreach (var tableSchema in GetSObjectDefintion(restrictionValues))
            {
                // Only columns with at least one reference target and a relationship name qualify.
                // The first target is used as the referenced table, with Id as the referenced
                // column and blank schemas.
                foreach (var referCol in tableSchema.Columns.Where(s => s.ReferenceTo != null && s.ReferenceTo.Any() && !string.IsNullOrEmpty(s.RelationshipName)))
                {
                    dataTable.Rows.Add(
                        string.Empty,
                        tableSchema.SObjectName,
                        referCol.ColumnName,
                        string.Empty,
                        referCol.ReferenceTo.First(),
                        "Id"
                        );
                }
            }
            return dataTable;
        }

        protected override object LoadSchemaDefinitionsObject()
        {
            var allTableNames = SalesforceSoapVisitor.GetAllTableNames(ServerAccessInfo);
            // Only names are fetched here; a null value marks an object whose definition has not
            // been loaded yet.
            return new SalesforceSet()
            {
                SObjects = allTableNames.ToDictionary(s => s, v => (SalesforceSObject)null, StringComparer.InvariantCultureIgnoreCase)
            };
        }

        internal IEnumerable<SalesforceSObject> GetSObjectDefintion(IEnumerable<string> restrictionValues)
        {
            var salesforceSet = SchemaDefinitions as SalesforceSet;
            // A null restriction means every known object. A name missing from the dictionary
            // makes the indexer throw KeyNotFoundException. The returned sequence is lazy and
            // reads the cache when it is enumerated.
            var allTables = restrictionValues ?? salesforceSet.SObjects.Keys;
            foreach (var sobject in SalesforceSoapVisitor.GetSObjectDefintion(allTables.Where(s => salesforceSet.SObjects[s] == null), ServerAccessInfo))
            {
                // The name returned by the service is the key; because keys ignore case, it
                // replaces the null entry even if its casing differs from the requested name.
                salesforceSet.SObjects[sobject.SObjectName] = sobject; // add to cache
            }
            return allTables.Select(s => salesforceSet.SObjects[s]);
        }

        internal SalesforceSObject GetSObjectDefintion(string tableName)
        {
            // The existence check comes first so an unknown table gives TableNotExist with the
            // table name instead of a dictionary lookup failure.
            if (!((SchemaDefinitions as SalesforceSet).SObjects.ContainsKey(tableName)))
            {
                throw new GcException(GcErrorCode.TableNotExist).AddInfo("TargetTableName", tableName);
            }
            return GetSObjectDefintion(new[] { tableName }).First();
        }
    }

}
