/*
 * Answers schema requests for tables, columns and views by querying ClickHouse's system.tables and
 * system.columns. The rows are copied into the unified schema table the common layer expects.
 * UnifySchema reads the restriction values and picks the collection. It builds SQL through
 * CreateSQLForTable, CreateSQLForColumns or CreateSQLForViews, which share CreateWhereClause and
 * CreateCondition for filters. It loads the rows with CreateDataTable and maps source columns to
 * target columns through SchemaMapping lists. Foreign keys and unique columns come back as empty
 * tables, and any other collection name throws.
 */
using ClickHouse.Client.Utility;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.ClickHouse
{
    internal class ClickHouseSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            //“Database”, “Schema”, “Table”,“Other”
            //https://clickhouse.com/docs/en/operations/system-tables/
            string databaseName = string.Empty;
            string schemaName = string.Empty;
            string tableName = string.Empty;
            string otherName = string.Empty;

            // Restrictions are used only when exactly four values arrive. Otherwise all are
            // ignored, and only the connection's current database filters the results.
            if (restrictionValues != null && restrictionValues.Length == 4)
            {
                databaseName = restrictionValues[0];
                // An empty schema restriction also falls back to the current database. For
                // example, {"sales", "", "orders", null} on a connection to "default" filters on
                // database 'sales' OR 'default', plus the table name 'orders'.
                schemaName = string.IsNullOrEmpty(restrictionValues[1]) ? connection.Database : restrictionValues[1];
                tableName = restrictionValues[2];
                otherName = restrictionValues[3];
            }
            else
            {
                schemaName = connection.Database;
            }

            // The empty result table is built before the switch, so the accepted but unqueried
            // collections can return it with no rows.
            var dsTable = CreateEmptySchema(collectionName);

            // Lower-casing makes "Tables", "TABLES" and "tables" select the same case.
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        var command = connection.CreateCommand();
                        command.CommandText = this.CreateSQLForTable(databaseName, schemaName, tableName, otherName);
                        // The using declaration disposes the reader when the case block ends.
                        using var reader = command.ExecuteReader();
                        var tables = this.CreateDataTable(reader);
                        // ClickHouse databases fill the TableSchema role, since the restriction
                        // logic treats database and schema as the same level.
                        var targetMapping = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "database",
                                TargetColumn = "TableSchema",
                                ValueMapping = o =>o
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "name",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(tables, dsTable, targetMapping);
                        break;
                    }
                case "columns":
                    {
                        var command = connection.CreateCommand();
                        command.CommandText = CreateSQLForColumns(databaseName, schemaName, tableName, otherName);
                        using var reader = command.ExecuteReader();
                        var tables = this.CreateDataTable(reader);
                        // The ClickHouse type column feeds three targets: a CLR type, a date
                        // marker and a time-zone flag that is false for every row.
                        var targetMapping = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "name",
                                TargetColumn = "ColumnName",
                                ValueMapping = o =>o
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "type",
                                TargetColumn = "DataType",
                                ValueMapping = o =>{
                                    // If no mapping matches the type string, the null-conditional
                                    // yields null for DataType.
                                    var value = ClickHouseDataTypeMappings.FindMapping(o as string)?.ClrType;
                                    return value ;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "database",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "table",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "type",
                                TargetColumn = "TypeSupplement",
                                ValueMapping = o =>
                                {
                                    // Only the type "Date", in any letter case, is marked. "Date"
                                    // gives "Date", while "DateTime" or "Nullable(Date)" give
                                    // DBNull.
                                    if (StringComparer.InvariantCultureIgnoreCase.Equals("date", (o as string).ToLower()))
                                    {
                                        return "Date";
                                    }
                                    return DBNull.Value;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "type",
                                TargetColumn = "IsContainTimeZone",
                                ValueMapping = o =>false
                            }
                        };

                        SchemaTableMapping(tables, dsTable, targetMapping);
                        break;
                    }
                case "views":
                    {
                        var command = connection.CreateCommand();
                        command.CommandText = CreateSQLForViews(databaseName, schemaName, tableName, otherName);
                        using var reader = command.ExecuteReader();
                        var tables = this.CreateDataTable(reader);
                        var targetMapping = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "database",
                                TargetColumn = "TableSchema",
                                ValueMapping = o =>o
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "name",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(tables, dsTable, targetMapping);
                        break;
                    }
                // No query is run. The empty schema table is returned as is.
                case "foreignkeys":
                    {
                        return dsTable;
                    }
                case "uniquecolumns":
                    {
                        return dsTable;
                    }
                default:
                    {
                        // The error carries the requested collection name, so callers can see
                        // which name was rejected.
                        throw new GcException(GcErrorCode.InvalidParameter)
                            .AddInfo("CollectionName", collectionName ?? String.Empty);
                    }
            }

            return dsTable;
        }

        /// <summary>
        /// Copies a reader into a DataTable, taking each column's name and type from the reader.
        /// Each row is then filled by column name. The reader's column names must be distinct,
        /// because DataColumnCollection rejects duplicates. The queries here select distinct names.
        /// </summary>
        private DataTable CreateDataTable(IDataReader reader)
        {
            var dt = new DataTable();
            var fieldCount = reader.FieldCount;

            for (int i = 0; i < fieldCount; i++)
            {
                var col = new DataColumn(reader.GetName(i), reader.GetFieldType(i));
                dt.Columns.Add(col);
            }

            while (reader.Read())
            {
                var row = dt.Rows.Add();

                foreach (DataColumn col in dt.Columns)
                {
                    row[col.ColumnName] = reader[col.ColumnName];
                }
            }

            return dt;

        }

        /// <summary>
        /// Returns "left = 'value'", or an empty string when the value is null or empty.
        /// Backslashes are doubled before quotes are escaped, so the backslash added before a quote
        /// is not doubled again. For example, O'Brien becomes database = 'O\'Brien'.
        /// </summary>
        private string CreateCondition(string left, string right)
        {
            if (!String.IsNullOrEmpty(right))
            {
                var escaped = right.Replace("\\", "\\\\").Replace("'", "\\'");
                return left + " = '" + escaped + "'";
            }
            return String.Empty;
        }

        private string CreateWhereClause(string collectionName, string databaseName, string schemaName, string tableName, string otherName)
        {
            List<string> conditionList = new List<string>();

            // When both database and schema are given, rows matching either one are returned. The
            // OR is parenthesised so that a following AND on the table name applies to both.
            if (!String.IsNullOrEmpty(databaseName) && !string.IsNullOrEmpty(schemaName))
            {
                conditionList.Add(
                    $" ({CreateCondition("database", databaseName)} OR {CreateCondition("database", schemaName)}) "
                    );
            }
            else
            {
                if (String.IsNullOrEmpty(databaseName) == false)
                {
                    conditionList.Add(CreateCondition("database", databaseName));
                }

                if (String.IsNullOrEmpty(schemaName) == false)
                {
                    conditionList.Add(CreateCondition("database", schemaName));
                }
            }

            if (String.IsNullOrEmpty(tableName) == false)
            {
                // In system.columns the name column holds column names, so the table filter uses
                // the table column there. In system.tables the name column is the table name.
                if (collectionName.Equals("columns"))
                {
                    conditionList.Add(CreateCondition("table", tableName));
                }
                else
                {
                    conditionList.Add(CreateCondition("name", tableName));
                }
            }

            // No conditions give an empty string. The SQL builders check for this and then append
            // no filter.
            return string.Join(" AND ", conditionList);
        }

        private string CreateSQLForTable(string databaseName, string schemaName, string tableName, string otherName)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Views are excluded here through the engine, and CreateSQLForViews selects the
            // opposite set. The base query already has a WHERE, so filters are appended with AND.
            sqlBuilder.Append("SELECT database, name FROM `system`.tables  where engine <> 'View' ");

            string whereClause = CreateWhereClause("tables", databaseName, schemaName, tableName, otherName);

            if (!String.IsNullOrEmpty(whereClause))
            {
                // With only schema "default", the result is "... where engine <> 'View'  AND
                // (database = 'default')".
                sqlBuilder.Append($" AND ({whereClause})");
            }

            return sqlBuilder.ToString();
        }

        private string CreateSQLForColumns(string databaseName, string schemaName, string tableName, string otherName)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // This base query has no WHERE of its own, so the filter is introduced with WHERE
            // instead of AND.
            sqlBuilder.Append("SELECT database, `table`, name, `type` FROM `system`.columns ");

            string whereClause = this.CreateWhereClause("columns", databaseName, schemaName, tableName, otherName);

            if (!String.IsNullOrEmpty(whereClause))
            {
                sqlBuilder.Append($" WHERE {whereClause}");
            }

            return sqlBuilder.ToString();
        }

        private string CreateSQLForViews(string databaseName, string schemaName, string tableName, string otherName)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Shares the tables query shape, with the engine test inverted to keep only views.
            sqlBuilder.Append("SELECT database, name FROM `system`.tables  where engine = 'View' ");

            string whereClause = this.CreateWhereClause("views", databaseName, schemaName, tableName, otherName);

            if (!String.IsNullOrEmpty(whereClause))
            {
                sqlBuilder.Append($" AND ({whereClause})");
            }

            return sqlBuilder.ToString();
        }
    }
}
