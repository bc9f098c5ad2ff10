/*
 * Reads a SQLite database's schema through the ADO.NET GetSchema collections and turns it into
 * semantic-model items: tables and views with their columns, indexes with their columns, and
 * foreign keys linked to the key they reference. GetSchemaImpl builds one restriction array from
 * the filter and picks a reader by schema type. Column metadata comes from running a zero-row
 * query against each table. Foreign keys take two passes: GetForeignKeyReferencedKeys first
 * matches each constraint's referenced columns to an index on the target table, then
 * GetForeignKeySchema looks up that match under a shared catalog:schema:name key.
 */
namespace GrapeCity.DataModel.DataProviders.SQLite {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using GrapeCity.DataModel.SemanticModeling.Data;
    using GrapeCity.DataModel.SemanticModeling.Data.Definition;
    using GrapeCity.DataModel.SemanticModeling.Diagnostics;
    using GrapeCity.DataModel.SemanticModeling.RelationalModel;
    using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
    using DbConnection = System.Data.Common.DbConnection;
    using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
    using IDbConnection = System.Data.IDbConnection;
    using CommandType = System.Data.CommandType;
    using CommandBehavior = System.Data.CommandBehavior;
    using Index = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;
    using IDbCommand = System.Data.IDbCommand;
    using IDataReader = System.Data.IDataReader;

    /// <summary>
    /// Holds no fields, so calls share nothing beyond the connection each one is given.
    /// </summary>
    public sealed class SQLiteSchemaProvider : SchemaProvider {
        #region Schema representation

        /// <summary>
        /// Collection name and column names read from the "Tables" schema collection.
        /// </summary>
        private static class TableInfo {
            public const string CollectionName = "Tables";
            public const string Schema = "TABLE_SCHEMA";
            public const string Name = "TABLE_NAME";
            public const string Type = "TABLE_TYPE";
        }

        /// <summary>
        /// Column names of the "Indexes" collection; rows are joined to IndexColumns rows on
        /// catalog, schema, name and table.
        /// </summary>
        private static class IndexInfo {
            public const string CollectionName = "Indexes";
            public const string TableName = "TABLE_NAME";
            public const string Catalog = "INDEX_CATALOG";
            public const string Schema = "INDEX_SCHEMA";
            public const string Name = "INDEX_NAME";
            public const string IsPrimaryKey = "PRIMARY_KEY";
            public const string IsUnique = "UNIQUE";
        }

        /// <summary>
        /// IndexColumns rows carry the index name under CONSTRAINT_NAME, with one row per indexed
        /// column.
        /// </summary>
        private static class IndexColumnInfo {
            public const string CollectionName = "IndexColumns";
            public const string Catalog = "CONSTRAINT_CATALOG";
            public const string Schema = "CONSTRAINT_SCHEMA";
            public const string Name = "CONSTRAINT_NAME";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "COLUMN_NAME";
        }

        /// <summary>
        /// Each ForeignKeys row describes one column of a constraint: FKEY_FROM_COLUMN is on the
        /// referencing table and the FKEY_TO_* values describe the referenced table and column.
        /// </summary>
        private static class ForeignKeyInfo {
            public const string CollectionName = "ForeignKeys";
            public const string Catalog = "CONSTRAINT_CATALOG";
            public const string Schema = "CONSTRAINT_SCHEMA";
            public const string Name = "CONSTRAINT_NAME";
            public const string TableSchema = "TABLE_SCHEMA";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "FKEY_FROM_COLUMN";
            public const string ReferencedTableCatalog = "FKEY_TO_CATALOG";
            public const string ReferencedTableSchema = "FKEY_TO_SCHEMA";
            public const string ReferencedTableName = "FKEY_TO_TABLE";
            public const string ReferencedColumnName = "FKEY_TO_COLUMN";
        }

        #endregion Schema representation

        #region Overrides of SchemaProvider

