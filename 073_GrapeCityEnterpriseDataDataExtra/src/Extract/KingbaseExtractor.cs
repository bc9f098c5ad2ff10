using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Microsoft.Extensions.Logging;
using Kdbndp;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    /// <summary>
    /// Keeps each extracted version in its own schema "Extracted{id}V{version}", one table per
    /// source table under its own name; the Kingbase adapter reads them back from that schema.
    /// </summary>
    public class KingbaseExtractor : DataExtractorBase
    {
        private static DbCommandBuilder _commandBuilder = new KdbndpCommandBuilder();

        public KingbaseExtractor(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        public static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

        protected override int GetMaxByteCount()
        {
            return 63;
        }

        public override void ExtractData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            using (var connection = new KdbndpConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"CREATE SCHEMA {QuoteIdentifier(schemaName)}";
                    command.ExecuteNonQuery();
                }

                try
                {
                    foreach (IImportingTable dataTable in data)
                    {
                        using (DbDataReader reader = dataTable.Reader)
                        {
                            if (reader.FieldCount <= 0)
                            {
                                throw new Exception("Error: empty data table detected.");
                            }

                            using (var command = connection.CreateCommand())
                            {
                                command.CommandText = BuildCreateTableSql(schemaName, dataTable.TableName, reader);
                                command.ExecuteNonQuery();
                            }

                            new KdbndpBulkInsert(schemaName, dataTable.TableName, reader, GetUniqueColumnName, LoggerFactory).SaveAll(connection);
                        }
                    }
                }
                catch
                {
                    ClearLocalStorageSchema(connection, new[] { schemaName });
                    throw;
                }
            }
        }

        protected override string BuildCreateTableSql(string shemaName, string tableName, DbDataReader dataReader)
        {
            var builder = new StringBuilder();
            builder.Append($"CREATE TABLE {QuoteIdentifier(shemaName)}.{QuoteIdentifier(tableName)}(");
            var columnNames = new HashSet<string>();
            for (var i = 0; i < dataReader.FieldCount; i++)
            {
                var columnName = GetUniqueColumnName(columnNames, dataReader.GetName(i));
                if (i != 0)
                    builder.Append(",");
                builder.Append(QuoteIdentifier(columnName));
                builder.Append(" ");
                builder.Append(KdbndpTypeMapping.FindMapping(dataReader.GetFieldType(i)).DbColumnTypeName);
                columnNames.Add(columnName);
            }

            builder.Append(")");
            return builder.ToString();
        }

        public override bool DropExtractedData(string connectionString, string datasourceId)
        {
            using (var connection = new KdbndpConnection(connectionString))
            {
                connection.Open();
                return ClearLocalStorageSchema(connection, GetAllSchemasOfDatasource(connection, datasourceId));
            }
        }

        /// <summary>
        /// Every version of the data source: schemas named "Extracted{id}V...".
        /// </summary>
        private static IEnumerable<string> GetAllSchemasOfDatasource(KdbndpConnection connection, string datasourceId)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT schema_name FROM information_schema.schemata WHERE schema_name LIKE @p1";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "p1";
                parameter.Value = $"Extracted{datasourceId}V%";
                command.Parameters.Add(parameter);
                var result = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetString(0));
                    }
                }

                return result;
            }
        }

        private bool ClearLocalStorageSchema(KdbndpConnection connection, IEnumerable<string> schemas)
        {
            try
            {
                foreach (var schema in schemas)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = $"DROP SCHEMA IF EXISTS {QuoteIdentifier(schema)} CASCADE";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger?.LogError(ex, "Clear local storage schema failed.");
                return false;
            }

            return true;
        }

        public override void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion, string targetDatasourceId, int targetVersion)
        {
            string sourceSchemaName = GetLocalStorageSchemaName(sourceDatasourceId, sourceVersion);
            string targetSchemaName = GetLocalStorageSchemaName(targetDatasourceId, targetVersion);
            using (var connection = new KdbndpConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"ALTER SCHEMA {QuoteIdentifier(sourceSchemaName)} RENAME TO {QuoteIdentifier(targetSchemaName)}";
                    command.ExecuteNonQuery();
                }
            }
        }

        public override void AppendData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            using (var connection = new KdbndpConnection(connectionString))
            {
                connection.Open();
                foreach (IImportingTable dataTable in data)
                {
                    using (DbDataReader reader = dataTable.Reader)
                    {
                        new KdbndpBulkInsert(schemaName, dataTable.TableName, reader, GetUniqueColumnName, LoggerFactory).SaveAll(connection);
                    }
                }
            }
        }

        public override IEnumerable<(string table, IEnumerable<object[]> data)> RetrieveDataPack(string connectionString, string datasourceId, int version, SchemaDefinition schemaDefinition)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            var result = new List<(string, IEnumerable<object[]>)>();
            using (var connection = new KdbndpConnection(connectionString))
            {
                connection.Open();
                foreach (TableShemaDefination tableSchemaDefinition in schemaDefinition.Tables)
                {
                    var columns = string.Join(",", tableSchemaDefinition.Columns.Select(c => QuoteIdentifier(c.NewColumnName)));
                    var rows = new List<object[]>();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = $"SELECT {columns} FROM {QuoteIdentifier(schemaName)}.{QuoteIdentifier(tableSchemaDefinition.NewTableName)}";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                object[] row = new object[tableSchemaDefinition.Columns.Count];
                                reader.GetValues(row);
                                rows.Add(row);
                            }
                        }
                    }

                    result.Add((tableSchemaDefinition.NewTableName, rows));
                }
            }

            return result;
        }
    }
}
