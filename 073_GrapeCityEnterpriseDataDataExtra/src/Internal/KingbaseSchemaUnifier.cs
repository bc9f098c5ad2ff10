/*
 * Converts Kingbase's schema collections into the unified schema layout for tables, columns and
 * views. UnifySchema starts from an empty unified table for the requested collection, reads the
 * matching collection through DbConnection.GetSchema, and copies chosen columns into it with
 * SchemaTableMapping, converting values where needed. For columns it then runs a separate catalog
 * query to add column descriptions; if that step fails, the call still returns the mapped columns
 * instead of failing. Any other collection name raises an Unsupported GcException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal
{
    public class KingbaseSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            DataTable unifiedSchema = CreateEmptySchema(collectionName);
            // The name is matched in lower case, so Tables and TABLES both work; a null name fails
            // here before it can reach the default case.
            switch (collectionName.ToLower())
            {
                case "tables": // {TableSchema:System.String, TableName:System.String}
                    {
                        // Restriction values go to Kdbndp's GetSchema unchanged.
                        var schemaTables = GetCollection(connection, "tables", restrictionValues);
                        // Only table_schema and table_name are copied, and the where clause keeps
                        // only rows whose schema is neither sys_catalog nor information_schema.
                        SchemaTableMapping(schemaTables, unifiedSchema,
                            new List<SchemaMapping>()
                            {
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_schema",
                                    TargetColumn = "TableSchema",
                                    ValueMapping = o => o
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_name",
                                    TargetColumn = "TableName",
                                    ValueMapping = o => o
                                }
                            },
                            new SchemaMappingWhereClause()
                            {
                                OriginColumn = "table_schema",
                                // ignore system table
                                Predicate = IsSystemViewSchema
                            });
                        break;
                    }

                case "columns": // {TableSchema, TableName, ColumnName, DataType, NotNull}
                    {
                        var schemaColumns = GetCollection(connection, "columns", restrictionValues);
                        // Sorting the default view and copying it with ToTable gives the rows in
                        // ordinal_position order, so columns come out in the order the table
                        // defines them.
                        schemaColumns.DefaultView.Sort = "ordinal_position ASC";
                        var orderRow = schemaColumns.DefaultView.ToTable();
                        // Unlike tables and views, no where clause is passed, so columns from
                        // system schemas are not filtered out here.
                        SchemaTableMapping(orderRow, unifiedSchema,
                            new List<SchemaMapping>()
                            {
                                new SchemaMapping()
                                {
                                    // DataType holds the CLR type KingbaseDataTypeMappings finds
                                    // for data_type, and TypeSupplement is "Date" only when
                                    // data_type is date in any casing, otherwise DBNull. NotNull
                                    // is true when is_nullable is the string NO in any casing or a
                                    // string that parses as false: NO or false give true, while
                                    // YES, true, null or a non-string value give false.
                                    OriginColumn = "column_name",
                                    TargetColumn = "ColumnName",
                                    ValueMapping = o => o
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "data_type",
                                    TargetColumn = "DataType",
                                    ValueMapping = o => KingbaseDataTypeMappings.FindMapping(o as string).ClrType
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_schema",
                                    TargetColumn = "TableSchema",
                                    ValueMapping = o => o
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_name",
                                    TargetColumn = "TableName",
                                    ValueMapping = o => o
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "data_type",
                                    TargetColumn = "TypeSupplement",
                                    ValueMapping = o => StringComparer.InvariantCultureIgnoreCase.Equals("date", o) ? "Date" : DBNull.Value
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "is_nullable",
                                    TargetColumn = "NotNull",
                                    ValueMapping = o => o != null && (o is string s && (s.Equals("NO", StringComparison.OrdinalIgnoreCase) || (bool.TryParse(s, out var result) && !result)))
                                },
                            });
                        // get description
                        try
                        {
                            // The description query needs an open connection, so the connection is
                            // opened here only if it is not already open.
                            if (connection.State != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (var cmd = connection.CreateCommand())
                            {
                                // The text builder also adds the filter parameters to this same
                                // cmd while it builds the SQL.
                                cmd.CommandText = _getSqlCommandText_ForColumnDescription(cmd, restrictionValues);
                                using (var rdr = cmd.ExecuteReader())
                                {
                                    var table = GetTable(rdr);
                                    // The query's TableSchema, TableName, ColumnName and
                                    // Description columns are handed to
                                    // SchemaUnifierBase.DescriptionMapping together with the
                                    // unified table.
                                    SchemaUnifierBase.DescriptionMapping(table, unifiedSchema);
                                }
                            }
                        }
                        catch
                        {
                            // Any error here, including a failed Open, is swallowed, and the
                            // mapped columns are returned, possibly without descriptions.
                            break;
                        }
                        break;
                    }

                case "views": // {TableSchema, TableName}
                    {
                        var schemaTables = GetCollection(connection, "views", restrictionValues);
                        // Views use the same two mappings and the same system-schema filter as
                        // tables.
                        SchemaTableMapping(schemaTables, unifiedSchema,
                            new List<SchemaMapping>()
                            {
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_schema",
                                    TargetColumn = "TableSchema",
                                    ValueMapping = o => o
                                },
                                new SchemaMapping()
                                {
                                    OriginColumn = "table_name",
                                    TargetColumn = "TableName",
                                    ValueMapping = o => o
                                },
                            },
                            new SchemaMappingWhereClause()
                            {
                                OriginColumn = "table_schema",
                                Predicate = s => IsSystemViewSchema(s) 
                            });
                        break;
                    }

                default:
                    // The caller's collection name, in its original casing, is attached as
                    // CollectionName.
                    throw new GcException(GcErrorCode.Unsupported).AddInfo("CollectionName", collectionName ?? string.Empty);
            }
            return unifiedSchema;
        }


        #region helper method

        /// <summary>
        /// Thin wrapper over DbConnection.GetSchema with the caller's restrictions.
        /// </summary>
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            return connection.GetSchema(collectionName, restrictionValues);
        }

        /// <summary>
        /// True for any schema other than sys_catalog and information_schema, compared with
        /// object.Equals, so the match is case-sensitive and a null schema counts as non-system.
        /// </summary>
        private static Predicate<object> IsSystemViewSchema = s => !object.Equals(s, "sys_catalog") && !object.Equals(s, "information_schema");

        /// <summary>
        /// Builds the description query over sys_statio_all_tables, sys_description and
        /// information_schema.columns, matching a description's objsubid to a column's
        /// ordinal_position. When restrictionValues is not null, positions 1, 2 and 3 are read as
        /// schema, table and column name, so such an array needs at least four elements, and
        /// position 0 is ignored. Each non-empty value adds an AND condition and a matching
        /// parameter; for example, { null, "public", "orders", null } adds only the schema and
        /// table filters.
        /// </summary>
        private static string _getSqlCommandText_ForColumnDescription(DbCommand command, string[] restrictionValues)
        {
            var builder = new StringBuilder();
            builder.Capacity = 1000;
            // 自定义属性api（系统表的pg_description）
            builder.Append($@"
					SELECT 
						c.table_schema as TableSchema,
						c.table_name as TableName,
						c.column_name as ColumnName,
						kbdndp.description as Description
					FROM 
						sys_catalog.sys_statio_all_tables as st
					INNER JOIN 
						sys_catalog.sys_description kbdndp 
					ON 
						(kbdndp.objoid=st.relid)
					INNER JOIN 
						information_schema.columns as c 
					ON 
						(kbdndp.objsubid=c.ordinal_position 
						AND c.table_schema=st.schemaname 
						AND c.table_name=st.relname");
            if (restrictionValues != null)
            {
                if (!string.IsNullOrEmpty(restrictionValues[1]))
                {
                    builder.Append(" AND c.table_schema = @tableSchema");
                    AddParameter(command, "tableSchema", restrictionValues[1]);
                }
                if (!string.IsNullOrEmpty(restrictionValues[2]))
                {
                    builder.Append(" AND c.table_name = @tableName");
                    AddParameter(command, "tableName", restrictionValues[2]);
                }
                if (!string.IsNullOrEmpty(restrictionValues[3]))
                {
                    builder.Append(" AND c.column_name = @columnName");
                    AddParameter(command, "columnName", restrictionValues[3]);
                }
            }
            // The filters are appended inside the join's ON parentheses, so the closing
            // parenthesis must come last.
            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// Adds a named parameter with the given value to the command's parameter collection.
        /// </summary>
        private static void AddParameter(DbCommand command, string name, string value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
        #endregion
    }
}
