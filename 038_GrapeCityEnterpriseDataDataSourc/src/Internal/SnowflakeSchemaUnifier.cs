/*
 * Builds unified schema tables for a Snowflake connection. UnifySchema picks a branch by
 * lower-cased collection name, runs a SHOW command scoped as narrowly as the restriction values
 * allow, loads the result into a DataTable and passes it to SchemaTableMapping with column
 * mappings and row filters. Restrictions that the SHOW command cannot express become
 * SchemaMappingWhereClause predicates that compare case-insensitively. Foreign keys and unique
 * columns come from helper methods that filter with DataTable.Select expressions instead. Column
 * types arrive as JSON, and GetDataType reads them through DataTypeModel before the lookup in
 * SnowflakeDataTypeMappings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal
{
    /// <summary>
    /// Schema unifier for Snowflake that turns SHOW command output into the common column layout
    /// produced by CreateEmptySchema.
    /// </summary>
    internal class SnowflakeSchemaUnifier : SchemaUnifierBase
    {
        /// <summary>
        /// Restriction arrays are honoured only when they hold exactly four entries; any other
        /// length, or null, leaves the SHOW command unscoped and adds no filters. An unknown
        /// collection name throws GcException.
        /// </summary>
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            var schema = CreateEmptySchema(collectionName);
            switch (collectionName.ToLower())
            {
                case "tables":
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = "show tables";
                    SchemaMappingWhereClause schemaNameWhereClause = null;
                    // Index 0 is the database, 1 the schema and 2 the table name; index 3 is not
                    // used for tables.
                    if (restrictionValues != null && restrictionValues.Length == 4)
                    {
                        // For example, ["DB","PUBLIC",null,null] runs show tables in
                        // "DB"."PUBLIC", while ["DB",null,null,null] runs show tables in database
                        // "DB".
                        if (!string.IsNullOrEmpty(restrictionValues[0]) &&
                            !string.IsNullOrEmpty(restrictionValues[1]))
                        {
                            cmd.CommandText = "show tables in "+ QuotaName(restrictionValues[0]) + "." + QuotaName(restrictionValues[1]);
                        }
                        else if (!string.IsNullOrEmpty(restrictionValues[0]))
                        {
                            cmd.CommandText = "show tables in database " + QuotaName(restrictionValues[0]);
                        }
                        else if (!string.IsNullOrEmpty(restrictionValues[1]))
                        {
                            cmd.CommandText = "show tables in schema " + QuotaName(restrictionValues[1]);
                        }

                        // The table name cannot be put into the SHOW scope here, so it becomes a
                        // filter on the name column that runs after loading.
                        if (!String.IsNullOrEmpty(restrictionValues[2]))
                        {
                            schemaNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "name",
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[2])
                            };
                        }
                    }
                
                    var reader = cmd.ExecuteReader();
                    // The table is disposed when the case block ends, which is after
                    // SchemaTableMapping has read it.
                    using var table = new DataTable();
                    //The schema of reader is:
                    //  created_on TimestampNTZ(3), name Text, schema_name Text, kind Text, comment Text, cluster_by Text, rows Number,bytes Number, owner Text, retention_time Text, dropped TimestampNTZ(3)
                    //and we are only interested in
                    //  schema_name Text, name Text
                    //however we still need to load the whole schema in order to filter out views.
                    table.Load(reader);
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "schema_name",
                            TargetColumn = "TableSchema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "name",
                            TargetColumn = "TableName",
                            ValueMapping = o => o
                        }
                    };

                    // Only rows whose kind equals TABLE, ignoring case, are kept, and this filter
                    // is added whether or not restrictions were given.
                    var schemaMappingWhereClause = new SchemaMappingWhereClause
                    {
                        OriginColumn = "kind",
                        Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, "TABLE")
                    };
                    
                    // The kind filter always comes first; the name filter is appended only when
                    // restriction 2 was given.
                    SchemaMappingWhereClause[] whereClauses = null;
                    if (schemaNameWhereClause == null)
                    {
                        whereClauses = new[]
                        {
                            schemaMappingWhereClause
                        };
                    }
                    else
                    {
                        whereClauses =new[]
                        {
                            schemaMappingWhereClause,
                            schemaNameWhereClause
                        };
                    }
                
                    SchemaTableMapping(table, schema, schemaMappings, whereClauses);
                    break;
                } 
                case "columns":
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = "show columns";
                    SchemaMappingWhereClause catalogNameWhereClause = null;
                    SchemaMappingWhereClause schemaNameWhereClause = null;
                    SchemaMappingWhereClause tableNameWhereClause = null;
                    SchemaMappingWhereClause columnWhereClause = null;
                    // The branches are tried in order and the first match sets the scope.
                    // Database, schema and table give a three-part table name; schema and table
                    // give a two-part name; database and schema give a schema scope; database and
                    // table give no scope but two row filters; then a database, schema or table
                    // given on its own.
                    if (restrictionValues != null && restrictionValues.Length == 4)
                    {
                        if (!string.IsNullOrEmpty(restrictionValues[0]) && !string.IsNullOrEmpty(restrictionValues[1]) && !string.IsNullOrEmpty(restrictionValues[2]))
                        {
                            cmd.CommandText = "show columns in table "+ QuotaName(restrictionValues[0]) + "." + QuotaName(restrictionValues[1]) + "." + QuotaName(restrictionValues[2]);
                        }
                        else if (!string.IsNullOrEmpty(restrictionValues[1]) && !string.IsNullOrEmpty(restrictionValues[2]))
                        {
                            // This branch is reached only when the database is empty, so the name
                            // has two parts.
                            cmd.CommandText = "show columns in table " + QuotaName(restrictionValues[1]) + "." + QuotaName(restrictionValues[2]);
                        }
                        else if (!string.IsNullOrEmpty(restrictionValues[0]) && !string.IsNullOrEmpty(restrictionValues[1]))
                        {
                            // This branch is reached only when the table is empty.
                            cmd.CommandText = "show columns in schema " + QuotaName(restrictionValues[0]) + "." + QuotaName(restrictionValues[1]);
                        }
                        else if (!string.IsNullOrEmpty(restrictionValues[0]) && !string.IsNullOrEmpty(restrictionValues[2]))
                        {
                            // This branch is reached only when the schema is empty, and no SHOW
                            // form takes a database plus a table, so the command stays unscoped
                            // and rows are filtered by database_name and table_name after loading.
                            catalogNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "database_name", 
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[0])
                            };
                            tableNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "table_name", 
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[2])
                            };
                        }
                        else if (!String.IsNullOrEmpty(restrictionValues[0]))
                        {
                            // This branch is reached only when schema and table are both empty.
                            cmd.CommandText = "show columns in database " + QuotaName(restrictionValues[0]);
                        }
                        else if (!String.IsNullOrEmpty(restrictionValues[1]))
                        {
                            // This branch is reached only when database and table are empty; the
                            // schema is matched on loaded rows instead of in the command.
                            schemaNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "schema_name",
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[1])
                            };
                        }
                        else if (!String.IsNullOrEmpty(restrictionValues[2]))
                        {
                            // This branch is reached only when the table is the sole value given,
                            // so every column listed by the unscoped command is checked against
                            // table_name.
                            tableNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "table_name",
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[2])
                            };
                        }

                        // The column name is always a row filter, whichever scope was chosen
                        // above.
                        if (!string.IsNullOrEmpty(restrictionValues[3]))
                        {
                            columnWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "column_name",
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[3])
                            };
                        }
                    }
                
                    var reader = cmd.ExecuteReader();
                    using var table = new DataTable();
                    //The schema of reader is:
                    //table_name Text, schema_name Text, column_name Text, data_type Text, null? Text, default Text, kind Text, expression Text, comment Text, database_name Text, autoincrement Text
                    //and we are only interested in
                    //table_name Text, schema_name Text, column_name Text, data_type Text
                    table.Load(reader);
                    // data_type feeds three targets. For {"type":"TIMESTAMP_TZ"} DataType is the
                    // ClrType of that mapping, TypeSupplement is DBNull and IsContainTimeZone is
                    // true. For {"type":"DATE"} TypeSupplement is "Date". A type with no mapping
                    // gives a null DataType because of the ?. operator.
                    var schemaMappings = new List<SchemaMapping>()
                    {
                        new SchemaMapping()
                        {
                            OriginColumn = "column_name",
                            TargetColumn = "ColumnName",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "data_type",
                            TargetColumn = "DataType",
                            //The data_type is in json format
                            ValueMapping = o => SnowflakeDataTypeMappings.FindMapping(GetDataType(o as string))?.ClrType
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "schema_name",
                            TargetColumn = "TableSchema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "table_name",
                            TargetColumn = "TableName",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "data_type",
                            TargetColumn = "TypeSupplement",
                            ValueMapping = o => StringComparer.InvariantCultureIgnoreCase.Equals("date", GetDataType(o as string)) ? "Date" : DBNull.Value
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "data_type",
                            TargetColumn = "IsContainTimeZone",
                            ValueMapping = o => StringComparer.InvariantCultureIgnoreCase.Equals("TIMESTAMP_LTZ", GetDataType(o as string)) ||
                                                StringComparer.InvariantCultureIgnoreCase.Equals("TIMESTAMP_TZ", GetDataType(o as string))
                        }
                    };
                
                    // Only the filters that were built are collected; when there are none, null is
                    // passed instead of an empty array.
                    var whereClauses = new List<SchemaMappingWhereClause>();
                    if (catalogNameWhereClause != null)
                    {
                        whereClauses.Add(catalogNameWhereClause);
                    }
                    if (schemaNameWhereClause != null)
                    {
                        whereClauses.Add(schemaNameWhereClause);
                    }
                    if (tableNameWhereClause != null)
                    {
                        whereClauses.Add(tableNameWhereClause);
                    }
                    if (columnWhereClause != null)
                    {
                        whereClauses.Add(columnWhereClause);
                    }

                    SchemaTableMapping(table, schema, schemaMappings, whereClauses.Count == 0 ? null : whereClauses.ToArray());
                    break;
                }
                case "views":
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = "show views";
                    SchemaMappingWhereClause viewNameWhereClause = null;
                    // This follows the same scoping pattern as the tables branch: database and
                    // schema, database only or schema only, with the view name filtered after
                    // loading.
                    if (restrictionValues != null && restrictionValues.Length == 4)
                    {
                        if (!String.IsNullOrEmpty(restrictionValues[0]) && !String.IsNullOrEmpty(restrictionValues[1]))
                        {
                            cmd.CommandText = "show views in "+ QuotaName(restrictionValues[0]) + "." + QuotaName(restrictionValues[1]);
                        }
                        else if (!String.IsNullOrEmpty(restrictionValues[0]))
                        {
                            cmd.CommandText = "show views in database " + QuotaName(restrictionValues[0]);
                        }
                        else if (!String.IsNullOrEmpty(restrictionValues[1]))
                        {
                            cmd.CommandText = "show views in schema " + QuotaName(restrictionValues[1]);
                        }

                        // The view name is matched against the name column, ignoring case.
                        if (!String.IsNullOrEmpty(restrictionValues[2]))
                        {
                            viewNameWhereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "name",
                                Predicate = o => StringComparer.InvariantCultureIgnoreCase.Equals(o, restrictionValues[2])
                            };
                        }
                    }
                
                    var reader = cmd.ExecuteReader();
                    using var table = new DataTable();
                    //The schema of reader is:
                    //created_on TimestampNTZ(3), name Text, reserved Text, schema_name Text, text Text, owner Text, comment Text
                    //and we are only interested in
                    //schema_name Text, name Text
                    table.Load(reader);
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "schema_name",
                            TargetColumn = "TableSchema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "name",
                            TargetColumn = "TableName",
                            ValueMapping = o => o
                        }
                    };
                
                    //There are some system databases,we need to filter them out
                    var databaseNameWhereClause = new SchemaMappingWhereClause
                    {
                        OriginColumn = "schema_name",
                        Predicate = o => (o as string)?.ToUpper() != "INFORMATION_SCHEMA"
                    };
                    // The INFORMATION_SCHEMA filter always applies. Because it upper-cases first,
                    // information_schema is dropped too, and a null schema_name gives null, which
                    // is not equal, so that row is kept.
                    SchemaMappingWhereClause[] whereClauses = null;

                    if (viewNameWhereClause == null)
                    {
                        whereClauses = new[]
                        {
                            databaseNameWhereClause
                        };
                    }
                    else
                    {
                        whereClauses = new[]
                        {
                            databaseNameWhereClause,
                            viewNameWhereClause
                        };
                    }
                
                    SchemaTableMapping(table, schema, schemaMappings, whereClauses);
                    break;
                }
                // Restrictions are applied inside GetForeignKeys on the referencing (fk_) side, not
                // on the referenced (pk_) side.
                case "foreignkeys":
                {
                    // The returned table is already restricted, so no where clauses are passed to
                    // SchemaTableMapping below.
                    var table= GetForeignKeys(connection, restrictionValues);
                    // fk_ columns describe the referencing side and map to Schema, Table and
                    // Column; pk_ columns map to the Referenced targets.
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping()
                        {
                            OriginColumn = "fk_schema_name",
                            TargetColumn = "Schema",
                            ValueMapping = o => o
                        }, 
                        new SchemaMapping()
                        {
                            OriginColumn = "fk_table_name",
                            TargetColumn = "Table",
                            ValueMapping = o => o
                        },
                        new SchemaMapping()
                        {
                            OriginColumn = "fk_column_name",
                            TargetColumn = "Column",
                            ValueMapping = o => o
                        },
                        new SchemaMapping()
                        {
                            OriginColumn = "pk_schema_name",
                            TargetColumn = "ReferencedSchema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping()
                        {
                            OriginColumn = "pk_table_name",
                            TargetColumn = "ReferencedTable",
                            ValueMapping = o => o
                        },
                        new SchemaMapping()
                        {
                            OriginColumn = "pk_column_name",
                            TargetColumn = "ReferencedColumn",
                            ValueMapping = o => o
                        }
                    };
                    SchemaTableMapping(table, schema, schemaMappings);
                    break;
                }
                case "uniquecolumns":
                {
                    // The table combines unique-key and primary-key rows, already filtered by
                    // schema and table.
                    var table = GetUniqueColumns(connection, restrictionValues);
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "schema_name",
                            TargetColumn = "Schema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "table_name",
                            TargetColumn = "Table",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "column_name",
                            TargetColumn = "Column",
                            ValueMapping = o => o
                        }
                    };
                    SchemaTableMapping(table, schema, schemaMappings);
                    break;
                }
                default:
                    // A null collection name is recorded as an empty string in the error info.
                    throw new GcException(Internal.ErrorCodes.UnsupportedCollectionName).AddInfo("CollectionName", collectionName ?? string.Empty);
            }

            return schema;
        }

        /// <summary>
        /// Wraps a restriction in double quotes and doubles any embedded ones, so ab"c becomes
        /// "ab""c".
        /// </summary>
        private string QuotaName(string restrictionValue)
        {
            return "\"" + EscapeQuotationMark(restrictionValue) + "\"";
        }

        private string EscapeQuotationMark(string str) => str?.Replace("\"", "\"\"");

        /// <summary>
        /// Deserializes the JSON type description and returns its type field. For example,
        /// {"type":"NUMBER","precision":38,"scale":0} gives "NUMBER"; Json.NET matches the
        /// lower-case key to the Type property.
        /// </summary>
        private string GetDataType(string dataTypeString)
        {
            var model = JsonConvert.DeserializeObject<DataTypeModel>(dataTypeString);
            return model.Type;
        }
        /// <summary>
        /// Runs SHOW IMPORTED KEYS without scope and loads every row. When restriction 1 (schema)
        /// or 2 (table) is set, it returns only the matching rows through a DataTable.Select
        /// expression; otherwise it returns the full table. whereClause first holds the command
        /// text and later the filter expression.
        /// </summary>
        static DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
        {

            string whereClause = "SHOW IMPORTED KEYS";

            var cmd = connection.CreateCommand();
            cmd.CommandText = whereClause;
            using var reader = cmd.ExecuteReader();

            var dt = new DataTable();
            dt.Load(reader);

            // Clone copies the column structure without rows, so matching rows can be imported
            // into it.
            var ret = dt.Clone();

            // A null or empty restriction array returns every imported key unfiltered.
            if (restrictions != null && restrictions.Any())
            {
                var schemaName = restrictions[1];
                var tableName = restrictions[2];
                if (!String.IsNullOrEmpty(schemaName) || !String.IsNullOrEmpty(tableName))
                {
                    var sb = new System.Text.StringBuilder();
                    if (!String.IsNullOrEmpty(schemaName))
                    {
                        // Single quotes are doubled for the Select expression syntax, so O'Brien
                        // becomes fk_schema_name='O''Brien'.
                        sb.Append("fk_schema_name='").Append(schemaName.Replace("'", "''")).Append("'");
                        if (!String.IsNullOrEmpty(tableName))
                        {
                            sb.Append("and fk_table_name='").Append(tableName.Replace("'", "''")).Append("'");
                        }
                    }
                    else if (!String.IsNullOrEmpty(tableName))
                    {
                        sb.Append("fk_table_name='").Append(tableName.Replace("'", "''")).Append("'");
                    }

                    whereClause = sb.ToString();
                }
                else
                {
                    return dt;
                }
            }
            else
            {
                return dt;
            }

            // Each row that matches the expression is copied into the empty clone.
            foreach (var dr in dt.Select(whereClause))
            {
                ret.ImportRow(dr);
            }

            return ret;
        }

        /// <summary>
        /// Runs SHOW UNIQUE KEYS and then SHOW PRIMARY KEYS on one command object and merges the
        /// primary-key rows into the unique-key table's structure. Restriction indexes 1 and 2
        /// narrow both sets with the same Select expression.
        /// </summary>
        static DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
        {
            var cmd = connection.CreateCommand();

            cmd.CommandText = "SHOW UNIQUE KEYS";

            var retTable = new DataTable();
            var tmpTable = new DataTable();

            // The first reader is disposed before the command text changes, so the second query
            // runs on a connection with no open reader.
            using (var reader = cmd.ExecuteReader()) retTable.Load(reader);

            cmd.CommandText = "SHOW PRIMARY KEYS";

            using (var reader = cmd.ExecuteReader()) tmpTable.Load(reader);

            // When schema or table is given, a fresh clone gets the filtered unique-key rows first
            // and then the filtered primary-key rows.
            if (restrictions != null && restrictions.Any())
            {
                var schemaName = restrictions[1];
                var tableName = restrictions[2];
                if (!String.IsNullOrEmpty(schemaName) || !String.IsNullOrEmpty(tableName))
                { 
                    var tbl = retTable.Clone();

                    var sb = new System.Text.StringBuilder();
                    if (!String.IsNullOrEmpty(schemaName))
                    {
                        sb.Append("schema_name='").Append(schemaName.Replace("'", "''")).Append("'");
                        if (!String.IsNullOrEmpty(tableName))
                        {
                            sb.Append("and table_name='").Append(tableName.Replace("'", "''")).Append("'");
                        }
                    }
                    else if (!String.IsNullOrEmpty(tableName))
                    {
                        sb.Append("table_name='").Append(tableName.Replace("'", "''")).Append("'");
                    }

                    // The expression is built once and applied to both tables, which both expose
                    // schema_name and table_name columns.
                    var whereClause = sb.ToString();
                    var tblArr = retTable.Select(whereClause);
                    var pkArr = tmpTable.Select(whereClause);

                    foreach (var dr in tblArr)
                        tbl.ImportRow(dr);

                    foreach (var dr in pkArr)
                        tbl.ImportRow(dr);

                    return tbl;
                }
            }

            // This is reached with no restrictions, or when schema and table are both empty; all
            // primary-key rows are appended to the unique-key rows.
            foreach (DataRow dr in tmpTable.Rows)
            {
                retTable.ImportRow(dr);
            }

            return retTable;
        }
    }

    /// <summary>
    /// Holds only the type field of the JSON in data_type; the other fields in that JSON are not
    /// bound.
    /// </summary>
    class DataTypeModel
    {
        public string Type { get; set; }
    }
}
