/*
 * Builds unified schema tables for tables, columns, views, foreign keys and unique columns of a
 * MonetDB connection by querying the sys catalog. UnifySchema picks the collection. GetCollection
 * assembles a SQL text from a base catalog select plus optional restriction filters, runs it and
 * copies the reader's rows into a DataTable. For tables, columns and views that raw result is then
 * projected onto the empty unified schema through SchemaMapping entries passed to
 * SchemaTableMapping. Foreign keys and unique columns are returned with the query's own columns
 * instead. Restriction entries 1, 2 and 3 filter by schema, table and column name and are embedded
 * as escaped string literals.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using static GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Internal
{
    internal class MonetDBSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // The empty unified schema is the target the mapping cases fill. The foreignkeys and
            // uniquecolumns cases discard it and return the query result as it is.
            var dataTable = CreateEmptySchema(collectionName);
            // collectionName must not be null. The match here ignores case, while GetCollection's
            // switch does not; each case passes a lowercase literal, so both always agree.
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        var connectedtable = GetCollection(connection, "tables", restrictionValues);
                        // Each entry names the result column to read, the unified column to write
                        // and how to convert the value. The identity lambdas pass schema and table
                        // names through unchanged.
                        var columnMappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "tableschema",
                                TargetColumn = "TableSchema",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "tablename",
                                TargetColumn = "TableName",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                        };
                        SchemaTableMapping(connectedtable, dataTable, columnMappings);
                        break;
                    }
                case "columns":
                    {
                        var connectedTable = GetCollection(connection, "columns", restrictionValues);
                        var columnMappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "columnname",
                                TargetColumn = "ColumnName",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "datatype",
                                TargetColumn = "DataType",
                                ValueMapping = (o) =>
                                {
                                    // Turns the MonetDB type name into its CLR type. When
                                    // FindMapping returns no entry, the ?. operator leaves
                                    // DataType null for that column.
                                    var dtypemap = MonetDBDataTypeMappings.FindMapping(o as string);
                                    return dtypemap?.ClrType;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "tableschema",
                                TargetColumn = "TableSchema",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "tablename",
                                TargetColumn = "TableName",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "allownull",
                                TargetColumn = "NotNull",
                                ValueMapping = (o) =>
                                {
                                    // The catalog flag is true for nullable columns, so it is
                                    // inverted to fill NotNull. The unboxing cast needs a boolean
                                    // value and throws if the field holds DBNull.
                                    return !(bool)o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "datatype",
                                TargetColumn = "IsContainTimeZone",
                                ValueMapping = (o) =>
                                {
                                    // datatype is named only to give this entry a source column;
                                    // the lambda ignores the value and reports every column as
                                    // having no time zone.
                                    return false;
                                }
                            },
                        };
                        SchemaTableMapping(connectedTable, dataTable, columnMappings);
                        break;
                    }
                case "views":
                    {
                        var connectedtable = GetCollection(connection, "views", restrictionValues);
                        var columnMappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping()
                            {
                                OriginColumn = "tableschema",
                                TargetColumn = "TableSchema",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                            new SchemaMapping()
                            {
                                OriginColumn = "tablename",
                                TargetColumn = "TableName",
                                ValueMapping = (o) =>
                                {
                                    return o;
                                }
                            },
                        };
                        SchemaTableMapping(connectedtable, dataTable, columnMappings);
                        break;
                    }
                case "foreignkeys":
                    {
                        // Returned without mapping, so the table keeps the query's aliases
                        // (Schema, Table, Column, ReferencedSchema, ReferencedTable,
                        // ReferencedColumn) as its column names.
                        dataTable = GetCollection(connection, "foreignkeys", restrictionValues);
                        break;
                    }
                case "uniquecolumns":
                    {
                        dataTable = GetCollection(connection, "uniquecolumns", restrictionValues);
                        break;
                    }
                default:
                    {
                        // Any other collection name is rejected with an ASSERT error that carries
                        // the requested name.
                        throw new GcException(ASSERT).AddInfo("CollectionName", collectionName);
                    }
            }
            return dataTable;
        }

        /// <summary>
        /// Makes a value safe to place inside single quotes by doubling backslashes and single
        /// quotes. For example, O'Neil\x becomes O''Neil\\x. This matches the escaping MonetCommand
        /// applies to string parameters.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Opens the connection if it is not already open. One local builder then appends to the
        /// shared query, and Execute runs it, filling rtn. A name that matches no case builds no
        /// query and returns an empty table with no columns.
        /// </summary>
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            StringBuilder query = new StringBuilder();
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }
            var rtn = new DataTable();
            void GetTablesSchemaText()
            {
                query.Append("select schemas.name as TableSchema, tables.name as TableName from sys.tables as tables join sys.schemas as schemas on tables.schema_id = schemas.id where (tables.type = 0)");
                // When restrictionValues is not null it needs at least three entries here, and
                // four for columns, or the indexing throws. A null or empty entry adds no filter.
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[1]))
                {
                    // For the restriction "sys" this appends " and schemas.name = 'sys'" after the
                    // type filter.
                    query.Append(string.Format(" and schemas.name = '{0}'", EscapeLiteral(restrictionValues[1])));
                }
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]))
                {
                    query.Append(string.Format(" and tables.name = '{0}'", EscapeLiteral(restrictionValues[2])));
                }
            }

            void GetViewsSchemaText()
            {
                // Same shape as the tables query, but it selects type 1, the value that marks the
                // views collection.
                query.Append("select schemas.name as TableSchema, tables.name as TableName from sys.tables as tables join sys.schemas as schemas on tables.schema_id = schemas.id where (tables.type = 1)");
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[1]))
                {
                    query.Append(string.Format(" and schemas.name = '{0}'", EscapeLiteral(restrictionValues[1])));
                }
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]))
                {
                    query.Append(string.Format(" and tables.name = '{0}'", EscapeLiteral(restrictionValues[2])));
                }
            }

            void GetColumnsSchemaText()
            {
                // This select has no WHERE, so each appended " and ..." filter extends the ON
                // condition of the schemas join. With inner joins this drops the same rows a WHERE
                // would. No type filter is applied, so columns of every sys.tables entry are
                // listed, views included.
                query.Append("select schemas.name as tableschema, tables.name as tablename, columns.name as columnname, columns.type as datatype, columns.\"null\" as allownull from (sys.columns as columns join sys.tables as tables on columns.table_id = tables.id) join sys.schemas as schemas on tables.schema_id = schemas.id");
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[1]))
                {
                    query.Append(string.Format(" and schemas.name = '{0}'", EscapeLiteral(restrictionValues[1])));
                }
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]))
                {
                    query.Append(string.Format(" and tables.name = '{0}'", EscapeLiteral(restrictionValues[2])));
                }
                // Only the columns collection reads index 3, the column name restriction.
                if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[3]))
                {
                    query.Append(string.Format(" and columns.name = '{0}'", EscapeLiteral(restrictionValues[3])));
                }
            }

            void GetForeignKeysSchemaText()
            {
                // Each key of type 2 is joined to the key its rkey points at. sys.objects supplies
                // the columns of both keys, which are paired by their position nr, giving one row
                // per referencing and referenced column pair.
                query.Append(@"SELECT  fs.name as Schema, ft.name as Table, fo.name as Column,ps.name as ReferencedSchema, pt.name as ReferencedTable, po.name as ReferencedColumn
								FROM sys.keys fk 
								JOIN sys.objects fo ON fk.id = fo.id 
								JOIN sys.tables ft ON fk.table_id = ft.id 
								JOIN sys.schemas fs ON ft.schema_id = fs.id 
								JOIN sys.keys pk ON fk.rkey = pk.id 
								JOIN sys.objects po ON pk.id = po.id 
								JOIN sys.tables pt ON pk.table_id = pt.id 
								JOIN sys.schemas ps ON pt.schema_id = ps.id 
								WHERE fk.type = 2 AND fo.nr = po.nr");
                // Restrictions filter the referencing side only (fs and ft). The referenced schema
                // and table are never filtered.
                if (restrictionValues != null)
                {
                    var fschema = restrictionValues[1];
                    if (!string.IsNullOrEmpty(fschema))
                        query.Append(" AND fs.name = '" + EscapeLiteral(fschema) + "'");
                }
                if (restrictionValues != null)
                {
                    var ftable = restrictionValues[2];
                    if (!string.IsNullOrEmpty(ftable))
                        query.Append(" AND ft.name = '" + EscapeLiteral(ftable) + "'");
                }
            }

            void GetUniqueColumnsSchemaText()
            {
                // distinct folds a column that belongs to several qualifying keys into one row.
                // Types 0 and 1 are the values the tables and views queries select, and keys of
                // type 2, the type the foreign key query uses, are left out.
                query.Append("SELECT distinct s.name as Schema, t.name as Table, o.name as Column FROM sys.keys k JOIN sys.objects o ON k.id = o.id JOIN sys.tables t ON k.table_id = t.id JOIN sys.schemas s ON t.schema_id = s.id where (t.type = 1 or t.type = 0) and k.type <> 2");
                if (restrictionValues != null)
                {
                    var fschema = restrictionValues[1];
                    if (!string.IsNullOrEmpty(fschema))
                        query.Append(" AND s.name = '" + EscapeLiteral(fschema) + "'");
                }
                if (restrictionValues != null)
                {
                    var ftable = restrictionValues[2];
                    if (!string.IsNullOrEmpty(ftable))
                        query.Append(" AND t.name = '" + EscapeLiteral(ftable) + "'");
                }
            }

            // Result columns are created from the reader's names and field types before any row is
            // read, so the table has the right shape even when no row matches. The command and
            // reader are disposed on exit, including when reading throws.
            void Execute()
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = query.ToString();
                    using (var reader = cmd.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rtn.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                        }
                        while (reader.Read())
                        {
                            var dataRow = rtn.NewRow();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // A null from GetValue is stored as DBNull.Value, which a DataRow
                                // uses for missing values.
                                dataRow[i] = reader.GetValue(i) ?? DBNull.Value;
                            }
                            rtn.Rows.Add(dataRow);
                        }
                    }
                }
            }


            // Exact, case-sensitive match on the lowercase names UnifySchema passes.
            switch (collectionName)
            {
                case "tables":
                    {
                        GetTablesSchemaText();
                        Execute();
                        break;
                    }
                case "columns":
                    {
                        GetColumnsSchemaText();
                        Execute();
                        break;
                    }
                case "views":
                    {
                        GetViewsSchemaText();
                        Execute();
                        break;
                    }
                case "foreignkeys":
                    {
                        GetForeignKeysSchemaText();
                        Execute();
                        break;
                    }
                case "uniquecolumns":
                    {
                        GetUniqueColumnsSchemaText();
                        Execute();
                        break;
                    }
            }
            return rtn;
        }
    }
}
