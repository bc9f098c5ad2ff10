/*
 * Copies tabular data from readers into database tables that get random names, and records each
 * one in a mapping table as (schema name, source table name, physical table name). ExtractData
 * makes sure the mapping table exists, then for each incoming table writes a mapping row, builds a
 * CREATE TABLE from the reader's field types, and sends the rows in batched multi-row INSERT
 * statements. AppendData, RenameExtractedData, DropExtractedData and RetrieveDataPack all find the
 * physical tables through the mapping rows, so those rows must stay in step with the tables.
 * RetrieveDataPack checks the stored tables against a schema definition. It then turns stored
 * NUMBER and VARCHAR2 values back into double and bool.
 */
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Dm;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Extract
{
    /// <summary>
    /// Extractor that writes into the database through the Dm provider. It keys all stored data by
    /// the schema name that the base class derives from a data source id and a version.
    /// </summary>
    public class DMExtractor : DataExtractorBase
    {
        /// <summary>
        /// Physical name of the mapping table. It is always passed through QuoteIdentifier, because
        /// the `$` sign would not be valid in an unquoted name.
        /// </summary>
        public static readonly string MappingTableName = "MAPPING$_TABLE";
        public static readonly string MappingTableColumn_SchemaName = "SCHEMA_NAME";
        /// <summary>
        /// The source table name may be up to 50 characters and the physical name up to 30, going
        /// by the column sizes in the CREATE TABLE in VerifyOrCreateMappingTable.
        /// </summary>
        public static readonly string MappingTableColumn_FileTableName = "FILE_TABLE_NAME";
        public static readonly string MappingTableColumn_DatabaseTableName = "DATABASE_TABLE_NAME";


        public DMExtractor(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        /// <summary>
        /// Maps a .NET field type to the column type used in generated CREATE TABLE statements.
        /// uint goes to BIGINT because its range goes past a signed 32-bit integer. bool and DBNull
        /// columns are stored as one-character text. Any type missing from this map makes
        /// BuildCreateTableSql throw.
        /// </summary>
        private static Dictionary<Type, string> _typeStringMapping = new Dictionary<Type, string>()
        {
            { typeof(short), "INTEGER" },
            { typeof(ushort), "INTEGER" },
            { typeof(int), "INTEGER" },
            { typeof(uint), "BIGINT" },
            { typeof(long), "BIGINT" },
            { typeof(ulong), "BIGINT" },
            { typeof(float), "NUMBER" },
            { typeof(decimal), "NUMBER" },
            { typeof(double), "NUMBER" },
            { typeof(char), "CHAR" },
            { typeof(string), "VARCHAR2(8188)" },
            { typeof(DateTime), "TIMESTAMP" },
            { typeof(bool), "VARCHAR2(1)" },
            { typeof(DBNull), "VARCHAR2(1)" },
        };

        private static Dictionary<Type, DmDbType> _typeEnumMapping = new Dictionary<Type, DmDbType>()
        {
            { typeof(short), DmDbType.Int16 },
            { typeof(ushort), DmDbType.UInt16 },
            { typeof(int), DmDbType.Int32 },
            { typeof(uint), DmDbType.UInt32 },
            { typeof(long), DmDbType.Int64 },
            { typeof(ulong), DmDbType.UInt64 },
            { typeof(float), DmDbType.Float },
            { typeof(decimal), DmDbType.Decimal },
            { typeof(double), DmDbType.Double },
            { typeof(char), DmDbType.Char },
            { typeof(string), DmDbType.VarChar },
            { typeof(DateTime), DmDbType.DateTime },
            { typeof(bool), DmDbType.VarChar },
            { typeof(DBNull), DmDbType.VarChar },
        };

        /// <summary>
        /// Shared builder, used here only to quote identifiers.
        /// </summary>
        private static DbCommandBuilder _commandBuilder = new DmCommandBuilder();

        /// <summary>
        /// All table and column names in generated SQL go through this method. The quoting lets
        /// GUID-based names that start with a digit, and names that differ only by case, be used as
        /// identifiers.
        /// </summary>
        internal static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

        /// <summary>
        /// Fixed value of 128 returned to the base class.
        /// </summary>
        protected override int GetMaxByteCount()
        {
            return 128;
        }

        /// <summary>
        /// Creates the mapping table the first time an extraction runs on a database, so that later
        /// inserts into it can succeed.
        /// </summary>
        private static void VerifyOrCreateMappingTable(DmConnection connection)
        {
            using DbCommand command = connection.CreateCommand();
            // 检查
            command.CommandText = $"SELECT count(*) FROM user_tables WHERE table_name= :p1";
            // The table name is bound as a parameter rather than spliced in. It is compared to
            // user_tables.table_name exactly as written, case included.
            var p1 = command.CreateParameter();
            p1.ParameterName = ":p1";
            p1.Value = MappingTableName ?? "";
            command.Parameters.Add(p1);
            object count = command.ExecuteScalar();

            // The unboxing cast works only if the provider returns COUNT(*) as a boxed long. Any
            // other boxed type would throw InvalidCastException here.
            if ((long)count == 0)
            {
                // The check's parameter must be removed before the same command runs the DDL,
                // which takes no parameters.
                command.Parameters.Clear();
                // The 30-character DATABASE_TABLE_NAME matches the 30-character GUID-based names
                // made in ExtractData.
                command.CommandText = $"CREATE TABLE {QuoteIdentifier(MappingTableName)} ({MappingTableColumn_SchemaName} VARCHAR2(50), {MappingTableColumn_FileTableName} VARCHAR2(50), {MappingTableColumn_DatabaseTableName} VARCHAR2(30))";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a single CREATE TABLE statement with one column per reader field, in reader
        /// order, using the quoted table name. The shemaName argument does not appear in the SQL.
        /// For example, fields (int Id, string Name) give CREATE TABLE "t"("Id" INTEGER,"Name"
        /// VARCHAR2(8188)), with the quote style set by the command builder.
        /// </summary>
        protected override string BuildCreateTableSql(string shemaName, string tableName, DbDataReader dataReader)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"CREATE TABLE {QuoteIdentifier(tableName)}(");
            // Holds the names already used, so that GetUniqueColumnName can keep duplicate header
            // names from clashing.
            HashSet<string> columnNames = new HashSet<string>();
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                // A comma goes before every column except the first, so the list has no leading or
                // trailing comma.
                var currentName = GetUniqueColumnName(columnNames, dataReader.GetName(i));
                if (i != 0)
                {
                    sql.Append(",");
                }
                sql.Append(QuoteIdentifier(currentName));
                sql.Append(" ");
                var type = dataReader.GetFieldType(i);
                // Reader types not found in _typeStringMapping stop the whole statement with
                // InvalidCastException.
                if (!_typeStringMapping.TryGetValue(type, out string columnType))
                {
                    // Not enough to throw exception, Because you just need to add it in Dictionary.
                    throw new InvalidCastException("Type " + type.Name + " is not supported in data extractor.");
                }
                sql.Append(columnType);
                // The name is added only after it has been written, so a later duplicate is
                // checked against it.
                columnNames.Add(currentName);
            }

            sql.Append(")");
            return sql.ToString();
        }

        /// <summary>
        /// Opens a single connection for the whole run. Each table gets its mapping row, its table
        /// and its data, in that order, and the commit comes only after every table has been
        /// processed.
        /// </summary>
        public override void ExtractData(string connectionString, string datasourceId, int version,
            IEnumerable<IImportingTable> data)
        {
            using var connection = new DmConnection(connectionString);
            connection.Open();
            using var transaction = connection.BeginTransaction();
            {
                // The default schema is led by "Extracted" like Extracted1_0.
                VerifyOrCreateMappingTable(connection);

                // The schema holding the extraction database
                string localStorageSchema = DataExtractorBase.GetLocalStorageSchemaName(datasourceId, version);
                // Each table's reader is disposed at the end of its own loop pass, once its rows
                // have been inserted.
                foreach (var table in data)
                {
                    // The physical name is the 32-character "N" form of a new GUID with its first
                    // 2 characters dropped, which leaves 30 hex characters. Two source tables
                    // whose names differ only by case therefore never share a physical table.
                    var tableName = table.TableName;
                    // Sometimes its table may have the same name but in different case and it will cause failure.

                    // Using guid helps us to solve it.
                    string guidedName = Guid.NewGuid().ToString("N").Substring(2);
                    // The table has no other comparative rule other than the table diaplay name has uniq on the website.

                    // Create mapping record
                    InsertMappingRecord(connection, localStorageSchema, tableName, guidedName);

                    using DmCommand command = new DmCommand { Connection = connection };

                    // Get the data from csv
                    using DbDataReader fileDataSourceTableReader = table.Reader;
                    // Construct to create table SQL
                    string createTableSql = BuildCreateTableSql(null, guidedName, fileDataSourceTableReader);
                    // The same reader is later read by InsertData, so only its schema (FieldCount,
                    // names, types) may be used here, and no rows may be consumed.
                    command.CommandText = createTableSql;
                    // Crate it in dm.
                    command.ExecuteNonQuery();

                    // Clears any parameters from the command before it is reused for the INSERT
                    // batches, whose values are written into the SQL text.
                    command.Parameters.Clear();
                    // Bulk insert it.
                    InsertData(command, guidedName, fileDataSourceTableReader);
                }
                // A failure in any earlier table throws before this point, so the commit is
                // skipped.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Reads every row from the reader and sends it as literal values in multi-row INSERT ...
        /// VALUES (...),(...) statements of up to MaxInsertionRows rows each. For example, with
        /// MaxInsertionRows = 100 and 250 rows, two full statements run inside the loop and the
        /// last 50 rows run after it. The values are written in reader field order, so the target
        /// table's columns must be in that same order, as BuildCreateTableSql makes them.
        /// </summary>
        private void InsertData(DmCommand command, string actualTableName, DbDataReader fileDataSourceTableReader)
        {
            StringBuilder insertSql = new StringBuilder();
            // The prefix is kept as basicInsertSql so that each new batch can be rebuilt from it
            // after a flush.
            insertSql.Append($"INSERT INTO {QuoteIdentifier(actualTableName)} VALUES ");

            // One entry per field. Item1 is true for DBNull, string and char fields, and Item2 is
            // true for DateTime fields. Any other type, bool included, is written unquoted.
            List<(bool, bool)> fieldType = new List<(bool, bool)>();
            // True stands for string type, False stand for Numeric Type
            int fieldCount = fileDataSourceTableReader.FieldCount;
            var charType = new[] { typeof(DBNull), typeof(string), typeof(char) };
            for (var c = 0; c < fieldCount; c++)
            {
                var t = fileDataSourceTableReader.GetFieldType(c);
                fieldType.Add((charType.Contains(t), typeof(DateTime) == t));
            }
            // The field types are read once here, before any rows, so the per-row code only looks
            // them up by index.
            string basicInsertSql = insertSql.ToString();
            Stopwatch watch = Stopwatch.StartNew();
            int count = 0;
            int currentInsertCount = 0;
            // A single buffer is reused for every row. GetValues overwrites it each time, and it
            // holds fieldCount entries.
            var values = new object[fieldCount];
            while (fileDataSourceTableReader.Read())
            {
                // The first row of a batch has no leading comma. Every later row adds ",(" in the
                // else branch.
                if (currentInsertCount == 0)
                {
                    fileDataSourceTableReader.GetValues(values);
                    insertSql.Append("(");
                    // Null and DBNull both become the SQL keyword null, whatever the column type.
                    if (values[0] == null || values[0] == DBNull.Value)
                    {
                        insertSql.Append("null");
                    }
                    else
                    {
                        if (fieldType[0].Item2)
                        {
                            // DateTime values go in as quoted text with six fractional digits,
                            // which keeps microsecond precision.
                            insertSql.AppendFormat("'{0}'", ((DateTime)values[0]).ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                        }
                        else if (fieldType[0].Item1)
                        {
                            // Doubling single quotes keeps the literal closed at the right place.
                            // For example, it's becomes 'it''s'.
                            insertSql.AppendFormat("'{0}'", values[0].ToString().Replace("'", "''"));
                        }
                        else
                        {
                            // Invariant formatting keeps a period as the decimal separator. For
                            // example, 1.5 is written as 1.5 even under a culture that uses a
                            // comma.
                            insertSql.AppendFormat(CultureInfo.InvariantCulture, "{0}", values[0]);
                        }
                    }

                    // Fields after the first get a leading comma, which matches the separator
                    // layout of the first value.
                    for (int i = 1; i < fieldCount; i++)
                    {
                        if (values[i] == null || values[i] == DBNull.Value)
                        {
                            insertSql.Append($",null");
                        }
                        else if (fieldType[i].Item2)
                        {
                            insertSql.AppendFormat(",'{0}'", ((DateTime)values[i]).ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                        }
                        else if (fieldType[i].Item1)
                        {
                            insertSql.AppendFormat(",'{0}'", values[i].ToString().Replace("'", "''"));
                        }
                        else
                        {
                            insertSql.AppendFormat(CultureInfo.InvariantCulture, ",{0}", values[i]);
                        }
                    }

                    insertSql.Append(")");
                    count++;
                    currentInsertCount++;
                }
                else
                {
                    fileDataSourceTableReader.GetValues(values);
                    // Continues the current batch. Apart from the ",(" prefix, the value
                    // formatting here is the same as for the first row of a batch.
                    insertSql.Append(",(");
                    if (values[0] == null || values[0] == DBNull.Value)
                    {
                        insertSql.Append("null");
                    }
                    else
                    {
                        if (fieldType[0].Item2)
                        {
                            insertSql.AppendFormat("'{0}'", ((DateTime)values[0]).ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                        }
                        else if (fieldType[0].Item1)
                        {
                            insertSql.AppendFormat("'{0}'", values[0].ToString().Replace("'", "''"));
                        }
                        else
                        {
                            insertSql.AppendFormat(CultureInfo.InvariantCulture, "{0}", values[0]);
                        }
                    }

                    for (int i = 1; i < fieldCount; i++)
                    {
                        if (values[i] == null || values[i] == DBNull.Value)
                        {
                            insertSql.Append($",null");
                        }
                        else if (fieldType[i].Item2)
                        {
                            insertSql.AppendFormat(",'{0}'", ((DateTime)values[i]).ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                        }
                        else if (fieldType[i].Item1)
                        {
                            insertSql.AppendFormat(",'{0}'", values[i].ToString().Replace("'", "''"));
                        }
                        else
                        {
                            insertSql.AppendFormat(CultureInfo.InvariantCulture, ",{0}", values[i]);
                        }
                    }

                    insertSql.Append(")");
                    count++;
                    currentInsertCount++;

                    // The batch size is checked only on this branch, once a row has been added to
                    // a batch that was already started.
                    if (currentInsertCount == MaxInsertionRows)
                    {
                        command.CommandText = insertSql.ToString();
                        command.ExecuteNonQuery();
                        currentInsertCount = 0;
                        // After a flush the builder is reset to the bare prefix and the counter to
                        // 0, so the next row takes the first-row branch again.
                        insertSql.Clear();
                        insertSql.Append(basicInsertSql);
                    }
                }
            }
            // Sends the partial final batch. An empty reader builds no batch and runs no INSERT.
            if (currentInsertCount != 0)
            {
                command.CommandText = insertSql.ToString();
                command.ExecuteNonQuery();
            }
            watch.Stop();
        }

        /// <summary>
        /// Writes one mapping row that links a schema name and a source table name to a physical
        /// table. ExtractData calls it before the physical table is created.
        /// </summary>
        private static void InsertMappingRecord(DmConnection connection, string schemaName, string tableName, string databaseTableName)
        {
            using DmCommand command = new DmCommand
            {
                Connection = connection,
            };
            command.Parameters.Clear();
            // All three values are bound as parameters, so table names containing quotes cannot
            // break this statement.
            command.CommandText = $"INSERT INTO {QuoteIdentifier(MappingTableName)} (SCHEMA_NAME, FILE_TABLE_NAME, DATABASE_TABLE_NAME) VALUES (:p2,:p3,:p4)";
            command.Parameters.Add(CreateDbParameter(command, "p2", schemaName));
            command.Parameters.Add(CreateDbParameter(command, "p3", tableName));
            command.Parameters.Add(CreateDbParameter(command, "p4", databaseTableName));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every table recorded for a data source, for all its versions, then deletes their
        /// mapping rows. Any exception along the way makes it return false instead of throwing.
        /// </summary>
        public override bool DropExtractedData(string connectionString, string datasourceId)
        {
            try
            {
                // In this method, the schema name is sure to be same

                List<string> actualTables = new List<string>();

                // LIKE with "Extracted" + datasourceId + "V%" matches every version of the data
                // source.
                var getActualTableNameSql = $"SELECT {MappingTableColumn_DatabaseTableName} FROM {QuoteIdentifier(MappingTableName)} WHERE {MappingTableColumn_SchemaName} LIKE :p5";
                // Both statements use the same :p5 pattern, so the parameter added once can serve
                // for both.
                var deleteMappingRecordSql = $"DELETE FROM {QuoteIdentifier(MappingTableName)} WHERE {MappingTableColumn_SchemaName} LIKE :p5";
                using (DmConnection connection = new DmConnection(connectionString))
                {
                    connection.Open();
                    // One command is reused for the select, the delete and every drop. Its p5
                    // parameter stays attached throughout.
                    DmCommand command = new DmCommand
                    {
                        Connection = connection
                    };

                    command.CommandText = getActualTableNameSql;
                    // The pattern matches every schema name beginning with "Extracted", then the
                    // data source id, then "V". The LIKE wildcards _ and % inside the id are not
                    // escaped.
                    command.Parameters.Add(CreateDbParameter(command, "p5", "Extracted" + datasourceId + "V%"));
                    // The physical names are all read first, and the reader is disposed before the
                    // same connection runs the delete and the drops.
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            actualTables.Add(reader.GetString(0));
                        }
                    }
                    // The mapping rows are deleted before the tables are dropped. If a drop then
                    // fails, the method returns false, and the rows already deleted stay deleted,
                    // because no transaction is used.
                    command.CommandText = deleteMappingRecordSql;
                    command.ExecuteNonQuery();

                    // Drops each physical table found in the mapping rows read above.
                    foreach (var name in actualTables)
                    {
                        command.CommandText = $"DROP TABLE {QuoteIdentifier(name)}";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // All exceptions are swallowed, so a caller sees only false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves stored data to a new data source id and version by rewriting the schema name in
        /// the mapping rows. The physical GUID-named tables stay as they are.
        /// </summary>
        public override void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion,
            string targetDatasourceId, int targetVersion)
        {
            var sourceSchemaName = DataExtractorBase.GetLocalStorageSchemaName(sourceDatasourceId, sourceVersion);
            var targetSchemaName = DataExtractorBase.GetLocalStorageSchemaName(targetDatasourceId, targetVersion);
            // Every mapping row whose schema matches the source is moved, one per table. If no row
            // matches, nothing changes and no error is raised.
            var sql = $"UPDATE {QuoteIdentifier(MappingTableName)} SET {MappingTableColumn_SchemaName} = :p6 WHERE {MappingTableColumn_SchemaName} = :p7";
            using DmConnection connection = new DmConnection(connectionString);
            connection.Open();
            DmCommand command = new DmCommand(sql, connection);
            command.CommandText = sql;
            command.Parameters.Add(CreateDbParameter(command, "p6", targetSchemaName));
            command.Parameters.Add(CreateDbParameter(command, "p7", sourceSchemaName));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// insert the data into exist extracted database
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="datasourceId"></param>
        /// <param name="version"></param>
        /// <param name="data">Every table data have the corresponding column info.</param>
        public override void AppendData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data)
        {
            // Adds rows to tables that already exist, by looking up each source table's physical
            // name in the mapping rows for this schema.
            using var connection = new DmConnection(connectionString);
            connection.Open();
            using var transaction = connection.BeginTransaction();
            {
                // The schema holding the extraction database
                string localStorageSchema = DataExtractorBase.GetLocalStorageSchemaName(datasourceId, version);
                foreach (var table in data)
                {
                    // Each lookup below passes the connection string, so it opens a separate
                    // connection apart from the one holding the transaction.
                    var tableName = table.TableName;

                    // The actaul Name
                    var actualName = GetActualName(connectionString, localStorageSchema, tableName);

                    using DmCommand command = new DmCommand() { Connection = connection };
                    // Get the data from csv
                    using DbDataReader fileDataSourceTableReader = table.Reader;
                    // Bulk insert it.
                    InsertData(command, actualName, fileDataSourceTableReader);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Convenience overload that opens its own short-lived connection for one lookup.
        /// </summary>
        internal static string GetActualName(string connectionString, string schemaName, string tableName)
        {
            using DmConnection connection = new DmConnection(connectionString);
            connection.Open();
            return GetActualName(connection, schemaName, tableName);
        }

        /// <summary>
        /// Looks up the physical table for a schema and source table name pair, with an exact,
        /// case-sensitive match on both.
        /// </summary>
        internal static string GetActualName(DmConnection connection, string schemaName, string tableName)
        {
            var getActualTableNameSql = $"SELECT {MappingTableColumn_DatabaseTableName} FROM {QuoteIdentifier(MappingTableName)} WHERE {MappingTableColumn_SchemaName} = :p1 AND {MappingTableColumn_FileTableName} = :p2";
            using DmCommand command = new DmCommand(getActualTableNameSql, connection);
            command.Parameters.Add(CreateDbParameter(command, ":p1", schemaName));
            command.Parameters.Add(CreateDbParameter(command, ":p2", tableName));
            // Returns null when no mapping row matches. If several rows match, ExecuteScalar takes
            // the first column of the first row.
            return command.ExecuteScalar()?.ToString();
        }

        /// <summary>
        /// Creates a parameter from the command. It does not add it to the command's collection, so
        /// each caller adds it itself.
        /// </summary>
        private static DbParameter CreateDbParameter(DmCommand command, string parameterName, object value)
        {
            DbParameter p = command.CreateParameter();
            p.ParameterName = parameterName;
            p.Value = value;
            return p;
        }

        /// <summary>
        /// Loads every table in the schema definition completely into memory. Each table is checked
        /// for existence, column count, names and types first. Because the list is built before
        /// returning, the connection can be disposed at the end of the method without affecting the
        /// caller.
        /// </summary>
        public override IEnumerable<(string table, IEnumerable<object[]> data)> RetrieveDataPack(string connectionString, string datasourceId, int version, SchemaDefinition schemaDefinition)
        {
            List<(string TableName, IEnumerable<object[]> Rows)> result = new List<(string TableName, IEnumerable<object[]> Rows)>();
            using DmConnection connection = new DmConnection(connectionString);
            connection.Open();

            var localStorageSchema = DataExtractorBase.GetLocalStorageSchemaName(datasourceId, version);
            foreach (var tableShemaDef in schemaDefinition.Tables)
            {
                // The definition's NewTableName is used as the source table name for the mapping
                // lookup.
                var actualTableName = GetActualName(connection, localStorageSchema, tableShemaDef.NewTableName);
                ValidateSchemaDefinitionTable(actualTableName, tableShemaDef);

                // Load emptyRowReader to validate schema definition
                using (var emptyRowCommand = connection.CreateCommand())
                {
                    // WHERE 1=0 returns no rows but still exposes the column names and types for
                    // validation.
                    emptyRowCommand.CommandText = $"SELECT * FROM {QuoteIdentifier(actualTableName)} WHERE 1=0";
                    using var emptyRowReader = emptyRowCommand.ExecuteReader();
                    ValidateSchemaDefinitionColumns(emptyRowReader, tableShemaDef);
                }

                long tableRowCount;
                using (var countRowCommand = connection.CreateCommand())
                {
                    countRowCommand.CommandText = $"SELECT COUNT(*) FROM {QuoteIdentifier(actualTableName)}";
                    // The count is used only to size the list ahead of time. The cast assumes
                    // COUNT(*) comes back as a boxed long.
                    tableRowCount = (long)countRowCommand.ExecuteScalar();
                }

                // These are positions in the definition, and validation has already matched them
                // to the stored column positions.
                int[] indexOfDoubleFields = tableShemaDef.Columns.Select((c, i) => (c, i)).Where(tup => tup.c.GetDataType().Item2.Equals(typeof(double))).Select(tup => tup.i).ToArray();
                int[] indexOfBoolFields = tableShemaDef.Columns.Select((c, i) => (c, i)).Where(tup => tup.c.GetDataType().Item2.Equals(typeof(bool))).Select(tup => tup.i).ToArray();

                // The (int) conversion is unchecked, so a count above int.MaxValue would wrap
                // around.
                List<object[]> lstRowData = new List<object[]>((int)tableRowCount);
                int columnCount = tableShemaDef.Columns.Count;
                using (var actualTableDataCommand = connection.CreateCommand())
                {
                    actualTableDataCommand.CommandText = $"SELECT * FROM {QuoteIdentifier(actualTableName)}";
                    using var actualTableDataReader = actualTableDataCommand.ExecuteReader();
                    while (actualTableDataReader.Read())
                    {
                        // A new array is made for each row because each one is kept in the result.
                        // The earlier column-count check makes its length match FieldCount.
                        object[] row = new object[columnCount];
                        actualTableDataReader.GetValues(row);

                        // Cast for list type
                        for (int i = 0; i < indexOfDoubleFields.Length; i++)
                        {
                            int index = indexOfDoubleFields[i];
                            if (row[index] != null && row[index] != DBNull.Value)
                            {
                                // Double columns are stored as NUMBER and read back as decimal, so
                                // they are converted back to double here.
                                row[index] = Convert.ToDouble(row[index]);
                            }
                        }

                        for (int i = 0; i < indexOfBoolFields.Length; i++)
                        {
                            int index = indexOfBoolFields[i];
                            if (row[index] != null && row[index] != DBNull.Value)
                            {
                                string value = row[index].ToString();
                                // Bool columns are stored as one-character text. Only "1" becomes
                                // true, and any other non-null text becomes false.
                                row[index] = value == "1" ? true : false;
                            }
                        }

                        lstRowData.Add(row);
                    }
                }
                result.Add((tableShemaDef.NewTableName, lstRowData));
            }
            return result;
        }

        #region Validation
        /// <summary>
        /// Requires the stored table to have exactly the definition's columns, in the same order
        /// and with the same names. Types must match exactly, except that double is accepted for a
        /// decimal column and bool for a string column, because of how the extractor stores them.
        /// </summary>
        private static void ValidateSchemaDefinitionColumns(DbDataReader emptyRowReader, TableShemaDefination tableSchemaDefinition)
        {
            // A mismatch in column count is reported before any per-column checks run.
            if (emptyRowReader.FieldCount != tableSchemaDefinition.Columns.Count)
            {
                throw new InvalidOperationException("Columns of " + tableSchemaDefinition.NewTableName + " defined on schema definition have a wrong count comparing to extraction database.");
            }

            for (int i = 0; i < tableSchemaDefinition.Columns.Count; i++)
            {
                // Columns are compared by position, so a reordered definition fails even if every
                // name exists.
                var definitionColumn = tableSchemaDefinition.Columns[i];

                // Assume that user may update this to match Extracted database
                if (emptyRowReader.GetName(i) != definitionColumn.NewColumnName)
                {
                    throw new InvalidOperationException($"Column {definitionColumn.NewColumnName} of table {tableSchemaDefinition.NewTableName} defined on schema definition does not match the one in extraction database with position or column name.");
                }
                // Item2 of GetDataType is the .NET type the definition expects for the column.
                var type = definitionColumn.GetDataType().Item2;
                bool match = false;
                var actualType = emptyRowReader.GetFieldType(i);
                // cast is required.
                if (type.Equals(typeof(double)))
                {
                    // For example, a definition column of type double passes only when the stored
                    // column reads as decimal.
                    if (actualType.Equals(typeof(decimal)))
                    {
                        match = true;
                    }
                }
                else if (type.Equals(typeof(bool)))
                {
                    // A definition column of type bool passes only when the stored column reads as
                    // string.
                    if (actualType.Equals(typeof(string)))
                    {
                        match = true;
                    }
                }
                else if (actualType.Equals(type))
                {
                    match = true;
                }

                // Any other mismatch stops the load with InvalidOperationException.
                if (!match)
                {
                    throw new InvalidOperationException($"Data type of column {definitionColumn.NewColumnName} {type.Name} defined on schema definition does not match the one in extraction database: {emptyRowReader.GetFieldType(i).Name}.");
                }
            }
        }

        /// <summary>
        /// Rejects a lookup result that is null, meaning no mapping row was found, or that equals
        /// the text form of DBNull.
        /// </summary>
        private static void ValidateSchemaDefinitionTable(string? realTableName, TableShemaDefination tableSchemaDefinition)
        {
            if (realTableName == null || realTableName == DBNull.Value.ToString())
            {
                throw new InvalidOperationException("Table " + tableSchemaDefinition.NewTableName + " defined on schema definition not found in extraction database.");
            }
        }
        #endregion
    }
}
