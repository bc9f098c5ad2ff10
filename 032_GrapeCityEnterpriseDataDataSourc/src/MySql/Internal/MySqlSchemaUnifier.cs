using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.MySql.Internal
{
    /// <summary>
    /// Reads information_schema to fill the common schema tables. Restriction slots are catalog,
    /// schema (database), table (or routine) and column; with no schema given the connection's
    /// database is listed, or every user database when the connection names none.
    /// </summary>
    internal class MySqlSchemaUnifier : SchemaUnifierBase
    {
        private const string SystemSchemas = "'mysql', 'information_schema', 'performance_schema', 'sys'";

        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            DataTable schema = CreateEmptySchema(collectionName);
            if (connection.State != ConnectionState.Open)
                connection.Open();

            switch (collectionName.ToLower())
            {
                case "tables":
                case "views":
                    {
                        var tableType = collectionName.ToLower() == "tables" ? "BASE TABLE" : "VIEW";
                        var rawSchema = Query(connection, @"select table_schema, table_name from information_schema.tables where table_type = @table_type",
                            restrictionValues, "table_schema", "table_name", null, " order by table_schema, table_name", ("table_type", tableType));
                        SchemaTableMapping(rawSchema, schema, new List<SchemaMapping>
                        {
                            new SchemaMapping { OriginColumn = "table_schema", TargetColumn = "TableSchema", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "table_name", TargetColumn = "TableName", ValueMapping = o => o }
                        });
                    }
                    break;
                case "columns":
                    {
                        var rawSchema = Query(connection, @"select table_schema, table_name, column_name, data_type, column_type, is_nullable, column_comment from information_schema.columns where 1 = 1",
                            restrictionValues, "table_schema", "table_name", "column_name", " order by table_schema, table_name, ordinal_position");
                        foreach (DataRow row in rawSchema.Rows)
                        {
                            var dataType = row["data_type"] as string;
                            var comment = row["column_comment"] as string;
                            schema.Rows.Add(
                                row["column_name"],
                                FindClrType(dataType, row["column_type"] as string),
                                row["table_schema"],
                                row["table_name"],
                                DBNull.Value,
                                false,
                                StringComparer.InvariantCultureIgnoreCase.Equals("date", dataType) ? "Date" : DBNull.Value,
                                string.IsNullOrEmpty(comment) ? DBNull.Value : comment,
                                StringComparer.InvariantCultureIgnoreCase.Equals("NO", row["is_nullable"] as string),
                                false);
                        }
                    }
                    break;
                case "procedures":
                    {
                        var rawSchema = Query(connection, @"select routine_schema, routine_name from information_schema.routines where routine_type = 'PROCEDURE'",
                            restrictionValues, "routine_schema", "routine_name", null, " order by routine_schema, routine_name");
                        SchemaTableMapping(rawSchema, schema, new List<SchemaMapping>
                        {
                            new SchemaMapping { OriginColumn = "routine_schema", TargetColumn = "ProcedureSchema", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "routine_name", TargetColumn = "ProcedureName", ValueMapping = o => o }
                        });
                    }
                    break;
                case "procedure parameters":
                    {
                        var rawSchema = Query(connection, @"select specific_schema, specific_name, parameter_name, parameter_mode, data_type, dtd_identifier, ordinal_position from information_schema.parameters where routine_type = 'PROCEDURE' and ordinal_position > 0",
                            restrictionValues, "specific_schema", "specific_name", null, " order by specific_schema, specific_name, ordinal_position");
                        foreach (DataRow row in rawSchema.Rows)
                        {
                            var dataType = row["data_type"] as string;
                            schema.Rows.Add(
                                row["specific_name"],
                                row["parameter_name"],
                                FindClrType(dataType, row["dtd_identifier"] as string),
                                StringComparer.InvariantCultureIgnoreCase.Equals("date", dataType) ? "Date" : DBNull.Value,
                                Convert.ToInt32(row["ordinal_position"]),
                                row["parameter_mode"]?.ToString(),
                                row["specific_schema"]);
                        }
                    }
                    break;
                case "foreignkeys":
                    {
                        var rawSchema = Query(connection, @"select table_schema, table_name, column_name, referenced_table_schema, referenced_table_name, referenced_column_name from information_schema.key_column_usage where referenced_table_name is not null",
                            restrictionValues, "table_schema", "table_name", null, null);
                        SchemaTableMapping(rawSchema, schema, new List<SchemaMapping>
                        {
                            new SchemaMapping { OriginColumn = "table_schema", TargetColumn = "Schema", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "table_name", TargetColumn = "Table", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "column_name", TargetColumn = "Column", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "referenced_table_schema", TargetColumn = "ReferencedSchema", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "referenced_table_name", TargetColumn = "ReferencedTable", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "referenced_column_name", TargetColumn = "ReferencedColumn", ValueMapping = o => o }
                        });
                    }
                    break;
                case "uniquecolumns":
                    {
                        // Only unique indexes over a single column count, primary keys included.
                        var rawSchema = Query(connection, @"select table_schema, table_name, max(column_name) as column_name from information_schema.statistics where non_unique = 0",
                            restrictionValues, "table_schema", "table_name", null, " group by table_schema, table_name, index_name having count(*) = 1");
                        SchemaTableMapping(rawSchema, schema, new List<SchemaMapping>
                        {
                            new SchemaMapping { OriginColumn = "table_schema", TargetColumn = "Schema", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "table_name", TargetColumn = "Table", ValueMapping = o => o },
                            new SchemaMapping { OriginColumn = "column_name", TargetColumn = "Column", ValueMapping = o => o }
                        });
                    }
                    break;
                default:
                    throw new GcException(GcErrorCode.ASSERT).AddInfo("CollectionName", collectionName ?? String.Empty);
            }
            return schema;
        }

        /// <summary>
        /// Appends the schema, name and column restrictions to a query that already ends in a WHERE
        /// clause; the values go in as parameters.
        /// </summary>
        private static DataTable Query(DbConnection connection, string sql, string[] restrictionValues,
            string schemaColumn, string nameColumn, string columnColumn, string tail, params (string name, string value)[] parameters)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                var builder = new StringBuilder(sql);
                foreach (var (name, value) in parameters)
                    AddParameter(command, name, value);

                var schemaName = restrictionValues != null && restrictionValues.Length > 1 ? restrictionValues[1] : null;
                if (!string.IsNullOrEmpty(schemaName))
                    builder.Append($" and {schemaColumn} = ").Append(AddParameter(command, "restriction_schema", schemaName));
                else if (!string.IsNullOrEmpty(connection.Database))
                    builder.Append($" and {schemaColumn} = database()");
                else
                    builder.Append($" and {schemaColumn} not in ({SystemSchemas})");

                if (restrictionValues != null && restrictionValues.Length > 2 && !string.IsNullOrEmpty(restrictionValues[2]))
                    builder.Append($" and {nameColumn} = ").Append(AddParameter(command, "restriction_name", restrictionValues[2]));
                if (columnColumn != null && restrictionValues != null && restrictionValues.Length > 3 && !string.IsNullOrEmpty(restrictionValues[3]))
                    builder.Append($" and {columnColumn} = ").Append(AddParameter(command, "restriction_column", restrictionValues[3]));
                builder.Append(tail);

                command.CommandText = builder.ToString();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    var dt = new DataTable();
                    dt.Load(reader);
                    return dt;
                }
            }
        }

        private static string AddParameter(DbCommand command, string name, string value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return "@" + name;
        }

        /// <summary>
        /// The CLR type MySqlConnector reads for a column type. columnType is the full type text,
        /// e.g. "int(10) unsigned" or "tinyint(1)"; unknown types give typeof(object).
        /// </summary>
        internal static Type FindClrType(string dataType, string columnType)
        {
            var unsigned = columnType != null && columnType.IndexOf("unsigned", StringComparison.OrdinalIgnoreCase) >= 0;
            switch (dataType?.ToLowerInvariant())
            {
                case "tinyint":
                    if (columnType != null && columnType.StartsWith("tinyint(1)", StringComparison.OrdinalIgnoreCase))
                        return typeof(bool);
                    return unsigned ? typeof(byte) : typeof(sbyte);
                case "bool":
                case "boolean":
                    return typeof(bool);
                case "smallint":
                    return unsigned ? typeof(ushort) : typeof(short);
                case "mediumint":
                case "int":
                case "integer":
                    return unsigned ? typeof(uint) : typeof(int);
                case "bigint":
                    return unsigned ? typeof(ulong) : typeof(long);
                case "bit":
                    return typeof(ulong);
                case "year":
                    return typeof(int);
                case "float":
                    return typeof(float);
                case "double":
                case "real":
                    return typeof(double);
                case "decimal":
                case "numeric":
                    return typeof(decimal);
                case "date":
                case "datetime":
                case "timestamp":
                    return typeof(DateTime);
                case "time":
                    return typeof(TimeSpan);
                case "char":
                case "varchar":
                case "tinytext":
                case "text":
                case "mediumtext":
                case "longtext":
                case "enum":
                case "set":
                case "json":
                    return typeof(string);
                case "binary":
                case "varbinary":
                case "tinyblob":
                case "blob":
                case "mediumblob":
                case "longblob":
                case "geometry":
                case "point":
                case "linestring":
                case "polygon":
                case "multipoint":
                case "multilinestring":
                case "multipolygon":
                case "geometrycollection":
                    return typeof(byte[]);
                default:
                    return typeof(object);
            }
        }
    }
}
