/*
 * Streams every row of an open DbDataReader into a PostgreSQL table through Npgsql's binary COPY
 * protocol. The constructor fixes the column plan once. For each reader field, in ordinal order,
 * it asks the caller's callback for a unique target column name and picks a writer for that
 * field's type from NpgTypeMapping, so an unsupported field type fails before any data moves.
 * SaveAll then opens a COPY whose column list comes from that same plan, reads each row into an
 * object array and passes each value to its column's writer in the same order. SaveAll consumes
 * the shared reader, so a second call finds it already advanced.
 */
using System.Data.Common;
using System.Data;
using Npgsql;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql.Schema;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Extract
{
    /// <summary>
    /// Keeps a fixed, ordered column plan: entry i in _columns belongs to reader ordinal i, and
    /// both the COPY column list and WriteToStream rely on that match.
    /// </summary>
    internal class NpgBulkInsert
    {
        private readonly ILogger _logger;
        private readonly DbDataReader _reader;
        private NpgTableDef _table { get; set; }
        private List<NpgColumnDef> _columns { get; set; }

        public NpgBulkInsert(string schemaName, string tableName, DbDataReader reader, Func<HashSet<string>, string, string> getUniqueColumnName, ILoggerFactory loggerFactory)
        {
            // Falls back to a no-op logger when no factory is given, so _logger is never null.
            _logger = loggerFactory?.CreateLogger<NpgBulkInsert>() ?? NullLogger<NpgBulkInsert>.Instance;
            this._reader = reader;

            _table = new NpgTableDef()
            {
                Schema = schemaName,
                TableName = tableName
            };

            _columns = new List<NpgColumnDef>();
            // Holds the names accepted so far. The callback receives this set so it can spot a
            // repeated or clashing reader name, and each result is added so later fields are
            // checked against it too.
            HashSet<string> columnNames = new HashSet<string>();

            for (int index = 0; index < reader.FieldCount; index++)
            {
                var unique = getUniqueColumnName(columnNames, reader.GetName(index));
                columnNames.Add(unique);
                // The writer is chosen by the field's exact CLR type from GetFieldType. An
                // unsupported type, such as Guid or byte[], throws InvalidCastException here and
                // stops construction.
                var mapping = NpgTypeMapping.FindMapping(reader.GetFieldType(index));
                AddColumn(unique, mapping.Writer);
            }
        }

        /// <summary>
        /// Synchronous save all.
        /// </summary>
        /// <param name="openConnection"></param>
        public void SaveAll(NpgsqlConnection openConnection)
        {
            // The COPY is opened with the column list from GetCopyCommand, so the server expects
            // exactly _columns.Count values per row, in that order.
            using (var writer = openConnection.BeginBinaryImport(GetCopyCommand()))
            {
                int i = 0;
                while (this._reader.Read())
                {
                    i++;
                    // Sized from the column plan, which has one entry per reader field, so
                    // GetValues fills every slot.
                    object[] dataRow = new object[_columns.Count];
                    this._reader.GetValues(dataRow);

                    // Write to stream
                    WriteToStream(writer, dataRow);
                }
                // Complete commits the import. If an exception leaves the loop first, the importer
                // is disposed without Complete and Npgsql cancels the COPY.
                writer.Complete();
                // i counts the rows read, for example 3 for a reader with three rows, and is
                // logged only after the COPY has completed.
                _logger.LogDebug($"{i} rows written.");
            }
        }

        /// <summary>
        /// Writes one row: StartRow, then one value per column in plan order. Every column gets
        /// either a value or a null from its writer, as binary COPY requires.
        /// </summary>
        private void WriteToStream(NpgsqlBinaryImporter writer, object[] dataRow)
        {
            writer.StartRow();
            for (int columnIndex = 0; columnIndex < this._columns.Count; columnIndex++)
            {
                _columns[columnIndex].Write(writer, dataRow[columnIndex]);
            }
        }

        private void AddColumn(string columnName, Action<NpgsqlBinaryImporter, object> action)
        {
            this._columns.Add(new NpgColumnDef()
            {
                ColumnName = columnName,
                Write = action
            });
        }

        /// <summary>
        /// QuoteIdentifier wraps each name in double quotes, so schema public, table Orders and
        /// columns Id, Name give COPY "public"."Orders"("Id", "Name") FROM STDIN BINARY; and the
        /// mixed case is kept.
        /// </summary>
        private string GetCopyCommand()
        {
            var cmdBuilder = new NpgsqlCommandBuilder();
            var columns = string.Join(", ", _columns.Select(x => cmdBuilder.QuoteIdentifier(x.ColumnName)));
            return $"COPY {this._table.GetFullQualifiedTableName()}({columns}) FROM STDIN BINARY;";
        }
    }

    class NpgColumnDef
    {
        public string ColumnName { get; set; }

        public Action<NpgsqlBinaryImporter, object> Write { get; set; }

        public override string ToString()
        {
            return $"ColumnDefinition (ColumnName = {this.ColumnName}, Serialize = {this.Write})";
        }
    }

    class NpgTableDef
    {
        public string Schema { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// A null, empty or whitespace schema yields only the quoted table name, which PostgreSQL
        /// resolves through the session's search_path.
        /// </summary>
        public string GetFullQualifiedTableName()
        {
            var cmdBuilder = new NpgsqlCommandBuilder();
            if (string.IsNullOrWhiteSpace(this.Schema))
                return cmdBuilder.QuoteIdentifier(this.TableName);
            else
                return $"{cmdBuilder.QuoteIdentifier(this.Schema)}.{cmdBuilder.QuoteIdentifier(this.TableName)}";
        }

        public override string ToString()
        {
            return $"TableDefinition (Schema = {this.Schema}, TableName = {this.TableName})";
        }
    }

    /// <summary>
    /// Each entry pairs a CLR type with a writer delegate. The writer writes null for null or
    /// DBNull, and otherwise writes the value as the PostgreSQL type given in its Write call.
    /// </summary>
    class NpgTypeMapping
    {
        /// <summary>
        /// Each ClrType appears once in this array, so the First call in FindMapping can only ever
        /// match one entry.
        /// </summary>
        static NpgMap[] _mapping = new NpgMap[]
        {
            new NpgMap() {
                ClrType = typeof(short),
                DbColumnTypeName = "int2",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Smallint,
                Writer = (importer, value) =>
                {
                    // The plain cast unboxes, so the boxed value must be exactly a short. The
                    // other direct-cast writers below follow the same rule for their own types.
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((short)value, NpgsqlTypes.NpgsqlDbType.Smallint);
                }
            },
            new NpgMap() {
                ClrType = typeof(ushort),
                DbColumnTypeName = "int4",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer,
                Writer = (importer, value) =>
                {
                    // ushort is widened to int4 because its maximum of 65535 exceeds the smallint
                    // range, so 65535 is written as integer 65535.
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write(Convert.ToInt32(value), NpgsqlTypes.NpgsqlDbType.Integer);
                }
            },
            new NpgMap() {
                ClrType = typeof(int),
                DbColumnTypeName = "int4",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((int)value, NpgsqlTypes.NpgsqlDbType.Integer);
                }
            },
            new NpgMap() {
                ClrType = typeof(uint),
                DbColumnTypeName = "int8",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Bigint,
                Writer = (importer, value) =>
                {
                    // uint likewise goes to int8, since 4294967295 fits in bigint but not in
                    // integer.
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write(Convert.ToInt64(value), NpgsqlTypes.NpgsqlDbType.Bigint);
                }
            },
            new NpgMap() {
                ClrType = typeof(long),
                DbColumnTypeName = "int8",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Bigint,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((long)value, NpgsqlTypes.NpgsqlDbType.Bigint);
                }
            },
            new NpgMap() {
                ClrType = typeof(ulong),
                DbColumnTypeName = "numeric",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Numeric,
                Writer = (importer, value) =>
                {
                    // ulong goes to numeric through decimal, since its maximum of
                    // 18446744073709551615 exceeds bigint.
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write(Convert.ToDecimal(value), NpgsqlTypes.NpgsqlDbType.Numeric);
                }
            },
            new NpgMap() {
                ClrType = typeof(float),
                DbColumnTypeName = "real",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Double,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((float)value, NpgsqlTypes.NpgsqlDbType.Real);
                }
            },
            new NpgMap() {
                ClrType = typeof(decimal),
                DbColumnTypeName = "numeric",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Numeric,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((decimal)value, NpgsqlTypes.NpgsqlDbType.Numeric);
                }
            },
            new NpgMap() {
                ClrType = typeof(double),
                DbColumnTypeName = "float8",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Double,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((double)value, NpgsqlTypes.NpgsqlDbType.Double);
                }
            },
            new NpgMap() {
                ClrType = typeof(char),
                DbColumnTypeName = "text",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text,
                Writer = (importer, value) =>
                {
                    // A char is written as a one-character text value, so 'A' becomes "A".
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write(((char)value).ToString(), NpgsqlTypes.NpgsqlDbType.Text);
                }
            },
            new NpgMap() {
                ClrType = typeof(string),
                DbColumnTypeName = "text",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((string)value, NpgsqlTypes.NpgsqlDbType.Text);
                }
            },
            new NpgMap() {
                ClrType = typeof(DateTime),
                DbColumnTypeName = "timestamp",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Timestamp,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((DateTime)value, NpgsqlTypes.NpgsqlDbType.Timestamp);
                }
            },
            new NpgMap() {
                ClrType = typeof(bool),
                DbColumnTypeName = "boolean",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean,
                Writer = (importer, value) =>
                {
                    if (value == null || value == DBNull.Value)
                        importer.WriteNull();
                    else
                        importer.Write((bool)value, NpgsqlTypes.NpgsqlDbType.Boolean);
                }
            },
            new NpgMap() {
                ClrType = typeof(DBNull),
                DbColumnTypeName = "text",
                NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text,
                Writer = (importer, value) =>
                {
                    // A field typed DBNull carries no data, so every value in it is written as
                    // null, whatever the row holds.
                    importer.WriteNull();
                }
            },
        };

        /// <summary>
        /// Matches by exact Type equality, so a base type or a nullable type does not match any
        /// entry. When nothing matches, InvalidCastException is thrown with the type's name.
        /// </summary>
        public static NpgMap FindMapping(Type clrType)
        {
            var mapping = _mapping.Where(m => m.ClrType.Equals(clrType));
            if (mapping.Any())
            {
                return mapping.First();
            }
            throw new InvalidCastException("Type " + clrType.Name + " is not supported in data extractor.");
        }
    }

    class NpgMap
    {
        public Type ClrType { get; set; }

        public string DbColumnTypeName { get; set; }

        public NpgsqlTypes.NpgsqlDbType NpgsqlDbType { get; set; }

        public Action<NpgsqlBinaryImporter, object> Writer { get; set; }
    }
}
