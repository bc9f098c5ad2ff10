/*
 * Copies tabular data from importing tables into Oracle and reads it back. Each file table is
 * stored under a random 30-character physical name, and a mapping table links that name to the
 * schema name and file table name. ExtractData creates the mapping table if needed, then creates
 * one table per input and bulk-inserts its rows with array binding. AppendData looks up the
 * existing physical tables and inserts more rows into them, and RetrieveDataPack checks a schema
 * definition against the stored tables before reading every row back, turning Oracle decimals into
 * doubles and the stored Y/N text into bools. DropExtractedData and RenameExtractedData act on
 * mapping rows by schema name, and GetMaxByteCount relies on ExtractData having stored the server
 * version first.
 */
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Extract;

public class OracleExtractor : DataExtractorBase
{
    /// <summary>
    /// Every SQL statement quotes this name with QuoteIdentifier, so the exact upper-case spelling
    /// is kept. That matches the literal value VerifyOrCreateMappingTable looks for in user_tables.
    /// </summary>
    public static readonly string MappingTableName = "MAPPING$_TABLE";
    public static readonly string MappingTableColumn_SchemaName = "SCHEMA_NAME";
    public static readonly string MappingTableColumn_FileTableName = "FILE_TABLE_NAME";
    public static readonly string MappingTableColumn_DatabaseTableName = "DATABASE_TABLE_NAME";
    /// <summary>
    /// Gives the column type that BuildCreateTableSql uses for each CLR field type; any other field
    /// type makes it throw. Bools are stored as one-character text holding "Y" or "N", which is
    /// what InsertData writes.
    /// </summary>
    private static Dictionary<Type, string> _typeStringMapping = new()
    {
        { typeof(short), "INTEGER" },
        { typeof(ushort), "INTEGER" },
        { typeof(int), "INTEGER" },
        { typeof(uint), "INTEGER" },
        { typeof(long), "INTEGER" },
        { typeof(ulong), "INTEGER" },
        { typeof(float), "NUMBER" },
        { typeof(decimal), "NUMBER" },
        { typeof(double), "NUMBER" },
        { typeof(char), "CHAR" },
        { typeof(string), "VARCHAR2(4000)" },
        { typeof(DateTime), "TIMESTAMP" },
        { typeof(bool), "VARCHAR2(1)" },
        { typeof(DBNull), "VARCHAR2(1)" },
    };

    /// <summary>
    /// Gives the bind type that InsertData uses for each column. It is read with the indexer, so a
    /// type missing here throws KeyNotFoundException. Unsigned types move up one size so their
    /// range fits, bools bind as Varchar2 to carry "Y"/"N", and decimals bind as Double.
    /// </summary>
    private static Dictionary<Type, OracleDbType> _typeEnumMapping = new()
    {
        { typeof(short), OracleDbType.Int16 },
        { typeof(ushort), OracleDbType.Int32 },
        { typeof(int), OracleDbType.Int32 },
        { typeof(uint), OracleDbType.Int64 },
        { typeof(long), OracleDbType.Int64 },
        { typeof(ulong), OracleDbType.Int64 },
        { typeof(float), OracleDbType.Single },
        { typeof(decimal), OracleDbType.Double },
        { typeof(double), OracleDbType.Double },
        { typeof(char), OracleDbType.Char },
        { typeof(string), OracleDbType.Varchar2 },
        { typeof(DateTime), OracleDbType.TimeStamp },
        { typeof(bool), OracleDbType.Varchar2 },
        { typeof(DBNull), OracleDbType.Varchar2 },
    };
    /// <summary>
    /// Shared by all instances and used only to quote identifiers, which wraps the name in double
    /// quotes.
    /// </summary>
    private static DbCommandBuilder _commandBuilder = new OracleCommandBuilder();
    /// <summary>
    /// ExtractData sets this from the open connection, and GetMaxByteCount parses it.
    /// </summary>
    private string _oracleVersion = null;

    public OracleExtractor(ILoggerFactory loggerFactory) : base(loggerFactory) { }
    
    internal static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

