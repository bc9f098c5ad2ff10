/*
 * Wraps a provider-specific DbConnection and adds a table-prefix mode, in which schema queries are
 * answered from a JSON table-and-column definition instead of the inner provider. Setting
 * ConnectionString strips the TablePrefix and SchemaDefinition keys and creates or updates the
 * inner connection with what remains. A newly created inner connection is marked for lazy opening:
 * Open itself does nothing, and the first read of InnerConnection opens it. GetSchema either
 * forwards to the inner connection's unified schema or, when a prefix is set, builds and caches
 * the definition once and serves tables and columns from it. TableScopes is derived from that same
 * cached definition, and the ADO.NET members forward to the inner connection.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using static GrapeCity.Data.DataSource.Common.DataType.UserSchema;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;


namespace Belrovan.Data.Extraction.Adapter.Base
{
    public abstract class AdapterConnectionBase<T> : GCConnectionBase<T>, IHavingInnerConnection
    {
        /// <summary>
        /// None means the connection is never opened automatically. Create means it is opened on
        /// the next read of InnerConnection. Open means that open has already happened.
        /// </summary>
        public enum InnterConnectionState { Open, Create, None }

        /// <summary>
        /// 表示实际的Connection
        /// </summary>
        private DbConnection _innerConnection = null;

        /// <summary>
        /// 表和列缓存，键是表名，值是列的list
        /// </summary>
        private List<TableScope> _tableScopes = null;

        /// <summary>
        /// TableSchema和ColumnSchema的定义文件
        /// </summary>
        protected string _tableAndColumnSchemaCacheDefinition = null;

        public InnterConnectionState _currentInnerConnectionState = InnterConnectionState.None;

        /// <summary>
        /// 根据ConnectionString创建内部DbConnection
        /// </summary>
        protected abstract DbConnection CreateInnerConnection(string connectionString);

        /// <summary>
        /// 表示实际的Connection
        /// </summary>
        protected DbConnection InnerConnection
        {
            get
            {
                // In state None the connection is returned as it is, whatever its state. Only
                // Create triggers an open, and only when the connection is not already open.
                if (_currentInnerConnectionState == InnterConnectionState.None)
                    return _innerConnection;
                if (_currentInnerConnectionState == InnterConnectionState.Create && _innerConnection.State != ConnectionState.Open)
                {
                    _innerConnection.Open();
                    // After switching to Open, later reads skip the check, so a connection closed
                    // afterwards through Close is not reopened by this getter.
                    _currentInnerConnectionState = InnterConnectionState.Open;
                }
                return _innerConnection;
            }
            private set
            {
                _innerConnection = value;
            }
        }

        internal DbConnection InnerDbConnection => InnerConnection;

        /// <summary>
        /// Gives AdapterCommandBase access through the interface; reading it can trigger the
        /// deferred open described above.
        /// </summary>
        DbConnection IHavingInnerConnection.InnerConnection => InnerConnection;

        /// <summary>
        /// 连接字符串里带的“内部数据库 局部名”里的“内部数据库”是什么标识符
        /// </summary>
        protected string InnerConnectionSchemaPrefix
        {
            get;
            private set;
        }

        /// <summary>
        /// 从连接字符串里获取SchemaDefinition
        /// </summary>
        protected string InnerConnectionSchemaDefinition
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化AdapterConnectionBase类的新实例。
        /// </summary>
        public AdapterConnectionBase()
        {
            // The connection starts in state None. Later ConnectionString assignments only update
            // its string and leave that state unchanged.
            InnerConnection = CreateInnerConnection(null);
        }

        /// <summary>
        /// 初始化AdapterConnectionBase类的新实例。
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public AdapterConnectionBase(string connectionString) : base(connectionString) { }

        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                base.ConnectionString = value;
                (string surfaceConnectionString, string innerPrefix, string schemaDefinition) = ConvertConnectionString(value);
                // The field is read directly so this assignment does not open the inner connection.
                if (_innerConnection == null)
                {
                    // Only a newly created inner connection is marked Create, so it opens on first
                    // use.
                    InnerConnection = CreateInnerConnection(surfaceConnectionString);
                    _currentInnerConnectionState = InnterConnectionState.Create;
                }
                else
                {
                    _innerConnection.ConnectionString = surfaceConnectionString;
                }
                // These are empty strings, not null, when the keys are absent, because
                // ConvertConnectionString starts both from string.Empty.
                InnerConnectionSchemaPrefix = innerPrefix;
                InnerConnectionSchemaDefinition = schemaDefinition;
            }
        }

        public List<TableScope> TableScopes
        {
            get
            {
                // Without a prefix, LoadTableScopes leaves the field null, so this getter returns
                // null and tries again on each read.
                if (_tableScopes == null)
                    LoadTableScopes();
                return _tableScopes;
            }
            protected set
            {
                // Assignments are ignored once a list exists, so the scopes computed first stay in
                // place.
                if (_tableScopes == null)
                    _tableScopes = value;
            }
        }

        /// <summary>
        /// Opening is deferred to the InnerConnection getter, so this method does nothing.
        /// </summary>
        public override void Open()
        {
        }

        /// <summary>
        /// Copies each matching row's values by position through ItemArray, so target needs columns
        /// compatible with origin's. A null predicate copies every row, and target is filled in
        /// place and returned.
        /// </summary>
        protected DataTable CopyDataTable(DataTable origin, DataTable target, Predicate<DataRow> where)
        {
            foreach (DataRow row in origin.Rows)
            {
                if (where == null || where(row))
                    target.Rows.Add(row.ItemArray);
            }
            return target;
        }

        /// <summary>
        /// 获取指示当前连接结构化信息的 DataTable 对象。
        /// </summary>
        /// <returns></returns>
        public override DataTable GetSchema()
        {
            return GetSchema("tables");
        }

        /// <summary>
        /// 使用指定名称返回数据源的结构化信息。
        /// </summary>
        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        /// <summary>
        /// 使用指定名称和指定的限制值返回数据源的结构化信息。
        /// </summary>
        /// <param name="restrictionValues">
        /// 样例： [Driver]@["GcExcelParser"] [Adapter]@["Adapter.2"] [databaseName]@["Adapter.2"] [tableName]@[null]
        /// </param>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // Null means no restriction. Otherwise exactly four values are required: index 2
            // filters table names and index 3 filters column names, both case-insensitively.
            if (restrictionValues != null && restrictionValues.Length != 4)
            {
                throw new GcException(GcErrorCode.InvalidSchemaRestrictionValue).AddInfo("RestrictionValues", restrictionValues);
            }

            // Without a TablePrefix in the connection string, every collection comes from the
            // inner connection's unified schema.
            if (string.IsNullOrEmpty(this.InnerConnectionSchemaPrefix))
            {
                return GetInnertUnifiedSchema(collectionName, restrictionValues);
            }
            else
            {
                if (_tableAndColumnSchemaCacheDefinition == null)
                {
                    // A SchemaDefinition given in the connection string takes precedence and is
                    // used verbatim as the cached JSON.
                    if (!string.IsNullOrEmpty(this.InnerConnectionSchemaDefinition))
                    {
                        _tableAndColumnSchemaCacheDefinition = InnerConnectionSchemaDefinition;
                    }
                    else
                    {
                        {//加载表和列的Schema定义文件
                            // Otherwise the definition is built from the inner connection's
                            // columns schema, restricted to the local storage schema name derived
                            // from the prefix.
                            string sqlitePrefixName = DataExtractorBase.GetActualLocalStorageSchemaName(this.InnerConnectionSchemaPrefix);

                            DataTable parentTable = GetInnertUnifiedSchema("columns", new string[] { null, sqlitePrefixName, null, null });

                            SchemaDefinition schemaDefunition = new SchemaDefinition();

                            //一次循环就能遍历出里面所有表和列
                            for (int i = 0; i < parentTable.Rows.Count; i++)
                            {
                                var tableName = parentTable.Rows[i]["TableName"].ToString();
                                TableShemaDefination tableShemaDefination = schemaDefunition.Tables.SingleOrDefault(r => r.NewTableName == tableName);
                                if (tableShemaDefination == null)
                                {
                                    tableShemaDefination = new TableShemaDefination();
                                    tableShemaDefination.NewTableName = tableName;
                                    tableShemaDefination.Columns.Add(new ColumnSchemaDefinition
                                    {
                                        NewColumnName = parentTable.Rows[i]["ColumnName"].ToString(),
                                        ExtensionType = parentTable.Rows[i]["DataType"] as Type
                                    });
                                    schemaDefunition.Tables.Add(tableShemaDefination);
                                }
                                else
                                {
                                    tableShemaDefination.Columns.Add(new ColumnSchemaDefinition
                                    {
                                        NewColumnName = parentTable.Rows[i]["ColumnName"].ToString(),
                                        ExtensionType = parentTable.Rows[i]["DataType"] as Type
                                    });
                                }
                            }

                            try
                            {
                                this._tableAndColumnSchemaCacheDefinition = JsonConvert.SerializeObject(schemaDefunition);
                            }
                            catch
                            {
                                throw new InvalidOperationException("SchemaDefinition of table is invalid");
                            }

                        }
                    }
                }

                {
                    SchemaDefinition _schemaDefinition;
                    try
                    {
                        // The cached JSON is deserialized on every call, so a malformed definition
                        // taken from the connection string surfaces here as
                        // InvalidOperationException.
                        _schemaDefinition = JsonConvert.DeserializeObject<SchemaDefinition>(_tableAndColumnSchemaCacheDefinition);
                    }
                    catch
                    {
                        throw new InvalidOperationException("SchemaDefinitionJson is invalid");
                    }

                    DataTable dataTable = null;
                    switch (collectionName.ToLower())
                    {
                        case "tables":
                            dataTable = SchemaUnifierBase.CreateEmptySchema("tables");
                            foreach (var table in _schemaDefinition.Tables)
                            {
                                // With a table-name restriction, only the name that matches
                                // ignoring case is added. Each row is an empty first column
                                // followed by the table name.
                                if (restrictionValues != null && restrictionValues[2] != null)
                                {
                                    if (table.NewTableName.ToUpper() == restrictionValues[2].ToUpper())
                                    {
                                        dataTable.Rows.Add("", table.NewTableName ?? "");
                                    }
                                    continue;
                                }

                                dataTable.Rows.Add("", table.NewTableName ?? "");
                            }
                            break;
                        case "columns":
                            dataTable = SchemaUnifierBase.CreateEmptySchema("columns");
                            foreach (var table in _schemaDefinition.Tables)
                            {
                                if (restrictionValues != null && restrictionValues[2] != null)
                                {
                                    if (table.NewTableName.ToUpper() != restrictionValues[2].ToUpper())
                                    {
                                        continue;
                                    }
                                }
                                foreach (var column in table.Columns)
                                {
                                    if (restrictionValues != null && restrictionValues[3] != null)
                                    {
                                        if (column.NewColumnName.ToUpper() != restrictionValues[3].ToUpper())
                                        {
                                            continue;
                                        }
                                    }

                                    // An explicit ExtensionType takes precedence; otherwise the
                                    // type comes from the column's own data type conversion.
                                    Type type = column.ExtensionType ?? column.GetDataType().convertedType;
                                    if (column.DataType == Enum.GetName(typeof(LogicalDataType), LogicalDataType.Date))
                                    {
                                        // Logical Date columns also carry the text Date in the
                                        // seventh column, which other columns leave null.
                                        dataTable.Rows.Add(column.NewColumnName ?? "", type, "", table.NewTableName ?? "", null, null, "Date", null);//fix bug: Date was being converted to System.DateTime, that's not what we want
                                    }
                                    else
                                    {
                                        dataTable.Rows.Add(column.NewColumnName ?? "", type, "",
                                                            table.NewTableName ?? "", null, null, null, null);
                                    }
                                }
                            }
                            break;
                        default:
                            // Any other collection name, views included, yields an empty
                            // views-shaped table.
                            dataTable = SchemaUnifierBase.CreateEmptySchema("views");
                            break;
                    }
                    return dataTable;
                }
            }
        }

        protected virtual DataTable GetInnertUnifiedSchema(string collectionName, string[] restrictionValues)
        {
            // The inner connection must implement IGetUnifiedSchema. Reading InnerConnection here
            // can open it.
            return ((IGetUnifiedSchema)(this.InnerConnection)).GetSchema(collectionName, restrictionValues);
        }

        protected virtual (string ConnectionString, string InnerConnectionSchemaPrefix, string InnerConnectionSchemaDefinition) ConvertConnectionString(string surfaceConnectionString)
        {
            var dbConnStrBuilder = new DbConnectionStringBuilder();

            string innerConnectionSchemaPrefix = string.Empty;
            string innerConnectionSchemaDefinition = string.Empty;

            // For example, Data Source=x;TablePrefix=p;SchemaDefinition=d yields the string
            // without those two keys, prefix p and definition d. Both keys are removed before the
            // remainder is rebuilt, so the inner provider never receives them.
            dbConnStrBuilder.ConnectionString = surfaceConnectionString;

            if (dbConnStrBuilder.TryGetValue("SchemaDefinition", out object schemaDefinitionObj))
            {
                dbConnStrBuilder.Remove("SchemaDefinition");
                innerConnectionSchemaDefinition = schemaDefinitionObj.ToString();

                this.Logger?.Debug($"SchemaDefinition config extracted from connection string. Value={schemaDefinitionObj}");
            }

            if (dbConnStrBuilder.TryGetValue("TablePrefix", out object connString_InnerConnectionTokenPrefix))
            {
                dbConnStrBuilder.Remove("TablePrefix");
                innerConnectionSchemaPrefix = connString_InnerConnectionTokenPrefix.ToString();

                this.Logger?.Debug($"TablePrefix config extracted from connection string. Value={innerConnectionSchemaPrefix}");
            }

            return (dbConnStrBuilder.ToString(), innerConnectionSchemaPrefix, innerConnectionSchemaDefinition);
        }

        public override CachePolicy CachePolicy
        {
            get => default;
        }

        public override string Database
        {
            get
            {
                return InnerConnection.Database;
            }
        }

        /// <summary>
        /// 获取主机连接到的数据库实例的名称或网络地址。
        /// </summary>
        public override string DataSource
        {
            get
            {
                return InnerConnection.DataSource;
            }
        }

        /// <summary>
        /// 取得当前连接使用的数据库的版本
        /// </summary>
        public override string ServerVersion
        {
            get
            {
                return InnerConnection.ServerVersion;
            }
        }

        /// <summary>
        /// 获取当前连接的状态
        /// </summary>
        public override ConnectionState State
        {
            get
            {
                // State, Database, DataSource and ServerVersion all read InnerConnection, so
                // querying them can trigger the deferred open.
                return InnerConnection.State;
            }
        }

        /// <summary>
        /// 更改当前数据库。
        /// </summary>
        /// <param name="databaseName">要使用的数据库的名称。</param>
        public override void ChangeDatabase(string databaseName)
        {
            InnerConnection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// 关闭与数据库的连接。
        /// </summary>
        public override void Close()
        {
            InnerConnection.Close();
        }

        /// <summary>
        /// 当在派生类中重写时，将释放由 <see cref="T:System.Data.Common.DbConnection"/> 占用的非托管
        /// 资源，还可以另外再释放托管资源。
        /// </summary>
        /// <param name="disposing"><para>如果为 true，则表示从应用程序代码调用或引用你的资源的其他对象；</para>
        /// <para>如果为 false，则表示通过析构函数(如果有析构函数)调用。</para></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Failures while disposing the inner connection are swallowed so that base.Dispose
                // still runs. The field is read directly so disposal never opens the connection.
                this._innerConnection?.Dispose();
            }
            catch { }

            base.Dispose(disposing);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return this.InnerConnection.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// 每次返回一个Connection的时候，会使用最新的表信息更新列信息
        /// </summary>
        private void LoadTableScopes()
        {
            // Without a prefix there is no definition to read, so the scopes stay null.
            if (string.IsNullOrEmpty(this.InnerConnectionSchemaPrefix))
            {
                return;
            }

            if (_tableAndColumnSchemaCacheDefinition == null)
            {
                // Called only for its side effect of filling _tableAndColumnSchemaCacheDefinition;
                // the returned table is discarded.
                this.GetSchema("tables");
            }

            SchemaDefinition schemaDefunition;
            try
            {
                schemaDefunition = JsonConvert.DeserializeObject<SchemaDefinition>(_tableAndColumnSchemaCacheDefinition);
            }
            catch
            {
                throw new InvalidOperationException("SchemaDefinitionJson is invalid");
            }

            List<TableScope> tableScopes = new List<TableScope>();
            foreach (var table in schemaDefunition.Tables)
            {
                TableScope tableScope = new TableScope();
                // Each scope pairs the local storage schema name with the table name and lists the
                // column names in the order the definition gives them.
                tableScope.TableIdentifier = (DataExtractorBase.GetActualLocalStorageSchemaName(this.InnerConnectionSchemaPrefix), table.NewTableName);
                tableScope.ColumnIdentifiers = new List<string>();
                foreach (var column in table.Columns)
                {
                    tableScope.ColumnIdentifiers.Add(column.NewColumnName);
                }

                tableScopes.Add(tableScope);
            }
            // Goes through the set-once setter, so the list is stored only while _tableScopes is
            // still null.
            this.TableScopes = tableScopes;
        }

        public override GCCacheSettings CacheSettings
        {
            get
            {
                // A new settings object with caching disabled is returned on every read.
                return new GCCacheSettings()
                {
                    Enabled = false
                };
            }
        }
    }
}
