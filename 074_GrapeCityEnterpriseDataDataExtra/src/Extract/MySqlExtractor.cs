/*
 * Copies rows from data readers into a MySQL database as randomly named tables, and keeps a
 * mapping table that links each schema name and source table name to the real table, so the data
 * can later be appended to, read back, renamed or dropped. ExtractData makes sure the mapping
 * table exists, creates each table from the reader's field types, fills it, and only then writes
 * the mapping row. AppendData looks up the existing table through the mapping and fills it.
 * InsertData fills a table through MySqlBulkLoader (LOAD DATA LOCAL) when the server reports
 * local_infile on and the user's grants mention FILE or ALL; otherwise it uses batched multi-row
 * INSERT statements. Server capabilities are probed once per connection string and cached in a
 * static dictionary that every instance shares. RetrieveDataPack checks the stored tables against
 * a schema definition and turns tinyint-backed flags back into bool.
 */
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract;

public class MySqlExtractor : DataExtractorBase
{
    /// <summary>
    /// Server capabilities for one connection string; the two flags together decide between the
    /// bulk-load path and plain INSERT statements.
    /// </summary>
    private class MySQLFeatures
    {
        public bool LocalInFileEnabled { get; set; }
        public bool FilePrivilegeGranted { get; set; }

        /// <summary>
        /// Holds max_allowed_packet as reported by the server, with 0 replaced by int.MaxValue.
        /// </summary>
        public int MaxPaketSize { get; set; }
    }

    // looking into the implementation of MySql Shell for insert speed enhancemnet, we can find that it gets connection features and caches by providing connection string as a key
    private static ConcurrentDictionary<string, MySQLFeatures> _bulkLoaderPermit = new ConcurrentDictionary<string, MySQLFeatures>();

    /// <summary>
    /// Shared builder that QuoteIdentifier uses to quote table and column names.
    /// </summary>
    private static DbCommandBuilder _commandBuilder = new MySqlCommandBuilder();

    public MySqlExtractor(ILoggerFactory loggerFactory):base(loggerFactory)
    {
        
    }
    
