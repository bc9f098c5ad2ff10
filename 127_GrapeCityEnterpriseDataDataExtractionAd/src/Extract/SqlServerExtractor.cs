using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Microsoft.Extensions.Logging;
using Microsoft.Data.SqlClient;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Extract
{
    /// <summary>
    /// Keeps each extracted version in its own schema "Extracted{id}V{version}", one table per
    /// source table under its own name; the SQL Server adapter reads them back from that schema.
    /// </summary>
    public class SqlServerExtractor : DataExtractorBase
    {
        private static DbCommandBuilder _commandBuilder = new SqlCommandBuilder();

        public SqlServerExtractor(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        public static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

        protected override int GetMaxByteCount()
        {
            return 128;
        }

        public override void ExtractData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            using (var connection = new SqlConnection(connectionString))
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

                            BulkInsert(connection, schemaName, dataTable.TableName, reader);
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

        private static readonly Dictionary<Type, string> _typemapping = new Dictionary<Type, string>
        {
            { typeof(short), "smallint" },
            { typeof(ushort), "int" },
            { typeof(int), "int" },
            { typeof(uint), "bigint" },
            { typeof(long), "bigint" },
            { typeof(ulong), "decimal(20,0)" },
            { typeof(float), "real" },
            { typeof(decimal), "decimal(38,10)" },
            { typeof(double), "float" },
            { typeof(char), "nvarchar(max)" },
            { typeof(string), "nvarchar(max)" },
            { typeof(DateTime), "datetime2" },
            { typeof(bool), "bit" },
            { typeof(DBNull), "nvarchar(max)" }
        };

        /// <summary>
        /// Copies every row of the reader into the table by column position.
        /// </summary>
        private static void BulkInsert(SqlConnection connection, string schemaName, string tableName, DbDataReader reader)
        {
            using (var bulkCopy = new SqlBulkCopy(connection))
            {
                bulkCopy.DestinationTableName = $"{QuoteIdentifier(schemaName)}.{QuoteIdentifier(tableName)}";
                bulkCopy.BatchSize = MaxInsertionRows;
                bulkCopy.BulkCopyTimeout = 0;
                bulkCopy.WriteToServer(reader);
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
                builder.Append(_typemapping[dataReader.GetFieldType(i)]);
                columnNames.Add(columnName);
            }

            builder.Append(")");
            return builder.ToString();
        }

        public override bool DropExtractedData(string connectionString, string datasourceId)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return ClearLocalStorageSchema(connection, GetAllSchemasOfDatasource(connection, datasourceId));
            }
        }

        /// <summary>
        /// Every version of the data source: schemas named "Extracted{id}V...".
        /// </summary>
        private static IEnumerable<string> GetAllSchemasOfDatasource(SqlConnection connection, string datasourceId)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT schema_name FROM information_schema.schemata WHERE schema_name LIKE @p1 + '%'";
                command.Parameters.AddWithValue("p1", $"Extracted{datasourceId}V");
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

        private bool ClearLocalStorageSchema(SqlConnection connection, IEnumerable<string> schemas)
        {
            try
            {
                foreach (var schema in schemas)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = $"DECLARE @sql nvarchar(max) = N''; SELECT @sql += N'DROP TABLE ' + QUOTENAME(TABLE_SCHEMA) + N'.' + QUOTENAME(TABLE_NAME) + N';' FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @p1; EXEC (@sql); DROP SCHEMA {QuoteIdentifier(schema)}";
                        command.Parameters.AddWithValue("p1", schema);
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
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // SQL Server cannot rename a schema: the tables move into a new one and the old one goes.
                    command.CommandText = $"CREATE SCHEMA {QuoteIdentifier(targetSchemaName)}";
                    command.ExecuteNonQuery();
                    command.CommandText = $"DECLARE @sql nvarchar(max) = N''; SELECT @sql += N'ALTER SCHEMA ' + QUOTENAME(@p2) + N' TRANSFER ' + QUOTENAME(TABLE_SCHEMA) + N'.' + QUOTENAME(TABLE_NAME) + N';' FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @p1; EXEC (@sql); DROP SCHEMA {QuoteIdentifier(sourceSchemaName)}";
                    command.Parameters.AddWithValue("p1", sourceSchemaName);
                    command.Parameters.AddWithValue("p2", targetSchemaName);
                    command.ExecuteNonQuery();
                }
            }
        }

        public override void AppendData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (IImportingTable dataTable in data)
                {
                    using (DbDataReader reader = dataTable.Reader)
                    {
                        BulkInsert(connection, schemaName, dataTable.TableName, reader);
                    }
                }
            }
        }

        public override IEnumerable<(string table, IEnumerable<object[]> data)> RetrieveDataPack(string connectionString, string datasourceId, int version, SchemaDefinition schemaDefinition)
        {
            string schemaName = GetLocalStorageSchemaName(datasourceId, version);
            var result = new List<(string, IEnumerable<object[]>)>();
            using (var connection = new SqlConnection(connectionString))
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
