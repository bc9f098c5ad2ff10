/*
 * Adapter connection that opens a GcOracleConnection and presents the adapter's stored tables as a
 * unified schema. Table listings come from a mapping table read through the inner connection,
 * filtered on the storage schema name derived from InnerConnectionSchemaPrefix. Each row pairs a
 * display table name with a stored table name. TableNamesMapping caches that pairing for the
 * command code, and column listings ask the inner connection for each stored table's columns,
 * relabelled with the display name.
 */
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Oracle;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Internal
{
    public class OracleAdapterConnectionImpl :
    AdapterConnectionBase<OracleAdapterConnectionImpl>
    {
        public OracleAdapterConnectionImpl() { }

        public OracleAdapterConnectionImpl
                        (string connectionString)
                        : base(connectionString)
        {
        }

        /// <summary>
        /// A null or empty string yields an unconfigured GcOracleConnection.
        /// </summary>
        protected override DbConnection CreateInnerConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return new GcOracleConnection();
            }
            else
            {
                return new GcOracleConnection(connectionString);
            }
        }

        /// <summary>
        /// Binding commands to this adapter connection is what lets the command's ParentConnection
        /// cast succeed.
        /// </summary>
        protected override DbCommand CreateDbCommand()
                    => new OracleAdapterCommandImpl(this);
        
        #region GetSchema
        /// <summary>
        /// This cache maps each display table name to its stored table name. It is filled once from
        /// an unfiltered table read and never reassigned afterwards.
        /// </summary>
        private Dictionary<string, string> _tableNameMapping;
        internal Dictionary<string, string> TableNamesMapping
        {
            get
            {
                // The first read queries the mapping table, so the inner connection must already
                // be open.
                _tableNameMapping ??= GetSchema_Table(null).Item2;
                return _tableNameMapping;
            }
        }

        protected override DataTable GetInnertUnifiedSchema(string collectionName, string[] restrictionValues)
        {
            DataTable retData;
            // Without a schema prefix there is no storage schema to read, so an empty schema of
            // the requested collection is returned.
            if (string.IsNullOrEmpty(InnerConnectionSchemaPrefix))
            {
                retData = SchemaUnifierBase.CreateEmptySchema(collectionName);
            }
            else
            {
                // Restrictions, when given, must have exactly four entries. Index 1 holds the
                // schema, index 2 filters tables and index 3 is passed on as the column filter.
                if (restrictionValues != null && restrictionValues.Length != 4)
                    throw new GcException(GcErrorCode.UnsupportedGetSchemaRestrictionValues).AddInfo("RestrictionValues", restrictionValues);
                // Collection names are matched without regard to case; a null name reaches the
                // default branch and throws.
                switch (collectionName?.ToLower())
                {
                    case "tables":
                        retData = GetSchema_Table(restrictionValues).Item1;
                        break;
                    case "columns":
                        retData = GetSchema_Columns(restrictionValues);
                        break;
                    case "views":
                        retData = SchemaUnifierBase.CreateEmptyViewCollectionSchema();
                        break;
                    case "foreignkeys":
                        retData = SchemaUnifierBase.CreateEmptyForeignKeyCollectionSchema();
                        break;
                    default:
                        throw new GcException(GcErrorCode.UnsupportedCollectionNameOfGetSchema)
                            .AddInfo("collectionNamme", collectionName);
                }
            }
            return retData;
        }
        private (DataTable, Dictionary<string,string>) GetSchema_Table(string[] restrictionValues)
        {
            // A null array is replaced. Index 1 is then set to the storage schema name whether or
            // not the caller gave one, and this writes into the caller's array.
            if (restrictionValues == null)
            {
                restrictionValues = new string[] { null, DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix), null, null };
            }
            restrictionValues[1] = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);
            var mappingTables = new Dictionary<string, string>();
            var table = SchemaUnifierBase.CreateEmptySchema("tables");
            var command = InnerConnection.CreateCommand();
            // Values are embedded as string literals with single quotes doubled, so a table named
            // X'Y becomes 'X''Y'.
            command.CommandText = $"select * from {Extract.OracleExtractor.QuoteIdentifier(Extract.OracleExtractor.MappingTableName)} where {Extract.OracleExtractor.QuoteIdentifier(Extract.OracleExtractor.MappingTableColumn_SchemaName)} = '{restrictionValues[1]?.Replace("'", "''")}'";
            if (restrictionValues[2] != null)
            {
                command.CommandText += $"and {Extract.OracleExtractor.QuoteIdentifier(Extract.OracleExtractor.MappingTableColumn_DatabaseTableName)} = '{restrictionValues[2].Replace("'", "''")}'";
                
            }
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Column positions matter: column 1 is taken as the display table name and
                    // column 2 as the stored table name.
                    var col0 = reader.GetString(0);
                    var col1 = reader.GetString(1);
                    var col2 = reader.GetString(2);
                    table.Rows.Add(restrictionValues[1], col1);
                    // Dictionary.Add throws if the same display name appears twice in the mapping
                    // rows.
                    mappingTables.Add(col1.ToString(), col2.ToString());
                }
            }
            return (table, mappingTables);
        }
        /// <summary>
        /// Lists the columns of every mapped table, or of one stored table named at restriction
        /// index 2. It asks the inner connection's unified schema once per stored table and copies
        /// each row with TableName set to the display name.
        /// </summary>
        private DataTable GetSchema_Columns(string[] restrictionValues)
        {
            var actualSchemeaName = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);
            var table = SchemaUnifierBase.CreateEmptySchema("columns");
            string schema_Table;
            if (restrictionValues?[1] == null)
            {
                schema_Table = actualSchemeaName;
            }
            else
            {
                schema_Table = restrictionValues[1];
            }
            // The table list is always read without a table filter, so every mapping is available
            // for the lookups below.
            var result = GetSchema_Table(new string[] { null, schema_Table, null, null });
            for (var i = 0; i < result.Item1.Rows.Count; i++)
            {
                DataTable cols;
                if (restrictionValues is null)
                    cols = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, result.Item2[result.Item1.Rows[i]["TableName"].ToString()], null });
                else
                {
                    // When a table restriction is given, only the mapped table stored under that
                    // name is queried.
                    if (restrictionValues[2] != null && !string.Equals(restrictionValues[2], result.Item2[result.Item1.Rows[i]["TableName"].ToString()], StringComparison.Ordinal))
                        continue;
                    // After the check above, a set restriction at index 2 equals the mapped name,
                    // so both branches pick the same stored table.
                    var tableName = restrictionValues[2] is null ? result.Item2[result.Item1.Rows[i]["TableName"].ToString()] : restrictionValues[2];
                    cols = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, tableName, restrictionValues[3] });
                }

                foreach (DataRow col in cols.Rows)
                {
                    col["TableName"] = result.Item1.Rows[i]["TableName"];
                    // Rows are copied by position through ItemArray into the unified columns
                    // table.
                    table.Rows.Add(col.ItemArray);
                }
            }

            return table;
        }

        #endregion
    }
    }