    /// <summary>
    /// Returns the cached capabilities for this connection string, or opens a connection, runs
    /// three SHOW statements and caches what they return; the cache key is the exact string, so two
    /// strings for the same server are probed separately, and under concurrency GetOrAdd may run
    /// the factory more than once but keeps only one result.
    /// </summary>
    private static MySQLFeatures GetMySQLFeatures(string connectionString)
    {
        return _bulkLoaderPermit.GetOrAdd(connectionString, (string constr) =>
        {
            using MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            bool localInFileEnabled = false;
            bool filePrivilegeGranted = false;
            int maxPaketSize;
            using (MySqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "SHOW GLOBAL VARIABLES LIKE 'local_infile';";
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    // The server may report the variable as "ON" or as "1", so both are accepted.
                    localInFileEnabled = reader["Value"].ToString().Equals("ON", StringComparison.OrdinalIgnoreCase)
                                         || reader["Value"].ToString() == "1";
                }

                command.CommandText = "SHOW GRANTS FOR CURRENT_USER;";

                // MySQL's grants output is in the form "GRANT MYGRANT1, MYGRANT2, MYGRANT3 ON mydatabase.mytable TO myuser.mydomain.com;"
                // Search for "FILE" among the returned grants
                string grants = command.ExecuteScalar().ToString();
                // ExecuteScalar reads only the first column of the first row, so only the first
                // GRANT line is inspected; it is a plain substring match, so any text containing
                // FILE or ALL sets the flag.
                filePrivilegeGranted = grants.Contains("FILE") || grants.Contains("ALL");

                command.CommandText = "SHOW VARIABLES LIKE 'max_allowed_packet';";

                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    // int.Parse throws if the value does not fit in an int, and in that case
                    // nothing is cached.
                    maxPaketSize = int.Parse(reader["Value"].ToString());
                }

                return new MySQLFeatures()
                {
                    LocalInFileEnabled = localInFileEnabled,
                    FilePrivilegeGranted = filePrivilegeGranted,
                    MaxPaketSize = maxPaketSize == 0 ? int.MaxValue : maxPaketSize
                };
            }
        });
    }

    /// <summary>
    /// Converts a value into the text form used for bulk loading: a DateTime becomes microsecond
    /// text matching the datetime(6) column, and a bool becomes 1 or 0 for the tinyint(1) column,
    /// so true gives 1; any other value is returned unchanged.
    /// </summary>
    internal static object FormatBulkValue(Type type, object value)
    {
        if (type == typeof(DateTime))
        {
            return ((DateTime)value).ToString("yyyy/MM/dd HH:mm:ss.ffffff");
        }
        else if (type == typeof(bool))
        {
            return ((bool)value) ? 1 : 0;
        }
        else
            return value;
    }

    /// <summary>
    /// Writes rows as "INSERT INTO `t` VALUES (...),(...)" statements and runs one whenever the
    /// batch reaches MaxInsertionRows rows, then runs once more for the rest; null becomes null,
    /// DateTime becomes quoted microsecond text, text-typed columns are quoted and escaped, and
    /// anything else is formatted with the invariant culture.
    /// </summary>
    private static void MySqlInsertData(MySQLFeatures mySQLFeatures, MySqlConnection connection, string tableName,
        DbDataReader fileDataSourceTableReader)
    {
        using (MySqlCommand command = connection.CreateCommand())
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append($"INSERT INTO {QuoteIdentifier(tableName)} VALUES ");
            List<(bool inString, bool inDateTime)> formatList = new List<(bool, bool)>();
            var colCount = fileDataSourceTableReader.FieldCount;
            // Columns whose field type is one of these are written as quoted text; every other
            // non-DateTime type is written unquoted.
            var nonNobooleanList = new[] { typeof(DBNull), typeof(string), typeof(char) };
            for (int i = 0; i < colCount; i++)
            {
                var type = fileDataSourceTableReader.GetFieldType(i);
                // Per-column flags are computed once from the reader's declared field types, so
                // the row loop does no type checks.
                formatList.Add((nonNobooleanList.Contains(type), typeof(DateTime) == type));
            }

            // The INSERT prefix is saved so the builder can be reset to it after each batch runs.
            string prefix = stringBuilder.ToString();
            var sw = Stopwatch.StartNew();

            int count = 0;
            int currentRow = 0;

            object[] data = new object[colCount];
            while (fileDataSourceTableReader.Read())
            {
                // The first row of a batch has no leading comma; apart from that, both branches
                // format values the same way.
                if (currentRow == 0)
                {
                    // first row
                    fileDataSourceTableReader.GetValues(data);
                    stringBuilder.Append("(");
                    if (data[0] == null || data[0] == DBNull.Value)
                    {
                        stringBuilder.Append("null");
                    }
                    else
                    {
                        if (formatList[0].inDateTime)
                        {
                            stringBuilder.AppendFormat("'{0}'", ((DateTime)data[0]).ToString("yyyy/MM/dd HH:mm:ss.ffffff"));
                        }
                        else if (formatList[0].inString)
                        {
                            // Backslashes are doubled before quotes are escaped, so the backslash
                            // added for a quote is not doubled again: a'b\ becomes 'a\'b\\'.
                            stringBuilder.AppendFormat("'{0}'",
                                data[0].ToString().Replace(@"\", @"\\").Replace("'", @"\'"));
                        }
                        else
                        {
                            // The invariant culture keeps the decimal point as '.', so 1.5 is
                            // written as 1.5 under any current culture.
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", data[0]);
                        }
                    }

                    for (int i = 1; i < colCount; i++)
                    {
                        if (data[i] == null || data[i] == DBNull.Value)
                        {
                            stringBuilder.Append($",null");
                        }
                        else if (formatList[i].inDateTime)
                        {
                            stringBuilder.AppendFormat(",'{0}'",
                                ((DateTime)data[i]).ToString("yyyy/MM/dd HH:mm:ss.ffffff"));
                        }
                        else if (formatList[i].inString)
                        {
                            stringBuilder.AppendFormat(",'{0}'",
                                data[i].ToString().Replace(@"\", @"\\").Replace("'", @"\'"));
                        }
                        else
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ",{0}", data[i]);
                        }
                    }

                    stringBuilder.Append(")");
                    count++;
                    currentRow++;
                }
                else
                {
                    // not first row
                    fileDataSourceTableReader.GetValues(data);
                    stringBuilder.Append(",(");
                    if (data[0] == null || data[0] == DBNull.Value)
                    {
                        stringBuilder.Append("null");
                    }
                    else
                    {
                        if (formatList[0].inDateTime)
                        {
                            stringBuilder.AppendFormat("'{0}'", ((DateTime)data[0]).ToString("yyyy/MM/dd HH:mm:ss.ffffff"));
                        }
                        else if (formatList[0].inString)
                        {
                            stringBuilder.AppendFormat("'{0}'",
                                data[0].ToString().Replace(@"\", @"\\").Replace("'", @"\'"));
                        }
                        else
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", data[0]);
                        }
                    }

                    for (int i = 1; i < colCount; i++)
                    {
                        if (data[i] == null || data[i] == DBNull.Value)
                        {
                            stringBuilder.Append($",null");
                        }
                        else if (formatList[i].inDateTime)
                        {
                            stringBuilder.AppendFormat(",'{0}'",
                                ((DateTime)data[i]).ToString("yyyy/MM/dd HH:mm:ss.ffffff"));
                        }
                        else if (formatList[i].inString)
                        {
                            stringBuilder.AppendFormat(",'{0}'",
                                data[i].ToString().Replace(@"\", @"\\").Replace("'", @"\'"));
                        }
                        else
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ",{0}", data[i]);
                        }
                    }

                    stringBuilder.Append(")");
                    count++;
                    currentRow++;

                    // The batch runs when the row count reaches MaxInsertionRows; with 1000 and
                    // 2500 rows, two statements of 1000 run inside the loop and a last one of 500
                    // runs afterwards.
                    if (currentRow == MaxInsertionRows)
                    {
                        command.CommandText = stringBuilder.ToString();
                        command.ExecuteNonQuery();
                        currentRow = 0;
                        stringBuilder.Clear();
                        stringBuilder.Append(prefix);
                    }
                }
            }

            // Runs the last partial batch; when the reader returns no rows, no statement is
            // executed.
            if (currentRow != 0)
            {
                command.CommandText = stringBuilder.ToString();
                command.ExecuteNonQuery();
            }

            sw.Stop();
        }
    }

    /// <summary>
    /// Delegates to MySqlCommandBuilder, which wraps the name in backticks.
    /// </summary>
    public static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

    protected override int GetMaxByteCount()
    {
        return 64;
    }

    /// <summary>
    /// Extracts data from arbitrary data source (e.g. Excel, Cube) of a given datasource to a locale storage.
    /// If no exception occurs when extracting, calling of this method ends with no meaning.
    /// However, error may be possible and is permitted.
    /// </summary>
    /// <param name="datasourceId">The datasource to extract to the local storage for further processing. </param>
    public override void ExtractData(string connectionString, string datasourceId, int version,
        IEnumerable<IImportingTable> data)
    {
        
        // Capabilities are looked up with the unpatched connection string as the cache key, before
        // the working connection is opened.
        MySQLFeatures mySQLFeatures = GetMySQLFeatures(connectionString);

        // The patched string turns on AllowLoadLocalInfile, which MySqlBulkLoader with Local set
        // needs.
        using (MySqlConnection connection = new MySqlConnection(
                   PatchConnectionString(connectionString)
               ))
        {
            connection.Open();
            // The mapping table has to exist before InsertMappingRecord writes to it at the end of
            // each table.
            VerifyOrCreateMappingTable(connection);
            // get schemaName for the extracting data
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            foreach (IImportingTable dataTable in data)
            {
                string tableName = dataTable.TableName;

                // generate a random table name
                string actualTableName = Guid.NewGuid().ToString("n");

                using (DbDataReader fileDataSourceTableReader = dataTable.Reader)
                {
                    // A reader with no columns is rejected before any table is created, which also
                    // stops tables that came before it from getting a sibling.
                    if (fileDataSourceTableReader.FieldCount <= 0)
                    {
                        throw new Exception("Error: empty data table detected.");
                    }

                    var command = connection.CreateCommand();
                    // The table is created in the connection's current database; the schema name
                    // is kept only in the mapping table.
                    command.CommandText = BuildCreateTableSql(schemaName, actualTableName, fileDataSourceTableReader);
                    if (mySQLFeatures.FilePrivilegeGranted && mySQLFeatures.LocalInFileEnabled)
                    {
                        // Appended to the CREATE TABLE text so that both run in one batch, only
                        // when the bulk-load path is going to be used.
                        command.CommandText += ";SET GLOBAL local_infile = 1;";
                    }

                    command.ExecuteNonQuery();

                    // Fills the table through either the bulk loader or INSERT batches, depending
                    // on the cached capabilities.
                    InsertData(connectionString, datasourceId, mySQLFeatures, connection, actualTableName,
                        fileDataSourceTableReader);
                }

                // The mapping row is written only after the table is filled, so a failure partway
                // through leaves the new table with no mapping row.
                InsertMappingRecord(connection, schemaName, tableName, actualTableName);
            }

        }
    }

    /// <summary>
    /// Matches the setting name case-insensitively by upper-casing the string; for example
    /// "Server=x;" becomes "Server=x;AllowLoadLocalInfile=true;".
    /// </summary>
    private static string PatchConnectionString(string connectionString)
    {
        if (!connectionString.ToUpper().Contains("ALLOWLOADLOCALINFILE"))
        {
            return connectionString.TrimEnd(';') + ";AllowLoadLocalInfile=true;";
        }
        
        return connectionString;
    }

    /// <summary>
    /// Writes every remaining row into an in-memory UTF-8 stream in LOAD DATA text form: each line
    /// starts with the prefix, every field including the last is followed by the field terminator,
    /// and null is written as \N; for example (1, null, "a&lt;TAB&gt;b") becomes prefix +
    /// "1\t\N\ta\\tb\t" plus the line terminator in escaped form. The caller owns the returned
    /// stream.
    /// </summary>
    private Stream GenerateSourceStream(DbDataReader reader, string linePreifx, string fieldTerminator, string lineTerminator)
    {
        MemoryStream ms = new MemoryStream();
        // The writer is flushed rather than disposed, because disposing a StreamWriter also closes
        // the MemoryStream it returns.
        StreamWriter writer = new StreamWriter(ms, Encoding.UTF8);
        int fieldCount = reader.FieldCount;
        object[] values = new object[fieldCount];
        while (reader.Read())
        {
            reader.GetValues(values);
            writer.Write(linePreifx);
            for (int i = 0; i < fieldCount; i++)
            {
                if (values[i] != null && values[i] != DBNull.Value)
                    writer.Write(values[i] is string s ? EscapeBulkText(s) : Convert.ToString(FormatBulkValue(values[i].GetType(), values[i]), CultureInfo.InvariantCulture));
                else
                    writer.Write(@"\N");
                writer.Write(fieldTerminator);
            }

            writer.Write(lineTerminator);
        }

        writer.Flush();
        // The stream is rewound so the bulk loader reads it from the first byte.
        ms.Seek(0, SeekOrigin.Begin);
        return ms;
    }

    /// <summary>
    /// Escapes text so tabs and line breaks inside a value cannot split fields or lines; backslash
    /// is handled first so the escapes added afterwards are not doubled.
    /// </summary>
    private static string EscapeBulkText(string text)
    {
        return text.Replace(@"\", @"\\").Replace("\t", @"\t").Replace("\n", @"\n").Replace("\r", @"\r");
    }

    /// <summary>
    /// Runs LOAD DATA LOCAL from the stream inside a transaction that is committed only after Load
    /// returns; if Load throws, the transaction is disposed without being committed.
    /// </summary>
    private void MySqlBulkInsert(MySqlConnection connection, string tableName, Stream sourceStream, string linePrefix,
        string fieldTerminator, string lineTerminator)
    {
        using (MySqlTransaction transaction = connection.BeginTransaction())
        {
            MySqlBulkLoader bulkLoader = new MySqlBulkLoader(connection);
            bulkLoader.TableName =tableName;
            bulkLoader.LinePrefix=linePrefix;
            bulkLoader.FieldTerminator=fieldTerminator;
            bulkLoader.LineTerminator=lineTerminator;
            bulkLoader.NumberOfLinesToSkip = 0;
            bulkLoader.SourceStream = sourceStream;
            bulkLoader.ConflictOption = MySqlBulkLoaderConflictOption.None;
            bulkLoader.Priority = MySqlBulkLoaderPriority.Concurrent;
            // Local makes the client send the stream contents, which is why the connection string
            // is patched and local_infile must be on.
            bulkLoader.Local=true;
            bulkLoader.Load();
            transaction.Commit();
        }
    }

    /// <summary>
    /// Names of the mapping table and its columns; the column names are put into SQL without
    /// quoting.
    /// </summary>
    public static readonly string MappingTableName = "MAPPING$_TABLE";
    public static readonly string MappingTableColumn_SchemaName = "SCHEMA_NAME";
    public static readonly string MappingTableColumn_FileTableName = "FILE_TABLE_NAME";
    public static readonly string MappingTableColumn_DatabaseTableName = "DATABASE_TABLE_NAME";

    /// <summary>
    /// Counts INFORMATION_SCHEMA rows for the mapping table in the connection's current database
    /// and creates it with three VARCHAR(50) columns when none is found.
    /// </summary>
    private void VerifyOrCreateMappingTable(MySqlConnection connection)
    {
        // create mapping table
        using MySqlCommand command = connection.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA=" + $"@p1"
                                                                                                    + " AND TABLE_NAME="
                                                                                                    + $"@p2;";
        command.Parameters.AddWithValue("@p1",connection.Database);
        command.Parameters.AddWithValue("@p2",MappingTableName);
        object exec = command.ExecuteScalar();
        // MySQL returns COUNT(*) as a 64-bit integer, so the boxed value is unboxed straight to
        // long.
        Int64 count = (long)exec;

        if (count == 0)
        {
            command.CommandText = $"CREATE TABLE {QuoteIdentifier(MappingTableName)}"
                                  + $" ({MappingTableColumn_SchemaName} VARCHAR(50),"
                                  + $" {MappingTableColumn_FileTableName} VARCHAR(50),"
                                  + $" {MappingTableColumn_DatabaseTableName} VARCHAR(50))";
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Adds one mapping row linking the schema name and source table name to the generated table
    /// name.
    /// </summary>
    private void InsertMappingRecord(MySqlConnection connection, string schemaName, string tableName,
        string actualTableName)
    {
        using MySqlCommand command = connection.CreateCommand();
        command.Parameters.Clear();
        // insert record
        command.CommandText = $"INSERT INTO {QuoteIdentifier(MappingTableName)}"
                              + $" ({MappingTableColumn_SchemaName}, {MappingTableColumn_FileTableName}, {MappingTableColumn_DatabaseTableName})"
                              + $" VALUES (@p2,@p3,@p4)";
        command.Parameters.AddWithValue("@p2",schemaName);
        command.Parameters.AddWithValue("@p3",tableName);
        command.Parameters.AddWithValue("@p4",actualTableName);

        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Builds CREATE TABLE with one column per reader field; GetUniqueColumnName checks each name
    /// against the names already used so duplicate source names still give distinct columns, and
    /// the column type comes from MySqlTypeMapping, whose indexer throws KeyNotFoundException for
    /// an unlisted field type.
    /// </summary>
    protected override string BuildCreateTableSql(string shemaName, string tableName,
        DbDataReader dataReader)
    {
        var builder = new StringBuilder();
        builder.Append($"CREATE TABLE {QuoteIdentifier(tableName)}(");
        var columnNames = new HashSet<string>();
        for (var i = 0; i < dataReader.FieldCount; i++)
        {
            var columnName = GetUniqueColumnName(columnNames, dataReader.GetName(i));
            if (i != 0)
                builder.Append(",");
            builder.Append(QuoteIdentifier(columnName));
            builder.Append(" ");

            Type type = dataReader.GetFieldType(i);
            builder.Append(MySqlTypeMapping._typemapping[type]);
            if (type == typeof(DateTime))
            {
                // DateTime columns get a fixed default date.
                builder.Append(" DEFAULT '0001-01-01 00:00:00'");
            }
                

            columnNames.Add(columnName);
        }

        builder.Append(")");
        return builder.ToString();
    }

    /// <summary>
    /// Renaming changes only the schema name in the mapping rows; the physical tables keep their
    /// generated names.
    /// </summary>
    public override void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion,
        string targetDatasourceId,int targetVersion)
    {
        string sourceSchemaName = GetLocalStorageSchemaName(sourceDatasourceId, sourceVersion);
        string targetSchemaName = GetLocalStorageSchemaName(targetDatasourceId, targetVersion);

        using MySqlConnection connection = new MySqlConnection(connectionString);
        connection.Open();

        
        MySqlCommand command = connection.CreateCommand();
        command.CommandText = $"UPDATE {QuoteIdentifier(MappingTableName)} "
                              + $" SET {MappingTableColumn_SchemaName} = @p6"
                              + $" WHERE {MappingTableColumn_SchemaName} = @p7";
        command.Parameters.AddWithValue("@p6",targetSchemaName);
        command.Parameters.AddWithValue("@p7",sourceSchemaName);
        command.ExecuteNonQuery();

    }

    /// <summary>
    /// Drops every table mapped to any version of the datasource and deletes its mapping row; it
    /// returns false when a drop or delete fails, and the error is logged.
    /// </summary>
    public override bool DropExtractedData(string connectionString, string datasourceId)
    {
        using MySqlConnection con = new MySqlConnection(connectionString);
        con.Open();
        if (con.State != ConnectionState.Open)
            throw new InvalidOperationException("Opened connection is necessary.");
        // find schemas
        IEnumerable<string> schemasToClean = GetAllSchemasOfDatasource(con, datasourceId);
        return ClearLocalStorageSchema(con, schemasToClean);
    }

    /// <param name="con">Database for hosting extraction logic and extraction results.</param>
    private IEnumerable<string> GetAllSchemasOfDatasource(MySqlConnection con, string datasourceId)
    {
        using MySqlCommand command = con.CreateCommand();
        command.CommandText = $"SELECT {MappingTableColumn_DatabaseTableName} "
                              + $"FROM {QuoteIdentifier(MappingTableName)} "
                              + $"WHERE {MappingTableColumn_SchemaName} LIKE @p1";
        // LIKE matches every schema name that starts with "Extracted", the datasource id and "V",
        // followed by anything, so all versions are found.
        command.Parameters.AddWithValue("@p1","Extracted" + datasourceId + "V%");
        using MySqlDataReader reader = command.ExecuteReader();
        // Names are collected into a list before the reader closes, because the drops that follow
        // use the same connection, which cannot run commands while a reader is open.
        var result = new List<string>();
        while (reader.Read())
        {
            result.Add(reader[MappingTableColumn_DatabaseTableName] as string);
        }

        return result;
    }

    /// <summary>
    /// For each table, drops it and then deletes its mapping row; the first failure ends the loop,
    /// leaves earlier drops in place and returns false.
    /// </summary>
    private bool ClearLocalStorageSchema(MySqlConnection localStorageConnection,
        IEnumerable<string> schemas)
    {
        try
        {
            foreach (var schema in schemas)
            {
                using (var command = localStorageConnection.CreateCommand())
                {
                    command.CommandText = "DROP TABLE " + QuoteIdentifier(schema);
                    command.ExecuteNonQuery();
                }

                using (var command = localStorageConnection.CreateCommand())
                {
                    command.CommandText = $"DELETE FROM {QuoteIdentifier(MappingTableName)}"
                                          + $" WHERE {MappingTableColumn_DatabaseTableName} = @p1";
                    command.Parameters.AddWithValue("p1",schema);
                    command.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            this.Logger.LogError(ex, "Clear local storage schema failed.");
            return false;
        }

        return true;
    }

    // support data source incrementally extracting, not for execution for local storing.
    public override void AppendData(string connectionString, string datasourceId, int version,
        IEnumerable<IImportingTable> data)
    {
        // Appends rows to tables that already exist, found through the mapping table; it creates
        // no tables and writes no mapping rows.
        MySQLFeatures mysqlFeatures = GetMySQLFeatures(connectionString);
        using (MySqlConnection connection = new MySqlConnection(
                   PatchConnectionString(connectionString)
               ))
        {
            connection.Open();
            
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            foreach (IImportingTable dataTable in data)
            {
                string tableName = dataTable.TableName;
                // get actual table name from schemaName and fileTableName
                string actualTableName = GetActualName(connectionString, schemaName, tableName);

                DbDataReader fileDataSourceTableReader = dataTable.Reader;
                MySqlCommand command = connection.CreateCommand();
                // The SET GLOBAL statement runs only when both capabilities are present, which is
                // the same condition InsertData uses to pick the bulk path.
                command.CommandText = "SET GLOBAL local_infile = 1;";
                if (mysqlFeatures.FilePrivilegeGranted && mysqlFeatures.LocalInFileEnabled)
                    command.ExecuteNonQuery();
                InsertData(connectionString, datasourceId, mysqlFeatures, connection, actualTableName,
                    fileDataSourceTableReader);
            }
        }
    }

    /// <summary>
    /// Uses the bulk path when both capabilities are present, and INSERT batches otherwise; if an
    /// INSERT batch fails, every table of the datasource is dropped through a new connection and
    /// the original exception is rethrown.
    /// </summary>
    private void InsertData(string connectionString, string datasourceId, MySQLFeatures mySQLFeatures,
        MySqlConnection connection, string actualTableName, DbDataReader fileDataSourceTableReader)
    {
        if (mySQLFeatures.FilePrivilegeGranted && mySQLFeatures.LocalInFileEnabled)
        {
            // Every generated line begins with this character, and the same value is given to the
            // loader as its line prefix.
            const string linePrepfix = "\u2063"; //INVISIBLE SEPARATOR
            const string fieldTerminator = "\t";
            const string lineTerminator = "\n";
            using (Stream stream =
                   GenerateSourceStream(fileDataSourceTableReader, linePrepfix, fieldTerminator, lineTerminator))
            {
                // The table name is passed to the loader already quoted.
                MySqlBulkInsert(connection, QuoteIdentifier(actualTableName), stream, linePrepfix, fieldTerminator,
                    lineTerminator);
            }
        }
        else
        {
            try
            {
                MySqlInsertData(mySQLFeatures, connection, actualTableName, fileDataSourceTableReader);
            }
            catch
            {
                DropExtractedData(connectionString, datasourceId);
                throw;
            }
        }
    }

    /// <summary>
    /// Opens a short-lived connection just for the lookup.
    /// </summary>
    internal static string GetActualName(string connectionString, string schemaName, string tableName)
    {
        using MySqlConnection con = new MySqlConnection(connectionString);
        
        con.Open();
        return GetActualName(con, schemaName, tableName);
    }

    /// <summary>
    /// Returns the generated table name, or null when no mapping row matches; if several rows
    /// match, ExecuteScalar takes the first.
    /// </summary>
    internal static string GetActualName(MySqlConnection connection, string schemaName, string tableName)
    {
        using MySqlCommand command = connection.CreateCommand();
        // In MySQL, && means the same as AND.
        command.CommandText = $"select {MappingTableColumn_DatabaseTableName} from {QuoteIdentifier(MappingTableName)} where {MappingTableColumn_SchemaName} = @p1 && {MappingTableColumn_FileTableName} = @p2";
        command.Parameters.AddWithValue("@p1",schemaName);
        command.Parameters.AddWithValue("@p2",tableName);
        return command.ExecuteScalar()?.ToString();
    }

    /// <summary>
    /// For each table in the definition, resolves the real table and checks that it exists, checks
    /// column names and types with an empty query, counts rows to size the list, then reads every
    /// row into memory and turns tinyint flags into bool; the whole result is built before it is
    /// returned.
    /// </summary>
    public override IEnumerable<(string, IEnumerable<object[]>)> RetrieveDataPack(string connectionString,
        string datasourceId, int version, SchemaDefinition schemaDefinition)
    {
        
        var result = new List<(string, IEnumerable<object[]>)>();
        using (var connection = new MySqlConnection(PatchConnectionString(connectionString)))
        {
            connection.Open();
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            foreach (TableShemaDefination tableSchemaDefinition in schemaDefinition.Tables)
            {
                var actualTableName = GetActualName(connection, schemaName, tableSchemaDefinition.NewTableName);
                ValidateSchemaDefinitionTable(actualTableName, tableSchemaDefinition);
                
                using (var command = connection.CreateCommand())
                {
                    // WHERE 1=0 returns column metadata without transferring any rows.
                    command.CommandText = $"SELECT * FROM {QuoteIdentifier(actualTableName)} WHERE 1=0";
                    using (var reader = command.ExecuteReader())
                    {
                        ValidateSchemaDefinitionColumns(reader, tableSchemaDefinition);
                    }
                }

                Int64 count;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"SELECT COUNT(*) FROM {QuoteIdentifier(actualTableName)}";
                    // The count is used only as the list's starting capacity, so rows added
                    // between the count and the read change nothing else.
                    count = (Int64)command.ExecuteScalar();
                }

                // Collects the positions of columns defined as bool; for columns (int, bool,
                // string, bool) this gives [1, 3].
                int[] booleanFlags = tableSchemaDefinition.Columns
                    .Select((c, i) => (c, i))
                    .Where(tup => tup.c.GetDataType().Item2.Equals(typeof(bool)))
                    .Select(tup => tup.i)
                    .ToArray();

                List<object[]> rows = new List<object[]>((int)count);
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"SELECT * FROM {QuoteIdentifier(actualTableName)}";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object[] data = new object[tableSchemaDefinition.Columns.Count];
                            reader.GetValues(data);
                            for (int i = 0; i < booleanFlags.Length; i++)
                            {
                                int curId = booleanFlags[i];
                                if (data[curId] != null && data[curId] != DBNull.Value && !(data[curId] is bool))
                                {
                                    // A tinyint(1) value comes back as sbyte here, so 1 becomes
                                    // true and 0 becomes false.
                                    data[curId] = (sbyte)data[curId] != 0;
                                }
                            }

                            rows.Add(data);
                        }
                    }
                }

                result.Add((tableSchemaDefinition.NewTableName, rows));
            }
        }

        return result;
    }

    /// <summary>
    /// If emptyRowReader does not match the tableSchemaDefinition this method will generate the related
    /// exception.
    /// </summary>
    private static void ValidateSchemaDefinitionColumns(DbDataReader emptyRowReader,
        TableShemaDefination tableSchemaDefinition)
    {
        // The count is compared first, so the index-based loop below stays within both the reader
        // and the definition.
        if (emptyRowReader.FieldCount != tableSchemaDefinition.Columns.Count)
            throw new InvalidOperationException("Columns of " + tableSchemaDefinition.NewTableName +
                                                " defined on schema definition have a wrong count comparing to extraction database.");
        for (int i = 0; i < tableSchemaDefinition.Columns.Count; ++i)
        {
            ColumnSchemaDefinition columnSchemaDefinition = tableSchemaDefinition.Columns[i];

            if (emptyRowReader.GetName(i) != columnSchemaDefinition.NewColumnName)
                throw new InvalidOperationException($"Column {columnSchemaDefinition.NewColumnName} of table {tableSchemaDefinition.NewTableName} defined on schema definition does not match the" +
                                                    " one in extraction database with position or column name.");

            Type definedType = columnSchemaDefinition.GetDataType().Item2;
            Type actualType = emptyRowReader.GetFieldType(i);
            // A bool column is stored as tinyint(1), which the reader reports as sbyte, so that
            // pairing is accepted.
            if (definedType.Equals(typeof(bool)) && actualType.Equals(typeof(sbyte)))
                continue;
            if (!actualType.Equals(definedType))
                throw new InvalidOperationException($"Data type of column {columnSchemaDefinition.NewColumnName} {definedType.Name} defined on schema definition does not match the" +
                                                    $" one in extraction database: {emptyRowReader.GetFieldType(i).Name}.");
        }
    }

    private static void ValidateSchemaDefinitionTable(string? realTableName, TableShemaDefination tableSchemaDefinition)
    {
        // A missing mapping row gives null; a value equal to DBNull's string form is treated as
        // missing too.
        if (realTableName == null || realTableName == DBNull.Value.ToString())
        {
            throw new InvalidOperationException("Table " + tableSchemaDefinition.NewTableName +
                                                " defined on schema definition not found in extraction database.");
        }
    }
}