    /// <summary>
    /// Returns the identifier length limit: 128 for server 12.2 or later, otherwise 30. For
    /// example, "19.3.0.0.0" gives major 19 and returns 128, while "12.1.0.2.0" gives major 12,
    /// minor 1 and returns 30. The version string must have at least two dot-separated numeric
    /// parts.
    /// </summary>
    protected override int GetMaxByteCount()
    {
        var versionSplits = _oracleVersion.Split('.');
        if (versionSplits != null)
        {
            var majorVersion = int.Parse(versionSplits[0]);
            var minorVersion = int.Parse(versionSplits[1]);
            if (majorVersion > 12 || (majorVersion == 12 && minorVersion >= 2))
            {
                return 128;
            }
        }
        return 30;
    }


    /// <summary>
    /// Looks in user_tables, which covers the connected user's own schema, and creates the mapping
    /// table there if it is missing.
    /// </summary>
    private static void VerifyOrCreateMappingTable(OracleConnection connection)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = $"SELECT count(*) FROM user_tables WHERE table_name= :p1";
            var param1 = command.CreateParameter();
            param1.ParameterName = ":p1";
            param1.Value = MappingTableName ?? "";
            command.Parameters.Add(param1);
            var count = command.ExecuteScalar();
            // COUNT(*) comes back from Oracle as a NUMBER, which the provider returns as decimal,
            // so this cast depends on that.
            if ((decimal)count == 0)
            {
                // DATABASE_TABLE_NAME is 30 characters wide, which matches the length of the names
                // ExtractData generates.
                command.CommandText =
                    $"CREATE TABLE {QuoteIdentifier(MappingTableName)} ({MappingTableColumn_SchemaName} VARCHAR2(50), {MappingTableColumn_FileTableName} VARCHAR2(50), {MappingTableColumn_DatabaseTableName} VARCHAR2(30))";
                // The DDL has no placeholders, so the earlier :p1 binding is removed before it
                // runs.
                command.Parameters.Clear();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Builds a CREATE TABLE with one quoted column per reader field, in reader order. The schema
    /// name argument is not used. Each name goes through GetUniqueColumnName along with the set of
    /// names already emitted. For example, fields (Id:int, Name:string, Ok:bool) become quoted
    /// columns typed INTEGER, VARCHAR2(4000) and VARCHAR2(1).
    /// </summary>
    protected override string BuildCreateTableSql(string shemaName, string tableName, DbDataReader dataReader)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append($"CREATE TABLE {QuoteIdentifier(tableName)}(");
        HashSet<string> _tmpHashSet = new HashSet<string>();
        for (int i = 0; i < dataReader.FieldCount; i++)
        {
            string pColumnName = GetUniqueColumnName(_tmpHashSet, dataReader.GetName(i));
            // Quoted Oracle identifiers cannot contain a double quote, so such names are rejected
            // before any SQL is built.
            if (pColumnName.Contains("\""))
            {
                throw new InvalidCastException(pColumnName +
                                               " The column name should not contain double quotes.");
            }

            if (i != 0)
            {
                sb.Append(",");
            }

            sb.Append(QuoteIdentifier(pColumnName));
            sb.Append(" ");

            if (!_typeStringMapping.TryGetValue(dataReader.GetFieldType(i), out var pType))
            {
                throw new InvalidCastException("Type " + dataReader.GetFieldType(i).Name +
                                               " is not supported in data extractor.");
            }

            sb.Append(pType);
            // The name is recorded only after it is appended, so later duplicates are checked
            // against every earlier column.
            _tmpHashSet.Add(pColumnName);
        }

        sb.Append(")");
        return sb.ToString();
    }

    /// <summary>
    /// Emits positional placeholders :0 to :n-1, which InsertData matches with parameters named "0"
    /// to "n-1". For example, three fields give VALUES (:0,:1 ,:2 ). With zero fields ":0" is still
    /// emitted.
    /// </summary>
    private static string BuildInsertSql(string tableName, DbDataReader dataReader)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append($"INSERT INTO {QuoteIdentifier(tableName)} VALUES (");
        sb.Append(":0");
        // Starts at 1 because :0 was appended without a leading comma.
        for (int i = 1; i < dataReader.FieldCount; i++)
        {
            sb.Append($",:{i.ToString()} ");
        }