        /// <summary>
        /// The restriction array is positional: catalog (left null, so any), schema, then item
        /// name. A filter that is not a SchemaFilter adds no schema or item restriction.
        /// </summary>
        protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter) {
            if (connection == null)
                throw new ArgumentNullException("connection");

            SchemaFilter schemaFilter = filter as SchemaFilter;
            var restrictionValues = new string[3] {
                null,
                schemaFilter == null ? null : schemaFilter.SchemaName,
                schemaFilter == null ? null : schemaFilter.SchemaItemName
            };

            // An empty schema falls back to the connection's database. For example, a null filter
            // gives { null, connection.Database, null }.
            if (string.IsNullOrEmpty(restrictionValues[1]))
                restrictionValues[1] = connection.Database;

            // ToList runs the lazy queries now, while the caller's connection is in hand, instead
            // of when the result is enumerated. AsReadOnly keeps callers from changing the list.
            switch (schemaType) {
                case SchemaType.Tables:
                case SchemaType.TablesWithColumns:
                    // Both requests load the columns, which the data source view generator reads.
                    return GetTableSchema(connection, restrictionValues, true).ToList().AsReadOnly();

                case SchemaType.Indexes:
                    return GetIndexSchema(connection, restrictionValues).ToList().AsReadOnly();

                case SchemaType.ForeignKeys:
                    return GetForeignKeySchema(connection, restrictionValues).ToList().AsReadOnly();

                case SchemaType.Procedures:
                    // Procedures are not read from this source, so an empty result is returned.
                    return new SchemaItem[0];

                // Any schema type not listed above is rejected with the enum's numeric value.
                default:
                    throw new InvalidEnumArgumentException("schemaType", (int)schemaType, typeof(SchemaType));
            }
        }

