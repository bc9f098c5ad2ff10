/*
 * Translates SQLite schema metadata into the common schema tables used by the data source layer.
 * UnifySchema starts from an empty target table that the base class builds for the requested
 * collection. It then fetches a source table, either the provider's own GetSchema collection or,
 * for unique columns, the result of a custom SQL query. SchemaTableMapping copies selected source
 * columns into that table, passing each value through a per-column lambda. Most lambdas return the
 * value unchanged, and an unrecognised collection name ends in a GcException.
 */
using System.Linq;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.SQLite.Internal
{
    internal class SQLiteSchemaUnifier : SchemaUnifierBase
    {
        /// <summary>
        /// Lists single-column keys per table as rows of (tablename, columnname).
        /// unique_indexed_columns collects the columns of every non-partial unique index.
        /// valid_indexed_columns then keeps only tables with exactly one such column in total,
        /// counted across all their unique indexes. So a table with unique(a) and unique(b) has a
        /// count of 2 and gets no index rows. primary_keys likewise drops composite keys, since
        /// pk&gt;0 must match exactly one column. The literal ends after the alias tmp with a
        /// newline and no semicolon, so GetUniqueColumns can append a WHERE clause.
        /// </summary>
        private const string _listUniqueColumns = @"
WITH unique_indexed_columns AS (
	SELECT m.name AS tablename, ii.name AS columnname
	FROM sqlite_master AS m, pragma_index_list(m.name) AS il, pragma_index_info(il.name) AS ii
	WHERE m.type = 'table' AND il.partial=0 AND il.""unique""=1
),
valid_indexed_columns AS(
	SELECT tablename FROM unique_indexed_columns GROUP BY tablename HAVING count(columnname)= 1
),
indexed_columns AS(
	SELECT unique_indexed_columns.* FROM unique_indexed_columns JOIN valid_indexed_columns ON unique_indexed_columns.tablename = valid_indexed_columns.tablename
),
table_info AS(
	SELECT m.name AS tablename, ti.name AS columnname
	FROM sqlite_master AS m, pragma_table_info(m.name) AS ti
	WHERE ti.pk>0
),
valid_table_info AS(
	SELECT tablename FROM table_info GROUP BY tablename HAVING count(columnname)= 1
),
primary_keys AS(
	SELECT table_info.* FROM table_info JOIN valid_table_info ON table_info.tablename = valid_table_info.tablename
)
SELECT DISTINCT * FROM
	(SELECT* FROM primary_keys UNION SELECT* from indexed_columns) tmp
";

        /// <summary>
        /// Matches collectionName case-insensitively via ToLower, so "Tables" and "TABLES" take the
        /// same branch. restrictionValues is passed unchanged to the provider, or read as a table
        /// filter for unique columns.
        /// </summary>
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // Created before the switch because every branch fills this same table, and each
            // mapping's TargetColumn must be a column in it.
            var table = CreateEmptySchema(collectionName);
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        var source = GetCollection(connection, "tables", restrictionValues);
                        // Source names here are the SQLite provider's schema column names, and
                        // targets are the common schema names.
                        var mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o // nothing to do on ""TABLE_SCHEMA""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o // nothing to do on ""TABLE_NAME""column
                            },
                        };
                        SchemaTableMapping(source, table, mapping);
                    }
                    break;
                case "columns":
                    {
                        var source = GetCollection(connection, "columns", restrictionValues);
                        // DATA_TYPE is read twice. The first mapping turns the SQLite type name
                        // into a CLR type through SqliteDataTypeMappings.FindMapping, giving null
                        // when the value is not a string or no mapping is found. The second
                        // ignores the value and always writes false to IsContainTimeZone.
                        var mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "COLUMN_NAME",
                                TargetColumn = "ColumnName",
                                ValueMapping = o => o // nothing to do on ""COLUMN_NAME""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "DATA_TYPE",
                                TargetColumn = "DataType",
                                ValueMapping = o=>SqliteDataTypeMappings.FindMapping((o as string))?.ClrType
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o // nothing to do on ""TABLE_NAME""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "DATA_TYPE",
                                TargetColumn = "IsContainTimeZone",
                                ValueMapping = o=> false
                            }

                        };
                        SchemaTableMapping(source, table, mapping);
                    }
                    break;
                case "views":
                    {
                        var source = GetCollection(connection, "views", restrictionValues);
                        var mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o // nothing to do on ""TABLE_SCHEMA""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o // nothing to do on ""TABLE_NAME""column
                            },
                        };
                        SchemaTableMapping(source, table, mapping);
                    }
                    break;
                case "foreignkeys":
                    {
                        var source = GetCollection(connection, "foreignkeys", restrictionValues);
                        // Maps each foreign key's source side (schema, table, column) and its
                        // referenced side to the common names.
                        var mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "Schema",
                                ValueMapping = o => o // nothing to do on ""TABLE_SCHEMA""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "Table",
                                ValueMapping = o => o // nothing to do on ""TABLE_NAME""column
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "FKEY_FROM_COLUMN",
                                TargetColumn = "Column",
                                ValueMapping = o => o // nothing to do on ""FKEY_FROM_COLUMN""column
                            },
                             new SchemaMapping
                            {
                                OriginColumn = "FKEY_TO_SCHEMA",
                                TargetColumn = "ReferencedSchema",
                                ValueMapping = o => o // nothing to do on ""FKEY_TO_SCHEMA""column
                            },
                             new SchemaMapping
                            {
                                OriginColumn = "FKEY_TO_TABLE",
                                TargetColumn = "ReferencedTable",
                                ValueMapping = o => o // nothing to do on ""FKEY_TO_TABLE""column
                            },
                             new SchemaMapping
                            {
                                OriginColumn = "FKEY_TO_COLUMN",
                                TargetColumn = "ReferencedColumn",
                                ValueMapping = o => o // nothing to do on ""FKEY_TO_COLUMN""column
                            },
                        };
                        SchemaTableMapping(source, table, mapping);
                    }
                    break;
                case "uniquecolumns":
                    {
                        // Unique columns have no provider collection behind them, so they come
                        // from the custom query. That is why the origin columns below are the
                        // lowercase aliases the query selects.
                        var source = GetUniqueColumns(connection, restrictionValues);
                        var mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "tablename",
                                TargetColumn = "Table",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "columnname",
                                TargetColumn = "Column",
                                ValueMapping = o => o
                            },

                        };

                        SchemaTableMapping(source, table, mapping);
                    }
                    break;
                default:

                    // Reached for any name outside the five handled collections. The name goes
                    // into the exception info so callers can report which collection was asked
                    // for.
                    throw new GcException(GcErrorCode.UnSupportSchema)
                        .AddInfo("CollectionName", collectionName ?? string.Empty);
            }

            return table;
        }


        // Please use reflection to implement unit tests.
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // Passes the collection name and restrictions straight to the ADO.NET provider, whose
            // restriction order depends on that provider.
            return connection.GetSchema(collectionName, restrictionValues);
        }
        /// <summary>
        /// Runs the unique-column query and returns its full result as a DataTable. Only
        /// restrictions[2] is read, as the table name, so a non-empty array must have at least
        /// three elements. A null or empty array, or a null or empty third element, returns rows
        /// for every table.
        /// </summary>
        private static DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
        {
            var queryString = _listUniqueColumns;
            string tableName = null;
            if (null != restrictions && restrictions.Any())
            {
                tableName = restrictions[2];
                if (!string.IsNullOrEmpty(tableName))
                {
                    // The appended clause filters the outer select on tmp's tablename. It relies
                    // on the newline ending the query literal to separate it from the alias.
                    queryString = new StringBuilder(_listUniqueColumns).Append("where tablename=@tableName").ToString();
                }
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = queryString;
            // The same IsNullOrEmpty test that decided whether to append the WHERE clause gates
            // the parameter here. This keeps the @tableName placeholder and its bound value in
            // step, and the table name is never spliced into the SQL text.
            if (!string.IsNullOrEmpty(tableName))
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "@tableName";
                parameter.Value = tableName;
                cmd.Parameters.Add(parameter);
            }
            // DataTable.Load reads every row from the reader before the using block disposes it,
            // so the returned table holds the whole result.
            using (var reader = cmd.ExecuteReader())
            {
                var result = new DataTable();
                result.Load(reader);
                return result;
            }
        }
    }
}