        sb.Append(")");
        return sb.ToString();
    }

    /// <summary>
    /// Runs every input table on one connection inside one transaction, and commits only after all
    /// tables are written.
    /// </summary>
    public override void ExtractData(string connectionString, string datasourceId, int version,
        IEnumerable<IImportingTable> data)
    {
        using (var connection = new OracleConnection(connectionString))
        {
            connection.Open();
            // Must be set before anything calls GetMaxByteCount.
            _oracleVersion = connection.ServerVersion;
            using (var transaction = connection.BeginTransaction())
            {
                VerifyOrCreateMappingTable(connection);
                var schemaName = GetLocalStorageSchemaName(datasourceId, version);
                foreach (var fileDataSourceTable in data)
                {
                    var tableName = fileDataSourceTable.TableName;
                    // A "N" GUID has 32 hex digits, so dropping the first two leaves 30. That fits
                    // the 30-character identifier limit of older servers and the mapping column
                    // width.
                    var uniqueName = Guid.NewGuid().ToString("N").Substring(2);
                    // The mapping row is written before the physical table it names is created.
                    InsertMappingRecord(connection, schemaName, tableName, uniqueName);
                    using (var command = connection.CreateCommand())
                    using (var fileDataSourceTableReader = fileDataSourceTable.Reader)
                    {
                        // Resets array binding so the DDL runs once. InsertData sets the count
                        // again for the bulk insert.
                        command.ArrayBindCount = 0;
                        command.CommandText = BuildCreateTableSql(null, uniqueName, fileDataSourceTableReader);
                        command.ExecuteNonQuery();
                        // Clears parameters so InsertData starts with an empty collection and adds
                        // only its own bindings.
                        command.Parameters.Clear();
                        InsertData(command, uniqueName, fileDataSourceTableReader);
                    }
                }

                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Reads every remaining row into memory, then splits the rows into one value array per column.
    /// It binds each array as a parameter and sets ArrayBindCount to the row count, so a single
    /// ExecuteNonQuery inserts all rows. The reader's column order and types must match the target
    /// table, because the INSERT lists no column names.
    /// </summary>
    private void InsertData(OracleCommand command, string actualTableName, DbDataReader fileDataSourceTableReader)
    {
        command.CommandText = BuildInsertSql(actualTableName, fileDataSourceTableReader);
        List<object[]> rows = new List<object[]>();
        while (fileDataSourceTableReader.Read())
        {
            var items = new object[fileDataSourceTableReader.FieldCount];
            fileDataSourceTableReader.GetValues(items);
            rows.Add(items);
        }

        // Parameters are built from the reader's field types, not from the table, so an unmapped
        // type throws here.
        OracleParameter[] parameters = new OracleParameter[fileDataSourceTableReader.FieldCount];
        for (int i = 0; i < fileDataSourceTableReader.FieldCount; i++)
        {
            // oracle bool not acceptable
            var type = fileDataSourceTableReader.GetFieldType(i);
            if (type.Equals(typeof(bool)))
            {
                // Bool columns are sent as "Y"/"N" text to suit the VARCHAR2(1) column.
                // RetrieveDataPack turns them back into bools.
                parameters[i] = new OracleParameter(i.ToString(), _typeEnumMapping[type])
                {
                    Direction = System.Data.ParameterDirection.Input
                };
                var column = new object[rows.Count];
                var tmp_index = 0;
                foreach (var row in rows)
                {
                    // Null and DBNull are passed through unchanged, so the stored value is NULL
                    // rather than "N".
                    if (row[i] == null || row[i] == DBNull.Value)
                    {
                        column[tmp_index] = row[i];
                    }
                    else
                    {
                        column[tmp_index] = (bool)row[i] ? "Y" : "N";
                    }

                    tmp_index++;
                }
                
                parameters[i].Value = column;
            }
            else
            {
                // The lambda captures i, but ToArray runs right away within this iteration, so
                // each parameter gets its own column's values.
                parameters[i] = new OracleParameter(i.ToString(), _typeEnumMapping[type])
                {
                    Direction = System.Data.ParameterDirection.Input,
                    Value = rows.Select(d => d[i]).ToArray()
                };
            }

            command.Parameters.Add(parameters[i]);
        }

        // With no rows nothing is executed. The table created by ExtractData then stays empty, and
        // the added parameters are left unused.
        if (rows.Count > 0)
        {
            command.ArrayBindCount = rows.Count;
            command.ExecuteNonQuery();
        }
    }


    /// <summary>
    /// Uses its own command so the bulk-insert command's parameters are not affected. BindByName
    /// matches p2 to p4 by name instead of by position.
    /// </summary>
    private static void InsertMappingRecord(OracleConnection connection, string schemaName, string tableName,
        string databaseTableName)
    {
        using (var command = connection.CreateCommand())
        {
            command.Parameters.Clear();

            command.CommandText = "INSERT INTO " + QuoteIdentifier(MappingTableName) +
                                  " (SCHEMA_NAME, FILE_TABLE_NAME, DATABASE_TABLE_NAME) VALUES (:p2,:p3,:p4)";
            command.BindByName = true;
            command.Parameters.Add("p2", schemaName);
            command.Parameters.Add("p3", tableName);
            command.Parameters.Add("p4", databaseTableName);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Finds the physical tables for every version of the data source, deletes their mapping rows,
    /// then drops the tables. It runs without a transaction. Any exception is logged and reported
    /// as false, and steps that had already run stay done.
    /// </summary>
    public override bool DropExtractedData(string connectionString, string datasourceId)
    {
        try
        {
            List<string> pTablesName = new List<string>();
            string selectTableNames = "SELECT DATABASE_TABLE_NAME FROM " + QuoteIdentifier(MappingTableName) +
                                      " WHERE SCHEMA_NAME LIKE :p5";
            string deleteTableNameRecords = "DELETE FROM " + QuoteIdentifier(MappingTableName) +
                                            " WHERE SCHEMA_NAME LIKE :p5";
            using (OracleConnection tConn = new OracleConnection(connectionString))
            {
                tConn.Open();
                OracleCommand tCmd = tConn.CreateCommand();
                tCmd.CommandText = selectTableNames;
                tCmd.BindByName = true;
                // "V%" makes LIKE match every version of this data source and no other id that
                // starts with this one; the id is not escaped, so % or _ in it widens the match.
                tCmd.Parameters.Add("p5", "Extracted" + datasourceId + "V%");
                using (var dataReader = tCmd.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        pTablesName.Add(dataReader.GetString(0));
                    }
                }

                // The delete reuses the p5 binding still attached to the command, so it removes
                // exactly the rows just selected.
                tCmd.CommandText = deleteTableNameRecords;
                tCmd.ExecuteNonQuery();
             
                // By this point the mapping rows are already deleted. If a DROP fails, the loop
                // stops and false is returned, and the remaining tables are left without mapping
                // rows.
                foreach (var pTableName in pTablesName)
                {
                    tCmd.CommandText = "DROP TABLE " + QuoteIdentifier(pTableName);
                    tCmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Drop extracted data failed.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Renames only the mapping rows from the source schema name to the target one. The physical
    /// tables keep their random names, so one UPDATE moves every table of that version. Matching is
    /// exact, unlike the LIKE used in DropExtractedData.
    /// </summary>
    public override void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion,
        string targetDatasourceId,
        int targetVersion)
    {
        var sourceSchemaName = GetLocalStorageSchemaName(sourceDatasourceId, sourceVersion);
        var targetSchemaName = GetLocalStorageSchemaName(targetDatasourceId, targetVersion);
        string sql = "UPDATE " + QuoteIdentifier(MappingTableName) +
                     " SET SCHEMA_NAME = :p6 WHERE SCHEMA_NAME = :p7";
        using (OracleConnection tConn = new OracleConnection(connectionString))
        {
            tConn.Open();
            OracleCommand tCmd = tConn.CreateCommand();
            tCmd.CommandText = sql;
            tCmd.BindByName = true;
            tCmd.Parameters.Add("p6", targetSchemaName);
            tCmd.Parameters.Add("p7", sourceSchemaName);
            tCmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Adds rows to tables that ExtractData already created: it looks up each physical name and
    /// bulk-inserts the reader's rows. It neither creates tables nor sets the stored server
    /// version.
    /// </summary>
    public override void AppendData(string connectionString, string datasourceId, int version,
        IEnumerable<IImportingTable> data)
    {
        using (var connection = new OracleConnection(connectionString))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            {
                var schemaName = GetLocalStorageSchemaName(datasourceId, version);
                foreach (var fileDataSource in data)
                {
                    var tableName = fileDataSource.TableName;
                    // The connection-string overload opens a separate connection, so this lookup
                    // runs outside the transaction.
                    var actualTableName = GetActualName(connectionString, schemaName, tableName);
                    using (var command = connection.CreateCommand())
                    using (var fileDataSourceTableReader = fileDataSource.Reader)
                    {
                        InsertData(command, actualTableName, fileDataSourceTableReader);
                    }
                }

                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Opens its own connection for the lookup and closes it before returning.
    /// </summary>
    internal static string GetActualName(string connectionString, string schemaName, string tableName)
    {
        using (var connection = new OracleConnection(connectionString))
        {
            connection.Open();
            return GetActualName(connection, schemaName, tableName);
        }
    }

    /// <summary>
    /// Returns the physical table name for a schema name and file table name pair. It returns null
    /// when no mapping row exists, because ExecuteScalar yields null and ?. propagates it.
    /// </summary>
    internal static string GetActualName(OracleConnection connection, string schemaName, string tableName)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText =
                $"SELECT {MappingTableColumn_DatabaseTableName} FROM {QuoteIdentifier(MappingTableName)} WHERE {MappingTableColumn_SchemaName} = :p1 AND {MappingTableColumn_FileTableName} = :p2";
            command.BindByName = true;
            command.Parameters.Add(":p1", schemaName);
            command.Parameters.Add(":p2", tableName);
            return command.ExecuteScalar()?.ToString();
        }
    }

    /// <summary>
    /// For each table in the definition, it looks up the physical name, checks that the table
    /// exists, and checks its columns using an empty query. It then counts the rows to size the
    /// list and reads every row into memory. All results are fully built before the connection
    /// closes.
    /// </summary>
    public override IEnumerable<(string, IEnumerable<object[]>)> RetrieveDataPack(string connectionString,
        string datasourceId, int version,
        SchemaDefinition schemaDefinition)
    {
        List<(string, IEnumerable<object[]>)> result = new List<(string, IEnumerable<object[]>)>();
        using (var connection = new OracleConnection(connectionString))
        {
            connection.Open();
            var schemaName = GetLocalStorageSchemaName(datasourceId, version);
            foreach (var tableSchemaDefinition in schemaDefinition.Tables)
            {
                var actualTableName = GetActualName(connection, schemaName, tableSchemaDefinition.NewTableName);
                ValidateSchemaDefinitionTable(actualTableName, tableSchemaDefinition);
                // retrieve the first empty row to validate the column definition.
                using (var command = connection.CreateCommand())
                {
                    // WHERE 1=0 returns the column metadata without reading any data.
                    command.CommandText = "SELECT * FROM " + QuoteIdentifier(actualTableName) + " WHERE 1=0";
                    using (var emptyRowReader = command.ExecuteReader())
                    {
                        ValidateSchemaDefinitionColumns(emptyRowReader, tableSchemaDefinition);
                    }
                }

                decimal totalRows;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM " + QuoteIdentifier(actualTableName);
                    // As with the mapping-table check, COUNT(*) is read as decimal before it is
                    // converted to the list capacity.
                    totalRows = (decimal)(command.ExecuteScalar());
                }

                // The column ordinals are taken from the schema definition. They line up with the
                // reader's columns because ValidateSchemaDefinitionColumns has already required
                // the same count and names in the same positions.
                int[] doubleOrdinals = tableSchemaDefinition.Columns.Select((c, i) => (c, i)).Where(tup =>
                    tup.c.GetDataType().Item2.Equals(typeof(double))).Select(tup => tup.i).ToArray();

                int[] boolOrdinals = tableSchemaDefinition.Columns.Select((c, i) => (c, i)).Where(tup =>
                    tup.c.GetDataType().Item2.Equals(typeof(bool))).Select(tup => tup.i).ToArray();

                List<object[]> tableObjects = new List<object[]>((int)totalRows);
                var columnCount = tableSchemaDefinition.Columns.Count;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT * FROM " + QuoteIdentifier(actualTableName);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object[] values = new object[columnCount];
                            reader.GetValues(values);
                            for (int i = 0; i < doubleOrdinals.Length; i++)
                            {
                                var ordinal = doubleOrdinals[i];
                                if (values[ordinal] != null && values[ordinal] != DBNull.Value)
                                {
                                    // Numeric columns come back as decimal, so columns the
                                    // definition types as double are converted here. Null and
                                    // DBNull are left as they are.
                                    values[ordinal] = Convert.ToDouble(values[ordinal]);
                                }
                            }
                            
                            for (int i = 0; i < boolOrdinals.Length; i++)
                            {
                                var ordinal = boolOrdinals[i];
                                if (values[ordinal] != null && values[ordinal] != DBNull.Value)
                                {
                                    var valStr = values[ordinal].ToString();
                                    // "Y" or "True" becomes true and any other non-null text
                                    // becomes false. For example, "N" becomes false, and so does
                                    // "y".
                                    if (valStr == "Y" || valStr=="True")
                                    {
                                        values[ordinal] = true;
                                    }
                                    else
                                    {
                                        values[ordinal] = false;
                                    }
                                }
                            }

                            tableObjects.Add(values);
                        }
                    }
                }

                // Results are keyed by the definition's NewTableName, not by the random physical
                // name.
                result.Add((tableSchemaDefinition.NewTableName, tableObjects));
            }
        }

        return result;
    }

    /// <summary>
    /// Requires the stored table to match the definition exactly: the same column count, the same
    /// name at each position, and a compatible type. A double column must read back as decimal and
    /// a bool column as string, while every other type must read back as exactly the defined type.
    /// </summary>
    private static void ValidateSchemaDefinitionColumns(DbDataReader emptyRowReader,
        TableShemaDefination tableSchemaDefinition)
    {
        if (emptyRowReader.FieldCount != tableSchemaDefinition.Columns.Count)
        {
            throw new InvalidOperationException("Columns of " + tableSchemaDefinition.NewTableName +
                                                " defined on schema definition have a wrong count comparing to extraction database.");
        }

        for (int i = 0; i < tableSchemaDefinition.Columns.Count; i++)
        {
            ColumnSchemaDefinition column = tableSchemaDefinition.Columns[i];
            if (emptyRowReader.GetName(i) != column.NewColumnName)
            {
                throw new InvalidOperationException(
                    $"Column {column.NewColumnName} of table {tableSchemaDefinition.NewTableName} defined on schema definition does not match the one in extraction database with position or column name.");
            }

            var type = column.GetDataType().Item2;

            bool found = false;
            var reader_fieldType = emptyRowReader.GetFieldType(i);
            if (type.Equals(typeof(double)))
            {
                // oracle only store decimal type
                if (reader_fieldType.Equals(typeof(decimal)))
                {
                    found = true;
                }
            }
            else if (type.Equals(typeof(bool)))
            {
                if (reader_fieldType.Equals(typeof(string)))
                {
                    found = true;
                }
            }
            else
            {
                if (reader_fieldType.Equals(type))
                {
                    found = true;
                }
            }

            if (!found)
            {
                throw new InvalidOperationException(
                    $"Data type of column {column.NewColumnName} {type.Name} defined on schema definition does not match the one in extraction database: {emptyRowReader.GetFieldType(i).Name}.");
            }
        }
    }

    /// <summary>
    /// A missing mapping row comes from GetActualName as null. The second check also rejects a name
    /// equal to DBNull.Value.ToString().
    /// </summary>
    private static void ValidateSchemaDefinitionTable(string realTableName, TableShemaDefination tableSchemaDefinition)
    {
        if (realTableName == null || realTableName == DBNull.Value.ToString())
        {
            throw new InvalidOperationException("Table " + tableSchemaDefinition.NewTableName +
                                                " defined on schema definition not found in extraction database.");
        }
    }
}