        /// <summary>
        /// A lazy iterator that handles one Tables row at a time and fetches that row's columns
        /// before yielding. Rows converted to SystemTable or SystemView fall through the switch and
        /// yield nothing. An unrecognised type makes ConvertToTableType throw, and that exception
        /// surfaces while the sequence is being enumerated.
        /// </summary>
        private IEnumerable<SchemaItem> GetTableSchema(DbConnection connection, string[] restrictionValues, bool getColumns) {
            foreach (DataRow row in connection.GetSchema(TableInfo.CollectionName, restrictionValues).Rows) {
                string tableSchema = row[TableInfo.Schema].ToString();
                string tableName = row[TableInfo.Name].ToString();
                TableType tableType = ConvertToTableType(row[TableInfo.Type]);
                // Tables are read with KeyInfo so the reader can report key columns; views use
                // SchemaOnly. When getColumns is false, the items get null rather than an empty
                // list.
                var columns = getColumns ? GetColumnSchema(connection, tableSchema, tableName, tableType == TableType.Table) : null;

                switch (tableType) {
                    case TableType.Table:
                        yield return new Table(tableSchema, tableName, columns);
                        break;

                    case TableType.View:
                        yield return new View(tableSchema, tableName, columns);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets column metadata without reading data. LIMIT 0 returns no rows, yet the reader still
        /// describes every column. Embedded double quotes are doubled for the quoted identifier, so
        /// a table named a"b becomes "a""b".
        /// </summary>
        private IEnumerable<Column> GetColumnSchema(IDbConnection connection, string tableSchema, string tableName, bool isTable) {
            try {
                using (IDbCommand cmd = connection.CreateCommand()) {
                    cmd.CommandText = string.Format("SELECT * FROM \"{0}\" LIMIT 0", tableName.Replace("\"", "\"\""));
                    cmd.CommandType = CommandType.Text;

                    // GetSchema(reader) comes from the base class; only its Column items are kept.
                    using (IDataReader reader = cmd.ExecuteReader(isTable ? CommandBehavior.KeyInfo : CommandBehavior.SchemaOnly))
                        return GetSchema(reader).OfType<Column>();
                }
            }
            catch (Exception exSchema) {
                // A failure on one table is traced and replaced by an empty column list, so the
                // rest of the table listing still loads.
                DiagContext.DataSourceView.TraceError("Unable to get columns for table '{0}'. {1}", tableName, exSchema);
                return new Column[0];
            }
        }

        /// <summary>
        /// Cross-joins every index row with every index-column row and keeps the pairs whose
        /// catalog, schema, name and table agree. It then groups by index name and takes the
        /// primary-key and unique flags from the first row of each group. For example, rows (IX, a)
        /// and (IX, b) give index "IX" with columns a then b, in the order of the IndexColumns
        /// collection.
        /// </summary>
        private static IEnumerable<SchemaItem> GetIndexSchema(DbConnection connection, string[] restrictionValues) {
            var indexes = connection.GetSchema(IndexInfo.CollectionName, restrictionValues).Rows;
            var indexColumns = connection.GetSchema(IndexColumnInfo.CollectionName, restrictionValues).Rows;

            return from row in indexes.Cast<DataRow>()
                   from columnRow in indexColumns.Cast<DataRow>()
                   where row[IndexInfo.Catalog].Equals(columnRow[IndexColumnInfo.Catalog]) &&
                         row[IndexInfo.Schema].Equals(columnRow[IndexColumnInfo.Schema]) &&
                         row[IndexInfo.Name].Equals(columnRow[IndexColumnInfo.Name]) &&
                         row[IndexInfo.TableName].Equals(columnRow[IndexColumnInfo.TableName])
                   let indexName = row[IndexInfo.Name].ToString()
                   let isPrimaryKey = (bool)row[IndexInfo.IsPrimaryKey]
                   let isUnique = (bool)row[IndexInfo.IsUnique]
                   let columnName = columnRow[IndexColumnInfo.ColumnName].ToString()
                   group new { columnName, isPrimaryKey, isUnique } by indexName into x
                   select new Index(
                       "",
                       x.Key, // name
                       x.First().isPrimaryKey,
                       x.First().isUnique,
                       from y in x
                       select new IndexedColumn(y.columnName));
        }

        /// <summary>
        /// Builds the lookup of referenced key names first. Each constraint's full name is
        /// formatted exactly like the keys of that lookup, which is built from the same collection
        /// and restrictions. Rows are then grouped by constraint name, with one ConstraintRelation
        /// per column row of that constraint.
        /// </summary>
        private static IEnumerable<SchemaItem> GetForeignKeySchema(DbConnection connection, string[] restrictionValues) {
            IDictionary<string, string> referencedKeys = GetForeignKeyReferencedKeys(connection, restrictionValues);

            return from row in connection.GetSchema(ForeignKeyInfo.CollectionName, restrictionValues).Rows.Cast<DataRow>()
                   let x = string.Format("{0}:{1}:{2}", Convert.ToString(row[ForeignKeyInfo.Catalog], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.Schema], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.Name], CultureInfo.InvariantCulture))
                   select new {
                       row,
                       fullName = x
                   } into s
                   let constraintName = (string)s.row[ForeignKeyInfo.Name]
                   let relatedConstraintName = referencedKeys[s.fullName]
                   let table_schema = Convert.ToString(s.row[ForeignKeyInfo.TableSchema])
                   let table_name = Convert.ToString(s.row[ForeignKeyInfo.TableName])
                   let source_column = Convert.ToString(s.row[ForeignKeyInfo.ColumnName])
                   let reference_schema = Convert.ToString(s.row[ForeignKeyInfo.ReferencedTableSchema])
                   let reference_table = Convert.ToString(s.row[ForeignKeyInfo.ReferencedTableName])
                   let reference_column = Convert.ToString(s.row[ForeignKeyInfo.ReferencedColumnName])
                   group new {
                       name = constraintName,
                       referencedName = relatedConstraintName,
                       sourceColumn = source_column,
                       sourceTableName = table_name,
                       sourceTableSchema = table_schema,
                       targetColumn = reference_column,
                       targetTableName = reference_table,
                       targetTableSchema = reference_schema
                   }
                   by constraintName into g
                   select new ForeignKey(
                       "",
                       g.Key, // name
                       g.First().referencedName,
                       from x in g
                       // The referenced (key) side is the relation's source and the
                       // referencing column its target, as the data source view generator reads it.
                       select new ConstraintRelation(
                           new ColumnReference(
                               x.targetTableSchema,
                               x.targetTableName,
                               x.targetColumn),
                           new ColumnReference(
                               x.sourceTableSchema,
                               x.sourceTableName,
                               x.sourceColumn)));
        }

        /// <summary>
        /// Works in three phases: it collects the referenced columns of each constraint, collects
        /// the column lists of every index per table, and then pairs each constraint with an index
        /// whose columns match. The result maps a constraint's catalog:schema:name to the name of
        /// the matched index.
        /// </summary>
        private static IDictionary<string, string> GetForeignKeyReferencedKeys(DbConnection connection, string[] restrictionValues) {
            // key:        ConstraintCatalog:ConstraintSchema:ConstraintName
            // value:      referenced table and list of referenced fields
            var keys = new Dictionary<string, KeyValuePair<string, IList<string>>>();

            // Phase one gives the target table and its referenced columns in row order. A
            // multi-column key therefore produces one row per column under the same constraint
            // key.
            foreach (DataRow row in connection.GetSchema(ForeignKeyInfo.CollectionName, restrictionValues).Rows) {
                string key = string.Format("{0}:{1}:{2}", Convert.ToString(row[ForeignKeyInfo.Catalog], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.Schema], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.Name], CultureInfo.InvariantCulture));
                string target = string.Format("{0}:{1}:{2}", Convert.ToString(row[ForeignKeyInfo.ReferencedTableCatalog], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.ReferencedTableSchema], CultureInfo.InvariantCulture), Convert.ToString(row[ForeignKeyInfo.ReferencedTableName], CultureInfo.InvariantCulture));
                KeyValuePair<string, IList<string>> value;

