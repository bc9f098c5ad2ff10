/*
 * Turns SQL Server schema metadata into the unified schema tables of SchemaUnifierBase.
 * UnifySchema switches on a collection name, fetches a source DataTable, and copies chosen columns
 * into a table from CreateEmptySchema through lists of SchemaMapping entries, some with a row
 * filter. Tables, columns, views and unique columns first try the provider's GetSchema or a
 * catalog query. If that throws, they retry with the CRM queries built on sys views, and if the
 * retry also fails the first exception is rethrown. Procedures, procedure parameters and foreign
 * keys have no fallback. Each helper builds its SQL by appending schema, table or column filters
 * from restrictionValues as quoted literals passed through EscapeLiteral.
 */
#nullable enable
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.SqlServer.Internal
{
    /// <summary>
    /// Holds no instance state apart from the SQL text constants, so every call works only from its
    /// connection, collection name and restriction array.
    /// </summary>
    internal class SqlSchemaUnifier : SchemaUnifierBase
    {
        /// <summary>
        /// Lists schema and name of every user table from sys.tables. It ends without a WHERE, so
        /// GetCRMTables appends its own where clause directly after it.
        /// </summary>
        private const string _listCRMTables = @"
select schema_name(t.schema_id) as TABLE_SCHEMA,
       t.name as TABLE_NAME
from sys.tables t 
";

        /// <summary>
        /// Lists columns with their type name from sys.types and a YES/NO nullability in the
        /// INFORMATION_SCHEMA style. Joining on sys.objects returns columns of every object that
        /// has them, not only tables. The columns are aliased to the INFORMATION_SCHEMA names, so
        /// the same mappings in UnifySchema read either source.
        /// </summary>
        private const string _listCRMColumns = @"
SELECT	c.name as COLUMN_NAME,
		t.name as DATA_TYPE,
		schema_name(o.schema_id) as TABLE_SCHEMA,
		o.name as TABLE_NAME,
		CASE WHEN c.is_nullable = 1 THEN 'YES' ELSE 'NO' END as IS_NULLABLE
FROM	sys.columns c 
		JOIN sys.objects o ON o.object_id = c.object_id 
		JOIN sys.types t ON c.user_type_id = t.user_type_id
";

        /// <summary>
        /// Lists views from sys.objects with type 'V'. Because the text already has a WHERE,
        /// GetCRMViews adds its filters with a leading and.
        /// </summary>
        private const string _listCRMViews = @"
select	schema_name(schema_id) AS TABLE_SCHEMA,
		name as TABLE_NAME
from	sys.objects
WHERE	type = 'V' 
";

        /// <summary>
        /// Returns one row per column pair of each foreign key, so a key over two columns yields
        /// two rows with the same FK_NAME. The bracketed aliases are the origin column names the
        /// foreignkeys mappings read. The text ends after the joins, so GetForeignKeys appends a
        /// where on sch.name and tab1.name.
        /// </summary>
        private const string _listForeignKeys = @"
SELECT  obj.name AS FK_NAME,
    sch.name AS [schema_name],
    tab1.name AS [table],
    col1.name AS [column],
	sch_ref.name AS [referenced_schema],
    tab2.name AS [referenced_table],
    col2.name AS [referenced_column]
FROM sys.foreign_key_columns fkc
INNER JOIN sys.objects obj
    ON obj.object_id = fkc.constraint_object_id
INNER JOIN sys.tables tab1
    ON tab1.object_id = fkc.parent_object_id
INNER JOIN sys.schemas sch
    ON tab1.schema_id = sch.schema_id
INNER JOIN sys.columns col1
    ON col1.column_id = parent_column_id AND col1.object_id = tab1.object_id
INNER JOIN sys.tables tab2
    ON tab2.object_id = fkc.referenced_object_id
INNER JOIN sys.schemas sch_ref
	ON tab2.schema_id = sch_ref.schema_id
INNER JOIN sys.columns col2
    ON col2.column_id = referenced_column_id AND col2.object_id = tab2.object_id
";

        /// <summary>
        /// Finds single-column unique keys. schema_cte lists each column of every unique index,
        /// named after its key constraint when one exists, on objects not shipped by the engine.
        /// valid_keys_cte keeps only names with exactly one column, and the final join returns
        /// those columns. Example: a unique index on (A) yields A, while one on (A, B) counts two
        /// columns and yields nothing. Filters from GetUniqueColumns are appended after the last
        /// join as a WHERE on schema_cte.
        /// </summary>
        private const string _listUniqueColumns = @"
WITH schema_cte AS 
(
    select 
        schema_name(t.schema_id) as [schema],
        t.[name] as table_view, 
        COALESCE(c.[name],i.[name]) as constraint_index_name,
        column_names as [column]
    from sys.objects t
        left outer join sys.indexes i
            on t.object_id = i.object_id
        left outer join sys.key_constraints c
            on i.object_id = c.parent_object_id 
            and i.index_id = c.unique_index_id
        cross apply (
            select 
                col.[name]
            from 
                sys.index_columns ic
            inner join sys.columns col
                on ic.object_id = col.object_id
                and ic.column_id = col.column_id
            where ic.object_id = t.object_id
                and ic.index_id = i.index_id
        ) D (column_names)
    where is_unique = 1
    and t.is_ms_shipped <> 1
),
valid_keys_cte AS
(
    select [schema],[table_view],[constraint_index_name]
    from schema_cte
    group by [schema],[table_view],[constraint_index_name]
    having COUNT([column])=1
)
select
    schema_cte.[schema],
    schema_cte.[table_view],
    schema_cte.[column]
from 
    schema_cte 
join 
    valid_keys_cte 
    on schema_cte.[schema]=valid_keys_cte.[schema]
        and schema_cte.table_view=valid_keys_cte.table_view
        and schema_cte.constraint_index_name=valid_keys_cte.constraint_index_name
";

        /// <summary>
        /// Fallback for unique columns that reads only indexes backing unique constraints on
        /// tables. It has no one-column check, so each column of a multi-column constraint comes
        /// back as its own row.
        /// </summary>
        private const string _listCRMUniqueColumns = @"
select
    schema_name(obj.schema_id) as [schema],
    tab.name as [table_view],
    col.name as [column]
from
    sys.indexes as idx
    join sys.index_columns idxCol on (
        idx.object_id = idxCol.object_id
        and idx.index_id = idxCol.index_id
        and idx.is_unique_constraint = 1
    )
    join sys.tables tab on idx.object_id = tab.object_id
    join sys.columns col on (
        idx.object_id = col.object_id
        and idxCol.column_id = col.column_id
    )
    join sys.objects obj on idx.object_id = obj.object_id 
";
        /// <summary>
        /// Builds and returns the unified table for collectionName, matched through ToLower, so
        /// "Columns" and "COLUMNS" both work. restrictionValues goes to GetSchema or to the query
        /// builders, which read schema from index 1, table from index 2 and column from index 3. An
        /// unknown name throws GcException with CollectionNotFound.
        /// </summary>
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // Created before the switch so each branch fills the same target. The fallback paths
            // replace it with a fresh one.
            DataTable destTable = CreateEmptySchema(collectionName);
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        DataTable originTable = new DataTable();

                        // Only schema and name are copied, both unchanged. The same list is reused
                        // by the fallback, which works because _listCRMTables aliases its columns
                        // as TABLE_SCHEMA and TABLE_NAME.
                        var mappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "TableSchema",
                                ValueMapping = (o) => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn="TABLE_NAME",
                                TargetColumn="TableName",
                                ValueMapping=(o)=>o
                            },
                        };
                        try
                        {
                            // GetSchema applies restrictionValues itself, in the provider's order
                            // of catalog, schema, table and table type.
                            originTable = GetCollection(connection, "tables", restrictionValues);
                            // The GetSchema tables collection also lists views, so rows are kept
                            // only when TABLE_TYPE equals BASE TABLE or TABLE, ignoring case. The
                            // fallback needs no such filter because it reads sys.tables.
                            var whereClause = new SchemaMappingWhereClause
                            {
                                OriginColumn = "TABLE_TYPE",
                                Predicate = (o) => StringComparer.InvariantCultureIgnoreCase.Equals(o, "BASE TABLE") || StringComparer.InvariantCultureIgnoreCase.Equals(o, "TABLE")
                            };
                            SchemaTableMapping(originTable, destTable, mappings, whereClause);
                        }
                        catch (Exception oex)
                        {
                            try
                            {
                                // A fresh target is used because mapping may already have added
                                // rows before the failure, and reusing destTable could leave those
                                // partial rows beside the fallback's.
                                destTable = CreateEmptySchema(collectionName);
                                SchemaTableMapping(GetCRMTables(connection, restrictionValues), destTable, mappings);
                            }
                            catch
                            {
                                // When the fallback also fails, the exception from GetSchema is
                                // thrown instead of the fallback's, so callers see the first
                                // cause.
                                throw oex;
                            }
                        }
                    };
                    break;
                case "columns":
                    {
                        DataTable originTable = new DataTable();

                        // Maps each source column to its unified name; the list is shared by the
                        // GetSchema path and the CRM fallback, whose query aliases the same source
                        // names. NotNull is true when IS_NULLABLE is "NO" in any case, or a string
                        // that bool.TryParse reads as false. It is false for any non-string such
                        // as DBNull. Example: "NO" gives true, "YES" gives false, "False" gives
                        // true.
                        var mappings = new List<SchemaMapping>()
                    {
                        new SchemaMapping
                        {
                            OriginColumn="COLUMN_NAME",
                            TargetColumn="ColumnName",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping
                        {
                            OriginColumn="DATA_TYPE",
                            TargetColumn="DataType",
                            ValueMapping=(o)=>SqlServerDataTypeMappings.FindMapping(o as string)?.ClrType
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "TABLE_SCHEMA",
                            TargetColumn = "TableSchema",
                            ValueMapping = (o) => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn="TABLE_NAME",
                            TargetColumn="TableName",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping
                        {
                            OriginColumn="DATA_TYPE",
                            TargetColumn="TypeSupplement",
                            ValueMapping=o=>{
                                // TypeSupplement marks only the SQL type named date, ignoring
                                // case, with "Date"; every other type, datetime and datetime2
                                // included, gets DBNull. The DataType mapping above resolves the
                                // type name through SqlServerDataTypeMappings.FindMapping, giving
                                // null when no mapping exists. IsContainTimeZone below is true
                                // only for datetimeoffset.
                                if (!StringComparer.InvariantCultureIgnoreCase.Equals("date", o))
                                    return DBNull.Value;
                                return "Date";
                            }
                        },
                        new SchemaMapping
                        {
                            OriginColumn="IS_NULLABLE",
                            TargetColumn="NotNull",
                            ValueMapping=o=> o is string s?s.Equals("NO",StringComparison.OrdinalIgnoreCase)||bool.TryParse(s,out var b)&&!b:(bool?)(false)
                        },
                        new SchemaMapping
                        {
                            OriginColumn="DATA_TYPE",
                            TargetColumn="IsContainTimeZone",
                            ValueMapping=o=> StringComparer.InvariantCultureIgnoreCase.Equals("datetimeoffset",o)
                        },
                    };
                        try
                        {
                            // The GetSchema columns collection takes restrictions in the order
                            // catalog, schema, table, column, the same positions the CRM fallback
                            // and the description query read at indexes 1 to 3.
                            originTable = GetCollection(connection, "columns", restrictionValues);
                            // Sorting the default view by ordinal_position and copying it with
                            // ToTable hands rows to SchemaTableMapping in column declaration
                            // order, not in the order GetSchema returned them.
                            originTable.DefaultView.Sort = "ordinal_position ASC";
                            SchemaTableMapping(originTable.DefaultView.ToTable(), destTable, mappings);
                            // The description query runs its own command, which needs an open
                            // connection. It is opened here if needed and not closed afterwards.
                            if (connection.State != ConnectionState.Open)
                                connection.Open();
                            var cmd = connection.CreateCommand();
                            // Reads MS_Description extended properties for the same restrictions
                            // and hands them with destTable to DescriptionMapping, once destTable
                            // already holds the column rows.
                            cmd.CommandText = GetQueryDescriptionCommandText(restrictionValues);
                            using (System.Data.Common.DbDataReader reader = cmd.ExecuteReader())
                                DescriptionMapping(GetTable(reader), destTable);
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the block, the description query included, discards
                            // the partial target and retries with _listCRMColumns. Fallback rows
                            // keep the query's order and get no descriptions.
                            try
                            {
                                destTable = CreateEmptySchema(collectionName);
                                SchemaTableMapping(GetCRMColumns(connection, restrictionValues), destTable, mappings);
                            }
                            catch
                            {
                                // Rethrows the first exception when the fallback fails too.
                                throw ex;
                            }
                        }
                    };
                    break;
                case "views":
                    {
                        var originTable = new DataTable();
                        // Unlike tables and columns, only the fetch is retried here. Mapping
                        // happens once, after whichever source succeeded.
                        try
                        {
                            originTable = GetCollection(connection, "views", restrictionValues);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                originTable = GetCRMViews(connection, restrictionValues);
                            }
                            catch (Exception)
                            {
                                throw ex;
                            }
                        }
                        var mappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "TABLE_SCHEMA",
                                TargetColumn = "TableSchema",
                                ValueMapping = (o) => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn="TABLE_NAME",
                                TargetColumn="TableName",
                                ValueMapping=(o)=>o
                            },
                        };
                        // Drops rows whose TABLE_SCHEMA is exactly "sys", using an ordinal,
                        // case-sensitive comparison. A non-string value becomes null through the
                        // as cast and is kept.
                        var whereClause = new SchemaMappingWhereClause
                        {
                            OriginColumn="TABLE_SCHEMA",
                            Predicate=o=> o as string!="sys"
                        };
                        SchemaTableMapping(originTable, destTable, mappings, whereClause);
                    }
                    ;
                    break;
                case "procedures":
                    {
                        // Queries INFORMATION_SCHEMA.ROUTINES directly with text from
                        // GetQueryCommandText. This branch does not open the connection, so it
                        // must already be open, and no fallback is tried.
                        var cmd = connection.CreateCommand();
                        cmd.CommandText = GetQueryCommandText(restrictionValues);
                        DataTable originTable = GetTable(cmd.ExecuteReader());
                        var mappings = new List<SchemaMapping>()
                    {
                        new SchemaMapping
                        {
                            OriginColumn="ROUTINE_SCHEMA",
                            TargetColumn="ProcedureSchema",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping
                        {
                            OriginColumn="ROUTINE_NAME",
                            TargetColumn="ProcedureName",
                            ValueMapping=(o)=>o
                        }
                    };
                        // Keeps procedures only: rows whose ROUTINE_TYPE is exactly "FUNCTION" are
                        // skipped, compared case-sensitively.
                        var whereClause = new SchemaMappingWhereClause
                        {
                            OriginColumn = "ROUTINE_TYPE",
                            Predicate = (o) => o as string != "FUNCTION",
                        };
                        SchemaTableMapping(originTable, destTable, mappings, whereClause);
                    };
                    break;
                case "procedure parameters":
                    {
                        // The GetSchema collection name has no space, while the switch matches
                        // "procedure parameters" with one. With no fallback, a failure here
                        // propagates.
                        var originTable = GetCollection(connection, "procedureparameters", restrictionValues);
                        var mappings = new List<SchemaMapping>()
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "SPECIFIC_NAME",
                            TargetColumn = "ProcedureName",
                            ValueMapping = (o) => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "ORDINAL_POSITION",
                            TargetColumn = "ParameterPosition",
                            ValueMapping = (o) => {
                                // Position 0 maps to null and any other position to its integer,
                                // parsing the value's text twice: "0" gives null, "3" gives 3. A
                                // value whose text is not an integer, such as DBNull with text "",
                                // makes int.Parse throw.
                                if(int.Parse(o.ToString()) == 0)
                                    return null;
                                return int.Parse(o.ToString());
                            }
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "PARAMETER_MODE",
                            TargetColumn = "ParameterMode",
                            ValueMapping = (o) => o.ToString()
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "PARAMETER_NAME",
                            TargetColumn = "ParameterName",
                            ValueMapping =  (o) => {
                                // Empty names stay empty and every other value passes through
                                // unchanged. Because DBNull.Value.ToString() is "", a missing name
                                // comes out as "" rather than DBNull. PARAMETER_MODE above is also
                                // turned into text, so a DBNull mode becomes "" as well.
                                if(StringComparer.InvariantCultureIgnoreCase.Equals("",o.ToString()))
                                    return "";
                                return o;
                            }
                        },
                        new SchemaMapping
                        {
                            OriginColumn="DATA_TYPE",
                            TargetColumn="ParameterType",
                            ValueMapping=(o)=> {
                                // The literal "REF CURSOR" maps to the CursorParameter type. Other
                                // names go through FindMapping and give null when unmapped. The
                                // direct string cast throws InvalidCastException for a DBNull
                                // value.
                                if((string)o == "REF CURSOR")
                                    return typeof(Common.DataType.CursorParameter);
                                return SqlServerDataTypeMappings.FindMapping(o as string)?.ClrType;
                            }
                        },
                        new SchemaMapping
                        {
                            OriginColumn="DATA_TYPE",
                            TargetColumn="TypeSupplement",
                            ValueMapping=o=>{
                                // Same rule as in the columns branch: only the date type gets
                                // "Date".
                                if (!StringComparer.InvariantCultureIgnoreCase.Equals("date", o))
                                    return DBNull.Value;
                                return "Date";
                            }
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "SPECIFIC_SCHEMA",
                            TargetColumn = "SchemaName",
                            ValueMapping = (o) => o
                        },
                    };
                        SchemaTableMapping(originTable, destTable, mappings);
                    };
                    break;
                case "foreignkeys":
                    {
                        // Foreign keys come only from _listForeignKeys, restricted by schema and
                        // table of the referencing side. FK_NAME is fetched, but no mapping copies
                        // it.
                        var originTable = GetForeignKeys(connection, restrictionValues);
                        var mappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "schema_name",
                                TargetColumn = "Schema",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "table",
                                TargetColumn = "Table",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "column",
                                TargetColumn = "Column",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "referenced_schema",
                                TargetColumn = "ReferencedSchema",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "referenced_table",
                                TargetColumn = "ReferencedTable",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "referenced_column",
                                TargetColumn = "ReferencedColumn",
                                ValueMapping = o => o
                            },
                        };
                        SchemaTableMapping(originTable, destTable, mappings);
                    }
                    ;
                    break;
                case "uniquecolumns":
                    {
                        var originTable = new DataTable();
                        // GetUniqueColumns returns single-column unique indexes. If it throws,
                        // GetCRMUniqueColumns retries with unique constraints only, and the first
                        // exception is rethrown when both fail.
                        try
                        {
                            originTable = GetUniqueColumns(connection, restrictionValues);
                        }
                        catch (Exception outterException)
                        {
                            try
                            {
                                originTable = GetCRMUniqueColumns(connection, restrictionValues);
                            }
                            catch
                            {
                                throw outterException;
                            }

                            
                        }
                        // Both queries alias schema, table_view and column, so one mapping list
                        // serves whichever source answered.
                        var mappings = new List<SchemaMapping>()
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "schema",
                                TargetColumn = "Schema",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "table_view",
                                TargetColumn = "Table",
                                ValueMapping = o => o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "column",
                                TargetColumn = "Column",
                                ValueMapping = o => o
                            }
                        };
                        SchemaTableMapping(originTable, destTable, mappings);
                    }
                    ;
                    break;
                default:
                    // The error carries the name as given, before lowering, under the key
                    // CollectionName.
                    throw new GcException(GcErrorCode.CollectionNotFound).AddInfo("CollectionName", collectionName);
            }
            return destTable;
        }

        /// <summary>
        /// Thin wrapper over DbConnection.GetSchema; collection names and restriction order follow
        /// the provider's schema collections.
        /// </summary>
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            return connection.GetSchema(collectionName, restrictionValues);
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: O'Brien
        /// becomes O''Brien. Null stays null, which StringBuilder.Append and string concatenation
        /// treat as empty text.
        /// </summary>
        private static string? EscapeLiteral(string? value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs _listCRMTables with optional filters on schema at index 1 and table at index 2;
        /// index 0 is not read. A non-empty array must hold at least three entries. With {null,
        /// "dbo", "Orders"} the query ends in where schema_name(t.schema_id)='dbo' and
        /// t.name='Orders'. With only a table it ends in where t.name='Orders'.
        /// </summary>
        private DataTable GetCRMTables(DbConnection connection, string[] restrictionValues)
        {
            string str;
            if (restrictionValues != null && restrictionValues.Any())
            {
                var schemaName = restrictionValues[1];
                var tableName = restrictionValues[2];
                // When both values are empty the unfiltered query is used, the same as for a null
                // or empty array.
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder builder = new StringBuilder(_listCRMTables);
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append("where schema_name(t.schema_id)='").Append(EscapeLiteral(schemaName)).Append("'");
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            builder.Append(" and t.name='").Append(EscapeLiteral(tableName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append("where t.name='").Append(EscapeLiteral(tableName)).Append("'");
                    }
                    str = builder.ToString();
                }
                else
                {
                    str = _listCRMTables;
                }
            }
            else
            {
                str = _listCRMTables;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                // DataTable.Load reads every row and takes its columns from the reader, so the
                // result carries the query's aliased names that the mappings expect.
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

        /// <summary>
        /// Same pattern as GetCRMTables, with a third filter on column name at index 3, so a
        /// non-empty array needs four entries. Each present value adds one condition; the first
        /// starts with where and the rest with and. Example: {null, null, "Orders", "Id"} gives
        /// where o.name='Orders' and c.name='Id'.
        /// </summary>
        private DataTable GetCRMColumns(DbConnection connection, string[] restrictionValues)
        {
            string str;
            if (restrictionValues != null && restrictionValues.Any())
            {
                var schemaName = restrictionValues[1];
                var tableName = restrictionValues[2];
                var columnName = restrictionValues[3];
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName) || !string.IsNullOrEmpty(columnName))
                {
                    StringBuilder builder = new StringBuilder(_listCRMColumns);
                    // schema_name(o.schema_id) reads the schema from the object that owns the
                    // column, not from sys.types.
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append("where schema_name(o.schema_id)='").Append(EscapeLiteral(schemaName)).Append("'");
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            builder.Append(" and o.name='").Append(EscapeLiteral(tableName)).Append("'");
                            if (!string.IsNullOrEmpty(columnName))
                            {
                                builder.Append(" and c.name='").Append(EscapeLiteral(columnName)).Append("'");
                            }
                        }
                        else if (!string.IsNullOrEmpty(columnName))
                        {
                            // Schema plus column without a table still filters on both, joined by
                            // and.
                            builder.Append(" and c.name='").Append(EscapeLiteral(columnName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append("where o.name='").Append(EscapeLiteral(tableName)).Append("'");
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            builder.Append(" and c.name='").Append(EscapeLiteral(columnName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(columnName))
                    {
                        builder.Append("where c.name='").Append(EscapeLiteral(columnName)).Append("'");
                    }
                    str = builder.ToString();
                }
                else
                {
                    str = _listCRMColumns;
                }
            }
            else
            {
                str = _listCRMColumns;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

        /// <summary>
        /// Filters views by schema and table. _listCRMViews already ends in WHERE type = 'V', so
        /// each filter is added with a leading and, and the two filters are independent rather than
        /// nested.
        /// </summary>
        private DataTable GetCRMViews(DbConnection connection, string[] restrictionValues)
        {
            string str;
            if (restrictionValues != null && restrictionValues.Any())
            {
                var schemaName = restrictionValues[1];
                var tableName = restrictionValues[2];
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder builder = new StringBuilder(_listCRMViews);
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append(" and schema_name(schema_id)='").Append(EscapeLiteral(schemaName)).Append("'");
                    }
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append(" and name='").Append(EscapeLiteral(tableName)).Append("'");
                    }
                    
                    str = builder.ToString();
                }
                else
                {
                    str = _listCRMViews;
                }
            }
            else
            {
                str = _listCRMViews;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

        /// <summary>
        /// Builds a query over INFORMATION_SCHEMA.ROUTINES in which restriction i filters column
        /// restrictions[i] with LIKE, so values may carry % or _ wildcards. Null or empty values
        /// are skipped and entries past the fourth are ignored. Example: {null, "dbo", "Get%"}
        /// gives SELECT * FROM INFORMATION_SCHEMA.ROUTINES WHERE SPECIFIC_SCHEMA LIKE 'dbo' AND
        /// SPECIFIC_NAME LIKE 'Get%'.
        /// </summary>
        private string GetQueryCommandText(string[] restrictionValues)
        {
            string[] restrictions = new string[] { "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "ROUTINE_TYPE" };
            StringBuilder commandBuilder = new StringBuilder("SELECT * FROM INFORMATION_SCHEMA.ROUTINES");
            StringBuilder restrictionBuilder = new StringBuilder();
            if (restrictionValues != null)
            {
                for (int i = 0; i < restrictions.Length; ++i)
                {
                    // Stops early for arrays shorter than the four restriction names.
                    if (i >= restrictionValues.Length)
                        break;
                    if (restrictionValues[i] == null || restrictionValues[i] == string.Empty)
                        continue;
                    // AND is written only between conditions, never before the first.
                    if (restrictionBuilder.Length > 0) restrictionBuilder.Append(" AND ");
                    restrictionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} LIKE '{1}'", restrictions[i], EscapeLiteral(restrictionValues[i]));
                }
            }
            // WHERE is added only when at least one restriction produced a condition.
            if (restrictionBuilder.Length > 0)
            {
                commandBuilder.AppendFormat(CultureInfo.InvariantCulture, " WHERE {0}", restrictionBuilder.ToString());
            }
            return commandBuilder.ToString();
        }

        /// <summary>
        /// Builds the column-description query. The right outer join keeps every
        /// INFORMATION_SCHEMA.COLUMNS row, with the MS_Description property of the matching column
        /// when one exists and NULL otherwise.
        /// </summary>
        private string GetQueryDescriptionCommandText(string[] restrictionValues)
        {
            //https://msdn.microsoft.com/en-us/library/ms190243.aspx
            var result = @"
SELECT
	[TableSchema] = informationSchema.TABLE_SCHEMA,
	[TableName] = informationSchema.TABLE_NAME,
	[ColumnName] = informationSchema.COLUMN_NAME,
	[Description] = s.value
FROM
	sys.extended_properties s
INNER JOIN
	sys.columns sc
ON	
	s.major_id = sc.object_id 
	AND s.minor_id = sc.column_id 
	AND s.name = 'MS_Description'
RIGHT OUTER JOIN 
	INFORMATION_SCHEMA.COLUMNS informationSchema
ON 
	OBJECT_ID(informationSchema.TABLE_SCHEMA + '.' + informationSchema.TABLE_NAME) = s.major_id 
	AND informationSchema.COLUMN_NAME = sc.name";
            // Restrictions at indexes 1 to 3 are appended with AND to the end of the query text.
            // This builder reads those indexes whenever the array is non-null, so it needs at
            // least four entries.
            if (restrictionValues != null)
            {
                if (!string.IsNullOrEmpty(restrictionValues[1]))
                {
                    result += " AND informationSchema.TABLE_SCHEMA='" + EscapeLiteral(restrictionValues[1]) + "'";
                }
                if (!string.IsNullOrEmpty(restrictionValues[2]))
                {
                    result += " AND informationSchema.TABLE_NAME='" + EscapeLiteral(restrictionValues[2]) + "'";
                }
                if (!string.IsNullOrEmpty(restrictionValues[3]))
                {
                    result += " AND informationSchema.COLUMN_NAME='" + EscapeLiteral(restrictionValues[3]) + "'";
                }
            }
            return result;
        }

        /// <summary>
        /// Same filter pattern as GetCRMTables, applied to the referencing table through sch.name
        /// and tab1.name, so keys are found by the table that declares them, not the table they
        /// point to.
        /// </summary>
        private static DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
        {
            string str;
            if (restrictions != null && restrictions.Any())
            {
                var schemaName = restrictions[1];
                var tableName = restrictions[2];
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder builder = new StringBuilder(_listForeignKeys);
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append("where sch.name='").Append(EscapeLiteral(schemaName)).Append("'");
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            builder.Append(" and tab1.name='").Append(EscapeLiteral(tableName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append("where tab1.name='").Append(EscapeLiteral(tableName)).Append("'");
                    }
                    str = builder.ToString();
                }
                else
                {
                    str = _listForeignKeys;
                }
            }
            else
            {
                str = _listForeignKeys;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

        /// <summary>
        /// Applies schema and table filters to the outer query of _listUniqueColumns, after the
        /// CTEs have already reduced keys to single columns.
        /// </summary>
        private static DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
        {
            string str;
            if (restrictions != null && restrictions.Any())
            {
                var schemaName = restrictions[1];
                var tableName = restrictions[2];
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder builder = new StringBuilder(_listUniqueColumns);
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append("where schema_cte.[schema]='").Append(EscapeLiteral(schemaName)).Append("'");
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            builder.Append(" and schema_cte.table_view='").Append(EscapeLiteral(tableName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append("where schema_cte.table_view='").Append(EscapeLiteral(tableName)).Append("'");
                    }
                    str = builder.ToString();
                }
                else
                {
                    str = _listUniqueColumns;
                }
            }
            else
            {
                str = _listUniqueColumns;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

        /// <summary>
        /// Same filters as GetUniqueColumns, addressed through schema_name(obj.schema_id) and
        /// tab.name of the constraint-only query.
        /// </summary>
        private static DataTable GetCRMUniqueColumns(DbConnection connection, string[] restrictions)
        {
            string str;
            if (restrictions != null && restrictions.Any())
            {
                var schemaName = restrictions[1];
                var tableName = restrictions[2];
                if (!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder builder = new StringBuilder(_listCRMUniqueColumns);
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        builder.Append("where schema_name(obj.schema_id)='").Append(EscapeLiteral(schemaName)).Append("'");
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            builder.Append(" and tab.name='").Append(EscapeLiteral(tableName)).Append("'");
                        }
                    }
                    else if (!string.IsNullOrEmpty(tableName))
                    {
                        builder.Append("where tab.name='").Append(EscapeLiteral(tableName)).Append("'");
                    }
                    str = builder.ToString();
                }
                else
                {
                    str = _listCRMUniqueColumns;
                }
            }
            else
            {
                str = _listCRMUniqueColumns;
            }

            var cmd = connection.CreateCommand();
            cmd.CommandText = str;
            using (var reader = cmd.ExecuteReader())
            {
                var schemaTable = new DataTable();
                schemaTable.Load(reader);

                return schemaTable;
            }
        }

    }
}
