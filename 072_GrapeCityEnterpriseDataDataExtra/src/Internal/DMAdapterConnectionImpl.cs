/*
 * Wraps an inner GcDMConnection and answers schema requests from a mapping table. That table
 * lists, for a storage schema derived from InnerConnectionSchemaPrefix, each exposed table name
 * and the stored object behind it. GetInnertUnifiedSchema dispatches on the collection name;
 * tables and columns both start from GetSchema_Table. Columns then asks the inner connection for
 * the columns of each stored object and puts the exposed table name back on each row.
 * TableNamesMapping caches the exposed-to-stored map on first read, and the command class uses it
 * to build its SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.DM;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Extract;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;


namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Internal
{
    public class DMAdapterConnectionImpl : Belrovan.Data.Extraction.Adapter.Base.AdapterConnectionBase<DMAdapterConnectionImpl>
    {
        /// <summary>
        /// Filled once by TableNamesMapping and never refreshed afterwards.
        /// </summary>
        private Dictionary<string, string> _tableNameMapping;

        public DMAdapterConnectionImpl()
        {
        }

        public DMAdapterConnectionImpl(string connectionString) : base(connectionString)
        {
        }

        protected override DbCommand CreateDbCommand()
        {
            // Each command is bound to this connection, which its ParentConnection cast depends
            // on.
            return new DMAdapterCommandImpl(this);
        }

        protected override DbConnection CreateInnerConnection(string connectionString)
        {
            // A null or empty string creates the inner connection without a connection string.
            if (string.IsNullOrEmpty(connectionString))
            {
                return new GcDMConnection();
            }
            else
            {
                return new GcDMConnection(connectionString);
            }
        }
        protected override DataTable GetInnertUnifiedSchema(string collectionName, string[] restrictionValues)
        {
            DataTable schemaTable;
            // Without a schema prefix, no mapping query is run and an empty schema for the
            // collection is returned.
            if (string.IsNullOrEmpty(InnerConnectionSchemaPrefix))
            {
                schemaTable = SchemaUnifierBase.CreateEmptySchema(collectionName);
            }
            else
            {
                // Restrictions must be null or exactly four entries. Index 1 is replaced by the
                // storage schema, index 2 filters by stored table, and index 3 is passed on to the
                // inner column query.
                if (restrictionValues != null && restrictionValues.Length != 4)
                {
                    throw new GcException(GcErrorCode.SchemaRestrictionsWrongFormat).
                        AddInfo("RestrictionValues", restrictionValues);
                }
                // The name is lowercased before matching; null reaches the default branch and
                // throws. Views and foreign keys always come back empty.
                switch (collectionName?.ToLower())
                {
                    case "tables":
                        schemaTable = GetSchema_Table(restrictionValues).Item1;
                        break;
                    case "columns":
                        schemaTable = GetSchema_Columns(restrictionValues);
                        break;
                    case "views":
                        schemaTable = SchemaUnifierBase.CreateEmptyViewCollectionSchema();
                        break;
                    case "foreignkeys":
                        schemaTable = SchemaUnifierBase.CreateEmptyForeignKeyCollectionSchema();
                        break;
                    default:
                        //不支持的Schema类型。
                        throw new GcException(GcErrorCode.SchemaCollectionNameInvalid).
                            AddInfo("collectionNamme", collectionName);
                }
            }
            return schemaTable;
        }


        internal Dictionary<string, string> TableNamesMapping
        {
            get
            {
                // Built with no restrictions, so it holds every mapped table in the storage
                // schema.
                if (_tableNameMapping == null)
                {
                    _tableNameMapping = GetSchema_Table(null).Item2;
                }
                return _tableNameMapping;
            }
        }

        private (DataTable, Dictionary<string, string>) GetSchema_Table(string[] restrictionValues)
        {
            if (restrictionValues == null)
            {
                restrictionValues = new string[4]
                {
                    null,
                    DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix),
                    null,
                    null
                };
            }
            // Index 1 is always overwritten, even when the caller set it. The caller's array is
            // changed in place.
            restrictionValues[1] = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);

            Dictionary<string, string> resultDic = new Dictionary<string, string>();

            DataTable schemaTable = SchemaUnifierBase.CreateEmptySchema("tables");
            var command = InnerConnection.CreateCommand();
            // Selects the mapping rows for the schema; single quotes in the schema name are
            // doubled before it is embedded.
            command.CommandText = $@"select * from {DMExtractor.QuoteIdentifier(DMExtractor.MappingTableName)} 
                where {DMExtractor.QuoteIdentifier(DMExtractor.MappingTableColumn_SchemaName)} = '{restrictionValues[1]?.Replace("'", "''")}'";
            // The optional index 2 restriction adds a filter on the stored database table name.
            if (restrictionValues[2] != null)
            {
                command.CommandText += $@"and {DMExtractor.QuoteIdentifier(DMExtractor.MappingTableColumn_DatabaseTableName)} = '{restrictionValues[2].Replace("'", "''")}'";
            }
            using (var schemaReader = command.ExecuteReader())
            {
                while (schemaReader.Read())
                {
                    // Fields are read by position: schema name, exposed table name, then stored
                    // object name.
                    string schemaName = schemaReader.GetString(0);
                    string tableName = schemaReader.GetString(1);
                    string objectName = schemaReader.GetString(2);

                    schemaTable.Rows.Add(restrictionValues[1], tableName);
                    // Dictionary.Add throws ArgumentException if two rows carry the same exposed
                    // table name.
                    resultDic.Add(tableName.ToString(), objectName.ToString());
                }

            }
            return (schemaTable, resultDic);

        }

        private DataTable GetSchema_Columns(string[] restrictionValues)
        {
            string schemaName = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);
            DataTable schemaTable = SchemaUnifierBase.CreateEmptySchema("columns");

            string dbName = String.Empty;
            if (restrictionValues?[1] is null)
            {
                dbName = schemaName;
            }
            else
            {
                dbName = restrictionValues[1];
            }

            // The table list gives both the exposed names (Item1 rows) and the exposed-to-stored
            // map (Item2).
            var tablesInfo = GetSchema_Table(new string[] { null, dbName, null, null });
            for (int rowIndex = 0; rowIndex < tablesInfo.Item1.Rows.Count; rowIndex++)
            {
                DataTable dt;
                if (restrictionValues == null)
                {
                    // With no restrictions, the columns of every mapped table are fetched from the
                    // inner connection by stored object name.
                    dt = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, tablesInfo.Item2[tablesInfo.Item1.Rows[rowIndex]["TableName"].ToString()], null });
                }
                else
                {
                    // If a table restriction is given, only mapped rows whose stored table matches
                    // it are queried.
                    if (restrictionValues[2] != null && tablesInfo.Item2[tablesInfo.Item1.Rows[rowIndex]["TableName"].ToString()] != restrictionValues[2])
                    {
                        continue;
                    }
                    // After the filter above, this is the stored object name whether or not a
                    // table restriction was given.
                    string TableName = restrictionValues[2] is null ? tablesInfo.Item2[tablesInfo.Item1.Rows[rowIndex]["TableName"].ToString()] : restrictionValues[2];
                    dt = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, TableName, restrictionValues[3] });
                }
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows are relabelled with the exposed table name and copied by ItemArray. The
                    // inner column layout must therefore line up with the empty "columns" schema.
                    dr["TableName"] = tablesInfo.Item1.Rows[rowIndex]["TableName"];
                    schemaTable.Rows.Add(dr.ItemArray);
                }
            }
            return schemaTable;
        }
    }
}