                // The first row of a constraint creates its entry, and later rows append to it.
                // KeyValuePair is a struct, but its Value is a reference to a shared list, so
                // adding through the copied pair updates the stored entry.
                if (!keys.TryGetValue(key, out value))
                    keys.Add(key, value = new KeyValuePair<string, IList<string>>(target, new List<string>()));

                value.Value.Add(Convert.ToString(row[ForeignKeyInfo.ReferencedColumnName], CultureInfo.InvariantCulture));
            }

            // key:        TargetTableCatalog:TargetTableSchema:TargetTableName
            // key:        ConstraintName - the actual key name
            // value:      list of fields
            var indexes = new Dictionary<string, IDictionary<string, IList<string>>>();

            // Phase two reads IndexColumns with no restrictions, so indexes on tables outside the
            // filtered schema can still be matched. Its target key uses the same
            // catalog:schema:table format as phase one.
            foreach (DataRow row in connection.GetSchema(IndexColumnInfo.CollectionName).Rows) {
                string target = string.Format("{0}:{1}:{2}", Convert.ToString(row[IndexColumnInfo.Catalog], CultureInfo.InvariantCulture), Convert.ToString(row[IndexColumnInfo.Schema], CultureInfo.InvariantCulture), Convert.ToString(row[IndexColumnInfo.TableName], CultureInfo.InvariantCulture));
                string key = Convert.ToString(row[IndexColumnInfo.Name], CultureInfo.InvariantCulture);
                IDictionary<string, IList<string>> fieldsByTargetIndex;
                IList<string> targetIndexFields;

                if (!indexes.TryGetValue(target, out fieldsByTargetIndex))
                    indexes.Add(target, fieldsByTargetIndex = new Dictionary<string, IList<string>>());

                if (!fieldsByTargetIndex.TryGetValue(key, out targetIndexFields))
                    fieldsByTargetIndex.Add(key, targetIndexFields = new List<string>());

                targetIndexFields.Add(Convert.ToString(row[IndexColumnInfo.ColumnName], CultureInfo.InvariantCulture));
            }

            var constraintPairs = new Dictionary<string, string>();

            // Phase three looks at the indexes on the constraint's target table, in dictionary
            // order, and takes the first one whose column list has the same count and the same
            // names in the same order. For example, a key referencing [id] on orders, where orders
            // has PK [id] and IX [id, date], is paired with PK.
            foreach (KeyValuePair<string, KeyValuePair<string, IList<string>>> constraint in keys) {
                IDictionary<string, IList<string>> candidateTargetIndexes;
                // A target table with no indexes is treated as having none to search, and the
                // pairing is left as an empty string.
                if (!indexes.TryGetValue(constraint.Value.Key, out candidateTargetIndexes))
                    candidateTargetIndexes = new Dictionary<string, IList<string>>();
                string targetKeyName = string.Empty;

                foreach (KeyValuePair<string, IList<string>> targetIndex in candidateTargetIndexes) {
                    IList<string> referenceFields = constraint.Value.Value;
                    IList<string> targetIndexFields = targetIndex.Value;
                    bool matched = referenceFields.Count == targetIndexFields.Count;

                    if (matched) {
                        for (int i = 0; i < referenceFields.Count && i < targetIndexFields.Count; ++i) {
                            // The string comparison is ordinal and case-sensitive, so "Id" does
                            // not match "id".
                            if (referenceFields[i] != targetIndexFields[i]) {
                                matched = false;
                                break;
                            }
                        }
                    }

                    if (matched) {
                        targetKeyName = targetIndex.Key;
                        break;
                    }
                }

                // Every constraint gets an entry, and keys cannot repeat because they come from a
                // dictionary. An empty name means no index matched.
                constraintPairs.Add(constraint.Key, targetKeyName);
            }

            return constraintPairs;
        }

        /// <summary>
        /// Matching ignores case because the value is upper-cased first, so "view" maps to View.
        /// DBNull.Value is not null and its text is empty, so it reaches the NotSupportedException
        /// branch.
        /// </summary>
        private static TableType ConvertToTableType(object type) {
            if (type == null)
                throw new ArgumentNullException("type");

            switch (type.ToString().ToUpperInvariant()) {
                case "SYSTEM_TABLE":
                    return TableType.SystemTable;

                case "SYSTEM_VIEW":
                    return TableType.SystemView;

                case "TABLE":
                    return TableType.Table;

                case "VIEW":
                    return TableType.View;

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion Overrides of SchemaProvider
    }
}
