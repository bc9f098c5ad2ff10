/*
 * Converts SAP HANA metadata for a named schema collection into a common schema table layout.
 * UnifySchema creates an empty result table for the collection and drops the first restriction
 * value. It then either runs its own parameterized query against the HANA catalog views or asks
 * the connection's GetSchema for a provider collection. The fetched rows go to SchemaTableMapping
 * with a list of mappings, each naming a source column, a target column and a value conversion.
 * BuildQueryItems and BuildQueryItem turn restriction values into SQL conditions with parameters
 * for the two hand-written queries.
 */
using System;
using System.Linq;
using Sap.Data.Hana;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Hana.Internal
{
    /// <summary>
    /// Handles the HANA side of schema unification. Every supported collection goes through the
    /// single switch in UnifySchema, and any other name raises an error rather than returning an
    /// empty table.
    /// </summary>
    class HanaSchemaUnifier : SchemaUnifierBase
    {
        /// <summary>
        /// Restriction columns in positional order: the n-th revised restriction value filters the
        /// n-th column. The tables query uses only the first two and the columns query uses all
        /// three, so reordering this list would attach values to the wrong columns.
        /// </summary>
        private readonly ReadOnlyCollection<string> _restrictionColumns =
            new ReadOnlyCollection<string>(new List<string>(3)
            {
                "SCHEMA_NAME",
                "TABLE_NAME",
                "COLUMN_NAME"
            });

        /// <summary>
        /// Returns the unified table for collectionName. Restriction values are positional, and
        /// every branch ignores the caller's first value.
        /// </summary>
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // The result table's layout comes from the base class for the requested collection;
            // each branch below passes it to SchemaTableMapping together with the fetched rows.
            var resultTable = CreateEmptySchema(collectionName);

            // Drops the first restriction value, so the remaining values start at the schema:
            // {"x", "SALES", "ORDERS"} becomes {"SALES", "ORDERS"}. A null array stays null
            // through the null-conditional operators, and each branch treats that as no
            // restrictions.
            var revisedRestrictionValues = restrictionValues?.Skip(1)?.ToArray();
            // Matching on the lower-cased name makes collection names case-insensitive, so
            // "Tables" and "TABLES" both reach the tables branch.
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        DataTable tables = new DataTable();

                        using (var com = connection.CreateCommand())
                        {
                            // Only schema and table restrictions apply here. A third value, if
                            // given, is dropped by the Zip in BuildQueryItems.
                            var queryItems = BuildQueryItems(
                                com, _restrictionColumns.Take(2), revisedRestrictionValues);

                            // The conditions start with "and" because the query below already has
                            // a where clause that filters out user-defined types. With no usable
                            // restriction, nothing is appended.
                            string strWhere = queryItems.Any()
                                ? "and " + string.Join(" and ", queryItems.Select(static s => s.Text))
                                : string.Empty;

                            com.CommandText = $"select SCHEMA_NAME, TABLE_NAME, IS_USER_DEFINED_TYPE from tables where IS_USER_DEFINED_TYPE != 'TRUE' {strWhere}";

                            // The parameters match the conditions one to one, since both come from
                            // the same query items.
                            com.Parameters.AddRange(queryItems.Select(static s => s.Parameter).ToArray());

                            using (var reader = com.ExecuteReader())
                            {
                                // DataTable.Load builds the table's columns from the reader, so
                                // the empty table needs no predefined schema.
                                tables.Load(reader);
                            }
                        }

                        // Only schema and table name are carried into the result;
                        // IS_USER_DEFINED_TYPE is read but not mapped.
                        var tableMappings = new List<SchemaMapping>
                        {
                            new()
                            {
                                OriginColumn = "SCHEMA_NAME",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(tables, resultTable, tableMappings);
                    }
                    break;
                case "views":
                    {
                        // Views come from the provider's own GetSchema collection, with the
                        // revised restriction values passed through unchanged.
                        DataTable views = GetCollection(connection, HanaMetaDataCollectionNames.Views, revisedRestrictionValues);

                        var tableMappings = new List<SchemaMapping>
                        {
                            new()
                            {
                                // VIEW_SCHEMA and VIEW_NAME fill the same TableSchema and
                                // TableName targets as the tables branch, so callers see views and
                                // tables in one layout.
                                OriginColumn = "VIEW_SCHEMA",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "VIEW_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(views, resultTable, tableMappings);
                    }
                    break;
                case "columns":
                    {
                        DataTable columns = new DataTable();

                        using (var com = connection.CreateCommand())
                        {
                            // All three restrictions apply here: schema, table and column name, in
                            // that order.
                            var queryItems = BuildQueryItems(
                                com, _restrictionColumns, revisedRestrictionValues);

                            // Here the conditions form the whole where clause, because they filter
                            // the outer derived table tmp, which already merges table and view
                            // columns.
                            string strWhere = queryItems.Any()
                                ? "where " + string.Join(" and ", queryItems.Select(static s => s.Text))
                                : string.Empty;

                            // The first half keeps only columns whose owning table exists in
                            // tables with IS_USER_DEFINED_TYPE not 'TRUE'. The second half adds
                            // view columns and renames VIEW_NAME to TABLE_NAME so the union lines
                            // up. Union also removes duplicate rows. Ordering by schema, table and
                            // POSITION lists each table's columns in their defined order.
                            string commandText = @$"select SCHEMA_NAME, TABLE_NAME, COLUMN_NAME, DATA_TYPE_NAME, POSITION, COMMENTS ,IS_NULLABLE from ( 
    select SCHEMA_NAME, TABLE_NAME , COLUMN_NAME ,DATA_TYPE_NAME ,POSITION ,COMMENTS ,IS_NULLABLE from table_columns
    where exists (select * from tables  where IS_USER_DEFINED_TYPE != 'TRUE' and tables.SCHEMA_NAME = table_columns.SCHEMA_NAME and tables.table_name = table_columns.table_name)
    union 
    select SCHEMA_NAME, VIEW_NAME as TABLE_NAME , COLUMN_NAME ,DATA_TYPE_NAME ,POSITION ,COMMENTS ,IS_NULLABLE from view_columns
) tmp
    {strWhere}
    order by SCHEMA_NAME, TABLE_NAME, POSITION";

                            com.CommandText = commandText;

                            com.Parameters.AddRange(queryItems.Select(static s => s.Parameter).ToArray());

                            using (var reader = com.ExecuteReader())
                            {
                                columns.Load(reader);
                            }
                        }

                        // DATA_TYPE_NAME feeds three targets. DataType gets the CLR type from
                        // HanaDataTypeMappings, or null when FindMapping returns null.
                        // TypeSupplement is "Date" only for a string equal to "date" ignoring
                        // case, and DBNull otherwise. IsContainTimeZone is always false. NotNull
                        // inverts IS_NULLABLE: "TRUE" gives false and "FALSE" gives true. A value
                        // that is not a parsable string, such as DBNull, also gives true.
                        var columnMapping = new List<SchemaMapping>
                        {
                            new()
                            {
                                OriginColumn = "COLUMN_NAME",
                                TargetColumn = "ColumnName",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "DATA_TYPE_NAME",
                                TargetColumn = "DataType",
                                ValueMapping = o => HanaDataTypeMappings.FindMapping(o as string)?.ClrType
                            },
                            new()
                            {
                                OriginColumn = "SCHEMA_NAME",
                                TargetColumn = "TableSchema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "TableName",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "DATA_TYPE_NAME",
                                TargetColumn = "TypeSupplement",
                                ValueMapping = static o => !StringComparer.InvariantCultureIgnoreCase.Equals("date", o) ? DBNull.Value : "Date"
                            },
                            new()
                            {
                                OriginColumn = "COMMENTS",
                                TargetColumn = "Description",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "IS_NULLABLE",
                                TargetColumn = "NotNull",
                                ValueMapping = static o => !bool.TryParse(o as string, out var isNullable) || !isNullable
                            },
                            new()
                            {
                                OriginColumn = "DATA_TYPE_NAME",
                                TargetColumn = "IsContainTimeZone",
                                ValueMapping = _ => false
                            }
                        };

                        SchemaTableMapping(columns, resultTable, columnMapping);
                    }
                    break;
                case "procedures":
                    {
                        // Only the first two revised values are used. Each is read by index after
                        // a length check, so a short or null array gives null instead of throwing.
                        string procedureSchemaRestriction = revisedRestrictionValues?.Length > 0 ? revisedRestrictionValues[0] : null;
                        string procedureNameRestriction = revisedRestrictionValues?.Length > 1 ? revisedRestrictionValues[1] : null;

                        // Builds a three-value restriction array for the provider: schema, name
                        // and the fixed value "PROCEDURE". Empty strings become null, so {"",
                        // "GET_ORDERS"} yields {null, "GET_ORDERS", "PROCEDURE"}.
                        var restrictionsArray = new[]
                        {
                            procedureSchemaRestriction,
                            procedureNameRestriction,
                            "PROCEDURE"
                        }
                        .Select(static s => string.IsNullOrEmpty(s) ? null : s).ToArray();

                        DataTable procedure = GetCollection(connection, HanaMetaDataCollectionNames.Procedures, restrictionsArray);
                        var procedureMappings = new List<SchemaMapping>(2)
                        {
                            new()
                            {
                                OriginColumn = "ROUTINE_SCHEMA",
                                TargetColumn = "ProcedureSchema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "ROUTINE_NAME",
                                TargetColumn = "ProcedureName",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(procedure, resultTable, procedureMappings);
                    }
                    break;
                case "procedure parameters":
                    {
                        // Procedure parameters also come from GetSchema. Unlike procedures, the
                        // revised values are passed as given, with no fixed third value and no
                        // empty-to-null conversion.
                        DataTable procedureParams = GetCollection(connection, HanaMetaDataCollectionNames.ProcedureParameters,
                            revisedRestrictionValues);
                        var procedureParamsMappings = new List<SchemaMapping>()
                        {
                            new()
                            {
                                // ParameterPosition is parsed from the text of POSITION, so "3"
                                // becomes 3, and DBNull, whose text is empty, becomes DBNull.
                                // ParameterType and TypeSupplement use the same conversions as the
                                // columns branch. PARAMETER_TYPE is copied unchanged as
                                // ParameterMode.
                                OriginColumn = "PROCEDURE_SCHEMA",
                                TargetColumn = "SchemaName",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "PROCEDURE_NAME",
                                TargetColumn = "ProcedureName",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "PARAMETER_NAME",
                                TargetColumn = "ParameterName",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "DATA_TYPE_NAME",
                                TargetColumn = "ParameterType",
                                ValueMapping = o => HanaDataTypeMappings.FindMapping(o as string)?.ClrType
                            },
                            new()
                            {
                                OriginColumn = "DATA_TYPE_NAME",
                                TargetColumn = "TypeSupplement",
                                ValueMapping = static o => !StringComparer.InvariantCultureIgnoreCase.Equals("date", o) ? DBNull.Value : "Date"
                            },
                            new()
                            {
                                OriginColumn = "POSITION",
                                TargetColumn = "ParameterPosition",
                                ValueMapping = static o =>
                                    !int.TryParse(o.ToString(), out var position) ? DBNull.Value : position
                            },
                            new ()
                            {
                                OriginColumn = "PARAMETER_TYPE",
                                TargetColumn = "ParameterMode",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(procedureParams, resultTable, procedureParamsMappings);
                    }
                    break;
                case "uniquecolumns":
                    {
                        // Index columns from the provider are reduced to the columns that alone
                        // carry a unique-type constraint.
                        DataTable indexColumns = GetCollection(connection, HanaMetaDataCollectionNames.IndexColumns, revisedRestrictionValues);
                        // Constraint kinds counted as unique, compared ignoring case. Rows whose
                        // CONSTRAINT is anything else, or is not a string, are dropped.
                        var uniqueConstraints = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                        {
                            "PRIMARY KEY", "UNIQUE", "NOT NULL UNIQUE"
                        };
                        // Clone copies the column structure without rows, so the filtered rows'
                        // ItemArray values fit the new table's columns.
                        DataTable foreignSet = indexColumns.Clone();

                        // Grouping by INDEX_NAME and keeping groups of exactly one row leaves only
                        // single-column indexes. For example, a primary key over A and B gives two
                        // rows in one group and is dropped, while a unique index on C alone is
                        // kept.
                        foreach (DataRow row in
                                 indexColumns.Rows.OfType<DataRow>().Where(s => uniqueConstraints.Contains(s["CONSTRAINT"] as string))
                                     .GroupBy(s => s["INDEX_NAME"]).Where(s => s.Count() == 1).Select(v => v.First()))
                        {
                            // The values are copied through ItemArray because a DataRow that
                            // belongs to one table cannot be added to another.
                            foreignSet.Rows.Add(row.ItemArray);
                        }

                        var uniqueColumnsMap = new List<SchemaMapping>()
                        {
                            new()
                            {
                                // TABLE_SCHEMA, TABLE_NAME and COLUMN_NAME map to the Schema,
                                // Table and Column targets, the same target names the foreign keys
                                // branch uses.
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "Schema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "Table",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "COLUMN_NAME",
                                TargetColumn = "Column",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(foreignSet, resultTable, uniqueColumnsMap);
                    }
                    break;
                case "foreignkeys":
                    {
                        // Foreign keys come straight from GetSchema with the revised restriction
                        // values. Each row maps its own column and the referenced schema, table
                        // and column.
                        DataTable foreignKeys = GetCollection(connection, HanaMetaDataCollectionNames.ForeignKeys, revisedRestrictionValues);
                        var foreignKeysMap = new List<SchemaMapping>()
                        {
                            new()
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "Schema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "TABLE_NAME",
                                TargetColumn = "Table",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "COLUMN_NAME",
                                TargetColumn = "Column",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "REFERENCED_SCHEMA_NAME",
                                TargetColumn = "ReferencedSchema",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "REFERENCED_TABLE_NAME",
                                TargetColumn = "ReferencedTable",
                                ValueMapping = o => o
                            },
                            new()
                            {
                                OriginColumn = "REFERENCED_COLUMN_NAME",
                                TargetColumn = "ReferencedColumn",
                                ValueMapping = o => o
                            }
                        };

                        SchemaTableMapping(foreignKeys, resultTable, foreignKeysMap);
                    }
                    break;
                default:
                    // Unsupported collection names throw, carrying the name as extra info, instead
                    // of returning the empty result table.
                    throw new GcException(GcErrorCode.NotSupportedOperation).AddInfo("CollectionName", collectionName);
            }

            return resultTable;
        }


        /// <summary>
        /// Pairs restriction columns with values by position. Zip stops at the shorter sequence, so
        /// extra values are ignored and missing ones add no condition; a null value list counts as
        /// empty. Items for null or empty values are removed, so {"", "ORDERS"} against schema and
        /// table gives only the TABLE_NAME condition.
        /// </summary>
        private QueryItem[] BuildQueryItems(DbCommand com, IEnumerable<string> restrictionColumns,
            IEnumerable<string> revisedRestrictionValues)
        {
            return restrictionColumns.Zip(revisedRestrictionValues ?? Enumerable.Empty<string>(),
                    (c, v) => BuildQueryItem(com, c, v)).Where(static s => s != null)
                .ToArray();
        }

        /// <summary>
        /// Returns null for a null or empty value, which BuildQueryItems filters out. Otherwise it
        /// creates a parameter from cmd but leaves adding it to the command's collection to the
        /// caller.
        /// </summary>
        private QueryItem BuildQueryItem(DbCommand cmd, string queryColumn, string queryValue)
        {
            if (!string.IsNullOrEmpty(queryValue))
            {
                // The parameter name is the column with a "p" prefix, so SCHEMA_NAME gives the
                // text SCHEMA_NAME = :pSCHEMA_NAME. Names stay distinct because each column
                // appears only once in _restrictionColumns.
                var paramName = $"p{queryColumn}";

                var item = new QueryItem
                {
                    Text = $"{queryColumn} = :{paramName}",
                    Parameter = cmd.CreateParameter()
                };

                item.Parameter.ParameterName = paramName;
                item.Parameter.Value = queryValue;

                return item;
            }

            return null;
        }

        /// <summary>
        /// A thin wrapper over DbConnection.GetSchema, used by every branch that relies on the
        /// provider's own collections.
        /// </summary>
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            return connection.GetSchema(collectionName, restrictionValues);
        }

        /// <summary>
        /// Keeps a SQL condition together with the parameter it refers to, so each branch can join
        /// the texts and add the parameters from the same items.
        /// </summary>
        private class QueryItem
        {
            public string Text { get; set; }

            public DbParameter Parameter { get; set; }
        }
    }
}
