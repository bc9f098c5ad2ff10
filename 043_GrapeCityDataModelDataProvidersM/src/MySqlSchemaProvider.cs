/*
 * Reads MySQL catalog metadata through an open connection and turns it into schema items: tables
 * and views with their columns, indexes, and foreign keys. GetSchemaImpl builds a four-slot
 * restriction array (catalog, schema, table name, table type), fills the schema slot from the
 * filter or the connection's current database, and hands the array to the branch for the requested
 * schema type. Tables come from an INFORMATION_SCHEMA.TABLES query with LIKE filters, and columns
 * come from an empty SELECT per table whose reader schema is converted. Index columns are gathered
 * by running SHOW INDEX on each base table, and both the index and foreign-key branches build on
 * that result. Foreign keys are read from KEY_COLUMN_USAGE, and each one is matched to the index
 * on the referenced table whose columns equal its referenced columns in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using MySqlConnector;
using TableDefinition = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Table;
using IndexDefinition = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;
using DbConnection = System.Data.Common.DbConnection;
using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
using IDataReader = System.Data.IDataReader;
using IDataRecord = System.Data.IDataRecord;
using CommandType = System.Data.CommandType;
using CommandBehavior = System.Data.CommandBehavior;

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    /// <summary>
    /// Schema provider for MySQL connections. GetSchemaImpl is its entry point and every other
    /// member is private and serves it. Queries run on the caller's connection, which the shown
    /// code never opens or closes.
    /// </summary>
    public sealed class MySqlSchemaProvider : SchemaProvider
    {
        /// <summary>
        /// Builds and runs the parameterized INFORMATION_SCHEMA.TABLES query. Build and GetData
        /// must get the same values list, because both number parameters by position in that list
        /// and both skip null or empty values.
        /// </summary>
        private static class Query
        {
            /// <summary>
            /// Base query with no WHERE clause; Build appends the filter.
            /// </summary>
            public const string TablesSchema = "SELECT * FROM INFORMATION_SCHEMA.TABLES";

            /// <summary>
            /// Creates a command on the connection and binds one parameter per non-empty value,
            /// named after its index so it lines up with the placeholders from GetWhereClause. It
            /// returns the open reader, which the caller disposes. A null values list binds no
            /// parameters.
            /// </summary>
            public static IDataReader GetData(DbConnection connection, string query, IList<string> values)
            {
                var cmd = connection.CreateCommand();

                cmd.CommandText = query;

                // The null check sits in the loop condition, so a null list runs zero times.
                for (int k = 0; values != null && k < values.Count; k++)
                {
                    // Empty slots get no parameter, and GetWhereClause writes no placeholder for
                    // them, so indexes can have gaps, for example @p1 and @p2 with no @p0.
                    if (!string.IsNullOrEmpty(values[k]))
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = GetParameterName(k);
                        parameter.Value = values[k];
                        cmd.Parameters.Add(parameter);
                    }
                }

                return cmd.ExecuteReader();
            }

            public static string Build(string initialQuery, IList<string> keys, IList<string> values)
            {
                var builder = new StringBuilder(initialQuery);
                var whereClause = GetWhereClause(keys, values);

                if (!string.IsNullOrEmpty(whereClause))
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, " WHERE {0}", whereClause);
                }

                return builder.ToString();
            }

            private static string GetWhereClause(IList<string> keys, IList<string> values)
            {
                var builder = new StringBuilder();

                for (int k = 0; k < keys.Count && k < values.Count; k++)
                {
                    if (!string.IsNullOrEmpty(values[k]))
                    {
                        if (builder.Length > 0)
                        {
                            builder.Append(" AND ");
                        }
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0} LIKE {1}", keys[k], GetParameterName(k));
                    }
                }

                return builder.ToString();
            }

            private static string GetParameterName(int index)
            {
                return "@p" + index.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Contains the columns returned 
        /// by the Foreign Key
        /// schema rowsets.
        /// </summary>
        private static class ForeignKeyColumn
        {
            public const string CollectionName = "Foreign Key Columns";
            public const string Catalog = "CONSTRAINT_CATALOG";
            public const string Schema = "CONSTRAINT_SCHEMA";
            public const string Name = "CONSTRAINT_NAME";
            /// <summary>
            /// The TABLE_* columns name the referencing table, which becomes the Target of a
            /// ForeignKeyConstraint.
            /// </summary>
            public const string TableCatalog = "TABLE_CATALOG";
            public const string TableSchema = "TABLE_SCHEMA";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "COLUMN_NAME";
            public const string ColumnOrdinal = "ORDINAL_POSITION";

            /// <summary>
            /// The REFERENCED_* columns name the table the key points to, which becomes the Source.
            /// GetForeignKeyColumns filters on REFERENCED_TABLE_SCHEMA, so only rows that point at
            /// another table are read.
            /// </summary>
            public const string ReferencedTableCatalog = "REFERENCED_TABLE_CATALOG";
            public const string ReferencedTableSchema = "REFERENCED_TABLE_SCHEMA";
            public const string ReferencedTableName = "REFERENCED_TABLE_NAME";
            public const string ReferencedColumnName = "REFERENCED_COLUMN_NAME";
        }

        /// <summary>
        /// Holds one row per foreign-key column. Name is the constraint and ReferencedName is the
        /// index on the referenced table found by GetForeignKeyReferencedKeys, which is empty when
        /// none matched. Target is the referencing column and Source is the referenced column.
        /// </summary>
        private struct ForeignKeyConstraint
        {
            public string Name;
            public string ReferencedName;
            public ColumnReference Target;
            public ColumnReference Source;
        }

        /// <summary>
        /// Contains the columns returned by the Index schema rowset.
        /// </summary>
        private static class Index
        {
            /// <summary>
            /// Passed to DbConnection.GetSchema in GetIndexSchema.
            /// </summary>
            public const string CollectionName = "Indexes";
            public const string Catalog = "INDEX_CATALOG";
            public const string Schema = "INDEX_SCHEMA";
            public const string Name = "INDEX_NAME";
            public const string TableName = "TABLE_NAME";
            /// <summary>
            /// UNIQUE and PRIMARY are read through ToBoolean, so they must hold values that
            /// Convert.ToBoolean accepts.
            /// </summary>
            public const string IsUnique = "UNIQUE";
            public const string IsPrimaryKey = "PRIMARY";
        }

        /// <summary>
        /// Contains the columns returned by the IndexColumn schema rowset.
        /// </summary>
        private static class IndexColumn
        {
            /// <summary>
            /// Here these name the columns of the DataTable that GetIndexColumns fills from SHOW
            /// INDEX output.
            /// </summary>
            public const string CollectionName = "IndexColumns";
            public const string Catalog = "INDEX_CATALOG";
            public const string Schema = "INDEX_SCHEMA";
            public const string Name = "INDEX_NAME";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "COLUMN_NAME";
            /// <summary>
            /// Filled from SEQ_IN_INDEX.
            /// </summary>
            public const string ColumnOrdinal = "ORDINAL_POSITION";
        }

        /// <summary>
        /// Holds one row per indexed column, joined with its index's flags. GetIndexSchema groups
        /// these rows by Name and TableName.
        /// </summary>
        private struct IndexConstraintInfo
        {
            public string Name;
            public bool IsPrimary;
            public bool IsUnique;
            public string ColumnName;
            public string TableName;
        }

        /// <summary>
        /// Column names of INFORMATION_SCHEMA.TABLES. Catalog, Schema, Name and Type, in that
        /// order, line up with the four restriction slots.
        /// </summary>
        private static class Table
        {
            public const string CollectionName = "Tables";
            public const string Catalog = "TABLE_CATALOG";
            public const string Schema = "TABLE_SCHEMA";
            public const string Name = "TABLE_NAME";
            /// <summary>
            /// GetTableType maps the values of this column.
            /// </summary>
            public const string Type = "TABLE_TYPE";
            public const string Engine = "ENGINE";
            public const string Version = "VERSION";
            public const string RowFormat = "ROW_FORMAT";
            public const string Rows = "TABLE_ROWS";
            public const string AvgRowLength = "AVG_ROW_LENGTH";
            public const string DataLength = "DATA_LENGTH";
            public const string MaxDataLength = "MAX_DATA_LENGTH";
            public const string IndexLength = "INDEX_LENGTH";
            public const string DataFree = "DATA_FREE";
            public const string AutoIncrement = "AUTO_INCREMENT";
            public const string CreateTime = "CREATE_TIME";
            public const string UpdateTime = "UPDATE_TIME";
            public const string CheckTime = "CHECK_TIME";
            public const string Collation = "TABLE_COLLATION";
            public const string CheckSum = "CHECKSUM";
            public const string CreateOptions = "CREATE_OPTIONS";
            public const string Description = "TABLE_COMMENT";
        }

        /// <summary>
        /// Buffers the result of the table query so the reader can be closed before the per-table
        /// column queries run.
        /// </summary>
        private struct TableInfo
        {
            public string TableSchema;
            public string TableName;
            public TableType TableType;
        }

        /// <summary>
        /// Maps the filter onto restriction slot 1 (schema) and slot 2 (table name). Slot 0
        /// (catalog) and slot 3 (table type) stay null, so neither filters. Each branch is
        /// materialized with ToList, so every query has finished by the time this returns.
        /// Procedures yield an empty array, and unknown types throw InvalidEnumArgumentException.
        /// </summary>
        protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }


            var restrictionValues = new string[4];

            // Restrict the tables by schema if specified.
            if (filter is SchemaFilter schemaFilter)
            {
                restrictionValues[1] = schemaFilter.SchemaName;
                restrictionValues[2] = schemaFilter.SchemaItemName;
            }

            // With no schema in the filter, the connection's current database is used, so results
            // stay in one schema. Only when that is empty too does slot 1 stay unset, and then
            // every schema matches.
            if (string.IsNullOrEmpty(restrictionValues[1]))
            {
                restrictionValues[1] = connection.Database;
            }

            switch (schemaType)
            {
                // Both table types request columns, so getColumns is always true from here.
                case SchemaType.Tables:
                case SchemaType.TablesWithColumns:
                    return GetTableSchema(connection, restrictionValues, true).ToList().AsReadOnly();

                case SchemaType.Indexes:
                    return GetIndexSchema(connection, restrictionValues).ToList().AsReadOnly();

                case SchemaType.ForeignKeys:
                    return GetForeignKeySchema(connection, restrictionValues).ToList().AsReadOnly();

                case SchemaType.Procedures:
                    return new SchemaItem[0];

                default:
                    throw new InvalidEnumArgumentException(nameof(schemaType), (int)schemaType, typeof(SchemaType));
            }

        }

        /// <summary>
        /// Uppercases first, so "base table" and "BASE TABLE" both give TableType.Table, and ACCESS
        /// TABLE counts as a system table. Any other value throws, which ends the whole table
        /// listing rather than skipping that row.
        /// </summary>
        private static TableType GetTableType(string value)
        {
            if (value == null) 
                throw new ArgumentNullException(nameof(value));
            switch (value.ToUpperInvariant())
            {
                case "TABLE":
                case "BASE TABLE":
                case "USER":
                    return TableType.Table;
                
                case "VIEW":
                    return TableType.View;
                
                case "SYSTEM TABLE":
                    return TableType.SystemTable;
                
                case "ACCESS TABLE":
                    return TableType.SystemTable;
                
                case "SYSTEM VIEW":
                    return TableType.SystemView;

                default:
                    throw new ArgumentException($@"Unsupported table type {value}.");
            }
        }

        /// <summary>
        /// Runs the table query, buffers every row into TableInfo, closes the reader, and only then
        /// asks for columns per table. The order matters because a MySQL connection carries one
        /// open reader at a time. Only Table and View entries become items, so system tables and
        /// views are dropped. With getColumns false the items get empty column lists, which is how
        /// GetIndexColumns calls it.
        /// </summary>
        private IEnumerable<SchemaItem> GetTableSchema(DbConnection connection, IList<string> restrictions, bool getColumns)
        {
            var items = new List<SchemaItem>();

            // restrictions serves as both the WHERE values and the parameter values, so
            // placeholders and bound parameters agree.
            var query = Query.Build(Query.TablesSchema,
                new[] { Table.Catalog, Table.Schema, Table.Name, Table.Type },
                restrictions);

            var tableInfos = new List<TableInfo>();

            using (IDataReader reader = Query.GetData(connection, query, restrictions))
            {
                while (reader.Read())
                {
                    var tableSchema = ToString(reader.GetValue(reader.GetOrdinal(Table.Schema)));
                    var tableName = ToString(reader.GetValue(reader.GetOrdinal(Table.Name)));
                    // ToString turns a DBNull into an empty string before the type is mapped.
                    var tableType = GetTableType(ToString(reader.GetValue(reader.GetOrdinal(Table.Type))));

                    tableInfos.Add(new TableInfo { TableSchema = tableSchema, TableName = tableName, TableType = tableType });
                }
            }
            foreach (var tableInfo in tableInfos)
            {
                // Base tables ask GetColumnSchema for key info; views and other types do not.
                IEnumerable<Column> columnSchema = getColumns
                    ? GetColumnSchema(connection, tableInfo.TableSchema, tableInfo.TableName, tableInfo.TableType == TableType.Table)
                    : new Column[0];

                switch (tableInfo.TableType)
                {
                    case TableType.Table:
                        items.Add(new TableDefinition(tableInfo.TableSchema, tableInfo.TableName, columnSchema));
                        break;
                    case TableType.View:
                        items.Add(new View(tableInfo.TableSchema, tableInfo.TableName, columnSchema));
                        break;
                }
            }

            return items;
        }

        /// <summary>
        /// Selects every column with LIMIT 0, so the server returns metadata and no rows, then
        /// converts the reader's schema into Column items through the base GetSchema. Identifiers
        /// are backtick-quoted, with embedded backticks doubled. Any failure is traced and yields
        /// an empty column list, so one broken table or view does not stop the listing.
        /// </summary>
        private IEnumerable<Column> GetColumnSchema(DbConnection connection, string tableSchema, string tableName, bool isTable)
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = $"SELECT * FROM `{EscapeIdentifier(tableSchema)}`.`{EscapeIdentifier(tableName)}` LIMIT 0";
                    cmd.CommandType = CommandType.Text;
                    // KeyInfo adds key details to the column metadata for base tables; views use
                    // SchemaOnly.
                    using (var reader = cmd.ExecuteReader(isTable ? CommandBehavior.KeyInfo : CommandBehavior.SchemaOnly))
                    {
                        return GetSchema(reader).OfType<Column>();
                    }
                }
            }
            catch (Exception e)
            {
                DiagContext.DataSourceView.TraceError("Unable to get columns for table '`{0}`.`{1}`'. {2}", tableSchema, tableName, e);
                return new Column[0];
            }
        }

        /// <summary>
        /// Reads the provider's Indexes collection into a dictionary keyed by
        /// "catalog.schema.name.table", then walks the index-column rows from GetIndexColumns and
        /// joins each row to its index by the same key. Column rows with no matching index row are
        /// dropped. ToDictionary throws if two index rows build the same key.
        /// </summary>
        private IEnumerable<SchemaItem> GetIndexSchema(DbConnection connection, string[] restrictions)
        {
            // Both the dictionary keys and the lookup keys are built with this, so the two sources
            // must give equal text in all four parts for a column row to find its index.
            Func<object, object, object, object, string> createKey = (catalog, sch, name, tableName) => ToString(catalog) + "." + ToString(sch) + "." + ToString(name) + "." + ToString(tableName);

            var primaryIndexRows = connection.GetSchema(Index.CollectionName, restrictions).Rows.Cast<DataRow>()
                .ToDictionary(row => createKey(row[Index.Catalog], row[Index.Schema], row[Index.Name], row[Index.TableName]));

            // Slot 3 of restrictions is null here, so GetIndexColumns does not filter on index
            // name.
            var indexColumnRows = GetIndexColumns(connection, restrictions).Rows;

            var constraints = new List<IndexConstraintInfo>();

            foreach (DataRow _constraint in indexColumnRows)
    {
                var indexKey = createKey(_constraint[IndexColumn.Catalog], _constraint[IndexColumn.Schema], _constraint[IndexColumn.Name], _constraint[IndexColumn.TableName]);

                DataRow primaryIndexRow;
                // Example: an index-column row with schema shop, name PRIMARY and table orders
                // joins the Indexes row with the same four parts and takes its PRIMARY and UNIQUE
                // flags.
                if (primaryIndexRows.TryGetValue(indexKey, out primaryIndexRow))
                {
                    var name = ToString(primaryIndexRow[Index.Name]);
                    var isPrimary = ToBoolean(primaryIndexRow[Index.IsPrimaryKey]);
                    var isUnique = ToBoolean(primaryIndexRow[Index.IsUnique]);
                    var columnName = ToString(_constraint[IndexColumn.ColumnName]);

                    constraints.Add(new IndexConstraintInfo
                    {
                        Name = name,
                        IsPrimary = isPrimary,
                        IsUnique = isUnique,
                        ColumnName = columnName,
                        TableName = ToString(_constraint[IndexColumn.TableName])
                    });
                }
            }

            // One IndexDefinition per index name and table, with primary/unique flags from its
            // first column row, so same-named indexes on different tables, such as PRIMARY, stay
            // separate.
            return constraints.GroupBy(x => new { x.Name, x.TableName })
                .Select(x => new IndexDefinition(string.Empty
                    , x.Key.Name
                    , x.First().IsPrimary
                    , x.First().IsUnique
                    , x.Select(y => new IndexedColumn(y.ColumnName))));
        }

        /// <summary>
        /// Gets the index name each foreign key points at, then reads KEY_COLUMN_USAGE rows and
        /// keeps those whose constraint appears in that map. It groups the kept rows by constraint
        /// name into ForeignKey items, with one ConstraintRelation per column pair.
        /// KEY_COLUMN_USAGE is queried twice, once inside GetForeignKeyReferencedKeys and once
        /// here.
        /// </summary>
        private IEnumerable<SchemaItem> GetForeignKeySchema(DbConnection connection, string[] restrictions)
        {
            var referencedKeys = GetForeignKeyReferencedKeys(connection, restrictions);

            // fullName must be built the same way as constraintName in
            // GetForeignKeyReferencedKeys, from the constraint schema and name, or the where
            // clause drops the row. Constraints whose referenced table had no index rows have no
            // map entry and are dropped as well. GetForeignKeyColumns needs a MySqlConnection, and
            // the as cast passes null for any other type.
            var constraints = (from row in GetForeignKeyColumns(connection as MySqlConnection, restrictions).Rows.Cast<DataRow>()
                               let fullName = $"{""}:{Convert.ToString(row[ForeignKeyColumn.Schema], CultureInfo.InvariantCulture)}:{Convert.ToString(row[ForeignKeyColumn.Name], CultureInfo.InvariantCulture)}"
                               where referencedKeys.ContainsKey(fullName)
                               let name = ToString(row[ForeignKeyColumn.Name])
                               let referencedName = ToString(referencedKeys[fullName])
                               let targetTableSchema = ToString(row[ForeignKeyColumn.TableSchema])
                               let targetTableName = ToString(row[ForeignKeyColumn.TableName])
                               let targetColumn = ToString(row[ForeignKeyColumn.ColumnName])
                               let sourceTableSchema = ToString(row[ForeignKeyColumn.ReferencedTableSchema])
                               let sourceTableName = ToString(row[ForeignKeyColumn.ReferencedTableName])
                               let sourceColumn = ToString(row[ForeignKeyColumn.ReferencedColumnName])
                               select new ForeignKeyConstraint
                               {
                                   Name = name,
                                   ReferencedName = referencedName,
                                   Target = new ColumnReference
                                   (
                                       targetTableSchema,
                                       targetTableName,
                                       targetColumn
                                   ),
                                   Source = new ColumnReference
                                   (
                                       sourceTableSchema,
                                       sourceTableName,
                                       sourceColumn
                                   )
                               })
                .ToList();

            // The first row of each group supplies ReferencedName, which all rows of one
            // constraint share.
            return constraints
                .GroupBy(x => x.Name)
                .Select(x => new ForeignKey(string.Empty
                    , x.Key
                    , x.First().ReferencedName
                    , x.Select(y => new ConstraintRelation(y.Source, y.Target))));
        }

        /// <summary>
        /// Builds a KEY_COLUMN_USAGE query filtered on REFERENCED_TABLE_SCHEMA (slot 1) and on
        /// TABLE_NAME (slot 2), binding both as parameters. It copies the result into a DataTable
        /// whose columns follow the reader's names and types. The schema filter is on the
        /// referenced side, while the table filter is on the referencing side.
        /// </summary>
        private DataTable GetForeignKeyColumns(MySqlConnection connection, string[] restrictionValues)
        {
            var cmd = connection.CreateCommand();
            var hasSchema = restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[1]);
            var hasTableName = restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]);
            // Without a schema, IS NOT NULL still keeps only rows that reference a table. Example:
            // slots {null, "shop", "orders", null} give "... WHERE REFERENCED_TABLE_SCHEMA
            // =@schemaName AND TABLE_NAME=@tableName".
            var catalog = hasSchema ? "=@schemaName" : "IS NOT NULL";
            var tableName = hasTableName ? "AND TABLE_NAME=@tableName" : "";
            cmd.CommandText = $"SELECT * FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE REFERENCED_TABLE_SCHEMA {catalog} {tableName}";
            if (hasSchema)
            {
                cmd.Parameters.AddWithValue("@schemaName", restrictionValues[1]);
            }
            if (hasTableName)
            {
                cmd.Parameters.AddWithValue("@tableName", restrictionValues[2]);
            }
            using (var reader = cmd.ExecuteReader())
            {
                var result = new DataTable("Foreign key columns");
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    result.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }

                while (reader.Read())
                {
                    var columns = new object[reader.FieldCount];
                    reader.GetValues(columns);
                    result.Rows.Add(columns);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns a map from each foreign-key constraint, keyed by its colon-joined schema and
        /// name, to the name of the index on the referenced table whose columns equal the
        /// constraint's referenced columns in the same order. The value is an empty string when no
        /// index matches. Constraints whose referenced table has no index rows get no entry at all.
        /// </summary>
        private IDictionary<string, string> GetForeignKeyReferencedKeys(DbConnection connection, string[] restrictionValues)
        {
            var referencedKeys = new Dictionary<string, string>();

            // Collect up a list of all constraints with referenced columns
            var constraintToReferenced = new Dictionary<string, KeyValuePair<string, IList<string>>>();
            // Rows arrive one per column of a constraint, so each row appends one referenced
            // column to its constraint's list, in row order.
            var foreignKeyColumnRows = GetForeignKeyColumns(connection as MySqlConnection, restrictionValues);
            foreach (DataRow row in foreignKeyColumnRows.Rows)
            {
                var constraintName = $"{""}:{Convert.ToString(row[ForeignKeyColumn.Schema], CultureInfo.InvariantCulture)}:{Convert.ToString(row[ForeignKeyColumn.Name], CultureInfo.InvariantCulture)}";
                var referencedConstraintName = $"{""}:{Convert.ToString(row[ForeignKeyColumn.ReferencedTableSchema], CultureInfo.InvariantCulture)}:{Convert.ToString(row[ForeignKeyColumn.ReferencedTableName], CultureInfo.InvariantCulture)}";

                KeyValuePair<string, IList<string>> indexIdColumns;
                if (!constraintToReferenced.TryGetValue(constraintName, out indexIdColumns))
                {
                    indexIdColumns = new KeyValuePair<string, IList<string>>(referencedConstraintName, new List<string>());
                    constraintToReferenced.Add(constraintName, indexIdColumns);
                }

                indexIdColumns.Value.Add(Convert.ToString(row[ForeignKeyColumn.ReferencedColumnName], CultureInfo.InvariantCulture));
            }

            // For consistency sake, we will read the Indexes and IndexColumns schema tables,
            // as opposed to the selecting the referenced table & columns from the foreign
            // keys table.  This will allow there to be a single source of table/index/indexcolumn
            // schema info when resolving relationships later.

            // The key is the table name, the values are IndexName to ColumnName lists.
            var tableToIndexColumns = new Dictionary<string, IDictionary<string, IList<string>>>();
            // Slot 2 is cleared because it holds the referencing table's name, while the indexes
            // needed here belong to referenced tables, which can be any table in the schema. Null
            // restrictions pass through as null.
            var indexColumnRows = GetIndexColumns(connection, restrictionValues?.Select((v, i) => i == 2 ? null : v).ToArray());
            foreach (DataRow row in indexColumnRows.Rows)
            {
                // Keyed by schema and table, like referencedConstraintName above, so the lookup
                // below finds a referenced table's indexes.
                var referencedConstraintName = $"{""}:{Convert.ToString(row[IndexColumn.Schema], CultureInfo.InvariantCulture)}:{Convert.ToString(row[IndexColumn.TableName], CultureInfo.InvariantCulture)}";
                var indexName = Convert.ToString(row[IndexColumn.Name], CultureInfo.InvariantCulture);

                IDictionary<string, IList<string>> indexToColumns;
                if (!tableToIndexColumns.TryGetValue(referencedConstraintName, out indexToColumns))
                {
                    indexToColumns = new Dictionary<string, IList<string>>();
                    tableToIndexColumns.Add(referencedConstraintName, indexToColumns);
                }

                IList<string> columns;
                if (!indexToColumns.TryGetValue(indexName, out columns))
                {
                    columns = new List<string>();
                    indexToColumns.Add(indexName, columns);
                }

                // Columns are appended in SHOW INDEX row order.
                columns.Add(Convert.ToString(row[IndexColumn.ColumnName], CultureInfo.InvariantCulture));
            }

            // For the constraints of interest (those that happen
            // to have referenced columns), find the index name and
            // columns that match the referenced columns exactly.
            // Because columns that are part of a multi column index
            // may be returned in any order and tables may have multiple
            // indexes, the column lists must be an exact match and in
            // the same exact order.
            foreach (var constraintIdReferenced in constraintToReferenced)
            {
                IDictionary<string, IList<string>> indexIdColumns;
                if (tableToIndexColumns.TryGetValue(constraintIdReferenced.Value.Key, out indexIdColumns))
                {
                    var indexNameFound = "";
                    foreach (var indexIdKeyColumn in indexIdColumns)
                    {
                        var columns = constraintIdReferenced.Value.Value;
                        var columnsIndex = indexIdKeyColumn.Value;

                        // Example: referenced columns [a, b] match an index listing [a, b] but not
                        // [b, a] or [a, b, c]. The first matching index in dictionary enumeration
                        // order wins.
                        var match = columns.Count == columnsIndex.Count;
                        if (match)
                        {
                            for (var i = 0; i < columns.Count && i < columnsIndex.Count; i++)
                            {
                                if (columns[i] != columnsIndex[i])
                                {
                                    match = false;
                                    break;
                                }
                            }
                        }

                        if (match)
                        {
                            indexNameFound = indexIdKeyColumn.Key;
                            break;
                        }
                    }

                    // If we found an exact match of an index to the referenced
                    // columns then record the index name.  Otherwise, record
                    // an empty string.
                    referencedKeys.Add(constraintIdReferenced.Key, indexNameFound);
                }
            }

            return referencedKeys;
        }

        /// <summary>
        /// Builds an IndexColumns-shaped DataTable by listing base tables through GetTableSchema
        /// and running SHOW INDEX on each one, adding one row per indexed column. Slot 3 of the
        /// incoming restrictions is read as an index-name filter, and slot 4, if present, as a
        /// column-name filter. Both compare by exact equality, and a null slot means no filter.
        /// Catalog is always null.
        /// </summary>
        private DataTable GetIndexColumns(DbConnection connection, string[] restrictions)
        {
            var dataTable = new DataTable("IndexColumns");
            dataTable.Columns.Add(IndexColumn.Catalog, typeof(string));
            dataTable.Columns.Add(IndexColumn.Schema, typeof(string));
            dataTable.Columns.Add(IndexColumn.Name, typeof(string));
            dataTable.Columns.Add(IndexColumn.TableName, typeof(string));
            dataTable.Columns.Add(IndexColumn.ColumnName, typeof(string));
            dataTable.Columns.Add(IndexColumn.ColumnOrdinal, typeof(int));
            dataTable.Columns.Add("SORT_ORDER", typeof(string));

            // The copy has at least four slots, so slot 3 can take the table-type filter without
            // touching the caller's array, where slot 3 means index name.
            var tableRestrictions = new string[Math.Max(restrictions == null ? 0 : restrictions.Length, 4)];
            if (restrictions != null)
            {
                restrictions.CopyTo(tableRestrictions, 0);
            }
            tableRestrictions[3] = "BASE TABLE"; // Only base tables can have indexes

            // GetTableSchema has finished and closed its reader before this loop opens the SHOW
            // INDEX readers.
            foreach (var table in GetTableSchema(connection, tableRestrictions, getColumns: false).OfType<TableDefinition>())
            {
                var cmd = connection.CreateCommand();
                cmd.CommandText = $"SHOW INDEX FROM `{EscapeIdentifier(table.Schema)}`.`{EscapeIdentifier(table.Name)}`";

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // See https://dev.mysql.com/doc/refman/5.7/en/show-index.html
                        var keyName = GetString(reader, reader.GetOrdinal("KEY_NAME"));
                        var columnName = GetString(reader, reader.GetOrdinal("COLUMN_NAME"));

                        // Apply filter for Index name and column name if specified
                        if (restrictions == null || (restrictions.Length < 4 || (restrictions[3] == null || keyName == restrictions[3])) && (restrictions.Length < 5 || (restrictions[4] == null || columnName == restrictions[4])))
                        {
                            DataRow row = dataTable.NewRow();
                            row[IndexColumn.Catalog] = null;
                            row[IndexColumn.Schema] = table.Schema;
                            row[IndexColumn.Name] = keyName;
                            row[IndexColumn.TableName] = GetString(reader, reader.GetOrdinal("TABLE"));
                            row[IndexColumn.ColumnName] = columnName;
                            row[IndexColumn.ColumnOrdinal] = reader.GetValue(reader.GetOrdinal("SEQ_IN_INDEX"));
                            row["SORT_ORDER"] = GetString(reader, reader.GetOrdinal("COLLATION"));

                            dataTable.Rows.Add(row);
                        }
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Doubles each backtick so a name stays inside one backtick-quoted identifier; for example
        /// a`b becomes a``b. Null stays null.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("`", "``");
        }

        /// <summary>
        /// Returns null for DBNull instead of letting GetString throw.
        /// </summary>
        private static string GetString(IDataRecord reader, int index)
        {
            if (!reader.IsDBNull(index))
            {
                return reader.GetString(index);
            }

            return null;
        }

        /// <summary>
        /// Uses the invariant culture; a DBNull input throws InvalidCastException.
        /// </summary>
        private static bool ToBoolean(object value)
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null and DBNull both come back as an empty string.
        /// </summary>
        private static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
