/*
 * Streams every row of a DbDataReader into a Kingbase table through Kdbndp's binary COPY importer.
 * The constructor walks the reader's fields once, in order, to build the column list with a writer
 * for each field type. SaveAll issues a COPY command built from that same list and hands value i
 * of each row to column i's writer.
 */
using Kdbndp;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    internal class KdbndpBulkInsert
    {
        private readonly ILogger _logger;
        private KdbndpTableDef _table { get; set; }
        private List<KdbndpColumnDef> _columns { get; set; }

        private readonly DbDataReader _reader;

        /// <summary>
        /// The callback receives the names accepted so far and the raw field name, so repeated
        /// source names can get distinct target names. An unsupported field type makes FindMapping
        /// throw here, before any connection is used.
        /// </summary>
        public KdbndpBulkInsert(string schemaName, string tableName, DbDataReader reader, Func<HashSet<string>, string, string> getUniqueColumnName, ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<KdbndpBulkInsert>() ?? NullLogger<KdbndpBulkInsert>.Instance;
            _reader = reader;
            _table = new KdbndpTableDef
            {
                Schema = schemaName,
                TableName = tableName
            };
            _columns = new List<KdbndpColumnDef>();
            var columnNames = new HashSet<string>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var uniqueName = getUniqueColumnName(columnNames, reader.GetName(i));
                columnNames.Add(uniqueName);
                var mapping = KdbndpTypeMapping.FindMapping(reader.GetFieldType(i));
                AddColumn(uniqueName, mapping.Writer);
            }
        }

        public void SaveAll(KdbndpConnection openConnection)
        {

            // Column order in the COPY text matches _columns, which lets WriteToStream write
            // values by position.
            using (var writer = openConnection.BeginBinaryImport(GetCopyCommand()))
            {
                int nLines = 0;
                while (_reader.Read())
                {
                    nLines++;
                    // write row values
                    var rows = new object[_columns.Count];
                    // The buffer has one slot per column, and there is one column per reader
                    // field, so GetValues fills the whole row.
                    _reader.GetValues(rows);
                    WriteToStream(writer, rows);

                }
                // Complete finishes the import; if an exception leaves the loop first, the using
                // block disposes the importer without this call.
                writer.Complete();
                _logger.LogDebug($"{nLines} rows written.");
            }
        }

        private void WriteToStream(KdbndpBinaryImporter writer, object[] dataRow)
        {
            writer.StartRow();
            for (var i = 0; i < _columns.Count; i++)
            {
                _columns[i].Write(writer, dataRow[i]);
            }
        }

        private void AddColumn(string columnName, Action<KdbndpBinaryImporter, object> action)
        {
            _columns.Add(new KdbndpColumnDef()
            {
                ColumnName = columnName,
                Write = action
            });
        }

        private string GetCopyCommand()
        {
            var cmdBuilder = new KdbndpCommandBuilder();
            var columnText = String.Join(", ", _columns.Select(x => cmdBuilder.QuoteIdentifier(x.ColumnName)));
            return $"COPY {_table.GetFullQualifiedTableName()}({columnText}) FROM STDIN BINARY;";
        }
    }
}
