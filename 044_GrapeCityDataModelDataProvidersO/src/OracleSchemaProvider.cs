/*
 * Reads Oracle database metadata and turns it into the semantic model's schema items: tables and
 * views with their columns, indexes, and foreign keys. GetSchemaImpl picks a reader by schema
 * type. Tables and views come from a data dictionary query, and each object's columns come from a
 * one-row probe query. Indexes and foreign keys come from ADO.NET GetSchema collections that are
 * joined in memory. A SchemaFilter's SchemaName and SchemaItemName narrow every lookup, and a null
 * filter means no restriction. The nested static classes hold the collection names and result
 * column names these lookups read.
 */
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Index = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;
using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
using DbConnection = System.Data.Common.DbConnection;
using CommandType = System.Data.CommandType;
using CommandBehavior = System.Data.CommandBehavior;

namespace GrapeCity.DataModel.DataProviders.Oracle
{
    /// <summary>
    /// Schema provider for Oracle connections; each request opens its own commands or schema
    /// queries on the connection it is given.
    /// </summary>
    public sealed class OracleSchemaProvider : SchemaProvider
    {
        //ADO Metadata Collection
#pragma warning disable CA1812
        private static class ProcedureColumn
        {
            // Owner, Name

            public const string CollectionName = "Procedures";

            public const string Owner = "OWNER";

            public const string Name = "OBJECT_NAME";
        }

        private static class ParameterColumn
        {
            public const string CollectionName = "ProcedureParameters";

            public const string Name = "ARGUMENT_NAME";

            public const string Position = "POSITION";

            public const string DataType = "DATA_TYPE";

            public const string DefaultValue = "DEFAULT_VALUE";

            public const string Mode = "IN_OUT";
        }

        private static class TableInfo
        {
            /// <summary>
            /// Joins user_objects to all_objects by object_id to get the owner. Keeps only
            /// top-level, non-temporary, non-generated, non-secondary tables and views, so
            /// partitions and internal objects are dropped.
            /// </summary>
            public const string Query = @"SELECT all_objects.owner, user_objects.* FROM user_objects join all_objects ON user_objects.object_id = all_objects.object_id WHERE user_objects.subobject_name is NULL " +
                                        @"      AND user_objects.temporary = 'N'" +
                                        @"      AND user_objects.generated = 'N'" +
                                        @"      AND user_objects.secondary = 'N'" +
                                        @"      AND (user_objects.OBJECT_TYPE = 'TABLE' OR user_objects.OBJECT_TYPE = 'VIEW')";

            public const string Owner = "OWNER";

            public const string Name = "OBJECT_NAME";

            public const string Type = "OBJECT_TYPE";
        }

        private static class TableType
        {
            public const string Table = "TABLE";

            public const string View = "VIEW";
        }

        private static class PrimaryKey
        {
            // Owner, Name

            public const string CollectionName = "PrimaryKeys";
            /// <summary>
            /// Primary and unique key rows are matched to index rows by the text "OWNER:INDEX_NAME"
            /// built from these two columns.
            /// </summary>
            public const string Owner = "OWNER";
            public const string IndexName = "INDEX_NAME";
        }

        private static class UniqueKey
        {
            // Owner, Name

            public const string CollectionName = "UniqueKeys";
            public const string Owner = "OWNER";
            public const string IndexName = "INDEX_NAME";
        }

        private static class IndexColumn
        {
            // IndexOwner, IndexName, ColumnName

            public const string CollectionName = "IndexColumns";

            public const string Owner = "INDEX_OWNER";

            public const string Name = "INDEX_NAME";

            public const string ColumnName = "COLUMN_NAME";
        }

        private static class ForeignKeyInfo
        {
            // Owner, Name, TableName

            public const string CollectionName = "ForeignKeys";

            public const string PrimaryKeyOwner = "PRIMARY_KEY_OWNER";

            public const string PrimaryKeyName = "PRIMARY_KEY_CONSTRAINT_NAME";

            public const string PrimaryKeyTableName = "PRIMARY_KEY_TABLE_NAME";

            public const string Owner = "FOREIGN_KEY_OWNER";

            public const string Name = "FOREIGN_KEY_CONSTRAINT_NAME";

            public const string TableName = "FOREIGN_KEY_TABLE_NAME";
        }

        private static class ForeignKeyColumn
        {
            // Owner, Name, TableName, ColumnName

            public const string CollectionName = "ForeignKeyColumns";

            public const string Owner = "OWNER";

            public const string Name = "CONSTRAINT_NAME";

            public const string TableName = "TABLE_NAME";

            public const string ColumnName = "COLUMN_NAME";
        }

        /// <summary>
        /// Lookup is case-insensitive, so "VARCHAR2" and "varchar2" both map to string; any type
        /// name not listed falls back to object in MapDataType.
        /// </summary>
        private static readonly Dictionary<string, Type> DataTypeMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "bfile", typeof(byte[]) },
            { "blob", typeof(byte[]) },
            { "char", typeof(string) },
            { "clob", typeof(string) },
            { "date", typeof(DateTime) },
            { "float", typeof(decimal) },
            { "integer", typeof(decimal) },
            { "interval year to month", typeof(int) },
            { "interval day to second", typeof(TimeSpan) },
            { "long", typeof(string) },
            { "long raw", typeof(byte[]) },
            { "nchar", typeof(string) },
            { "nclob", typeof(string) },
            { "number", typeof(decimal) },
            { "nvarchar2", typeof(string) },
            { "raw", typeof(byte[]) },
            { "rowid", typeof(string) },
            { "timestamp", typeof(DateTime) },
            { "timestamp with local time zone", typeof(DateTime) },
            { "timestamp with time zone", typeof(DateTime) },
            { "unsigned integer", typeof(decimal) },
            { "varchar2", typeof(string) }
        };
#pragma warning restore CA1812

        protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
        {
            // Any other ISchemaFilter implementation becomes null here, and the readers then apply
            // no restrictions.
            SchemaFilter schemaFilter = filter as SchemaFilter;

            switch (schemaType)
            {
                case SchemaType.Tables:
                case SchemaType.TablesWithColumns:
                    // Tables and views share one reader and both kinds come back with their
                    // columns, which the data source view generator reads. ToList forces the query now,
                    // while the connection is in use, and the result is read-only.
                    return GetTableSchema(connection, schemaFilter, true).ToList().AsReadOnly();
                case SchemaType.Indexes:
                    return GetIndexSchema(connection, schemaFilter).ToList().AsReadOnly();
                case SchemaType.ForeignKeys:
                    return GetForeignKeySchema(connection, schemaFilter).ToList().AsReadOnly();
                case SchemaType.StoredProcedures:
                    // Stored procedures are reported as an empty set for every filter.
                    return (new SchemaItem[0]);
                default:
                    // Any unlisted enum value is rejected rather than returning an empty result.
                    throw new System.ComponentModel.InvalidEnumArgumentException(nameof(schemaType), (int)schemaType, typeof(SchemaType));
            }
        }

        private IEnumerable<SchemaItem> GetTableSchema(DbConnection connection, SchemaFilter filter, bool withColumns)
        {
            // A null restriction matches every owner or name; a non-null one must match exactly,
            // with case-sensitive ordinal comparison.
            var tableSchemaRestriction = filter?.SchemaName;
            var tableNameRestriction = filter?.SchemaItemName;

            var command = connection.CreateCommand();
            command.CommandText = TableInfo.Query;

            using (var reader = command.ExecuteReader())
            {
                // The ToList in the middle reads every matching row while the reader is still
                // open. The column lookups and the Table or View construction after it are
                // deferred until the caller enumerates, which happens after the reader is
                // disposed. For example, with SchemaName "HR" and no item name, every table and
                // view owned by HR is returned.
                return reader.ReadAll().
                    Select(record => new { record, type = record.GetString(TableInfo.Type) }).
                    Select(s => new { s, schema = s.record.GetString(TableInfo.Owner) }).
                    Select(s => new { s, name = s.s.record.GetString(TableInfo.Name) }).
                    Where(s =>
                    {
                        // The query already limits OBJECT_TYPE to these two values, and this check
                        // keeps anything else out as well.
                        if (s.s.s.type == TableType.Table || s.s.s.type == TableType.View)
                        {
                            if (s.s.schema == tableSchemaRestriction || tableSchemaRestriction == null)
                            {
                                return s.name == tableNameRestriction || tableNameRestriction == null;
                            }
                        }

                        return false;
                    }).
                    Select(s => new { type = s.s.s.type, schema = reader.GetString(TableInfo.Owner), name = reader.GetString(TableInfo.Name) }).
                    ToList().
                    Select(row => { var columns = withColumns ? GetColumnSchema(connection, row.schema, row.name, row.type == TableType.Table) : new Column[0]; return new { row, columns }; }).
                    Select(s => s.row.type == TableType.Table ? new Table(s.row.schema, s.row.name, s.columns) : (SchemaItem)new View(s.row.schema, s.row.name, s.columns));
            }
        }

        /// <summary>
        /// Builds the column list for one table or view by running a one-row query and passing its
        /// reader to the base class GetSchema, keeping only the Column items.
        /// </summary>
        private IEnumerable<Column> GetColumnSchema(DbConnection connection, string tableSchema, string tableName, bool isTable)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Owner and name are wrapped in double quotes with inner quotes doubled, so a
                    // name like a"b becomes "a""b". Quoting keeps the exact case and any special
                    // characters, and ROWNUM<=1 keeps the query to at most one row.
                    command.CommandText = $"SELECT * FROM \"{tableSchema?.Replace("\"", "\"\"")}\".\"{tableName?.Replace("\"", "\"\"")}\" WHERE ROWNUM<=1";
                    command.CommandType = CommandType.Text;

                    // Tables are read with KeyInfo so key information is available for their
                    // columns; views only need SchemaOnly.
                    using (var reader = command.ExecuteReader(isTable ? CommandBehavior.KeyInfo : CommandBehavior.SchemaOnly))

                        return GetSchema(reader).OfType<Column>();
                }
            }
            catch (Exception ex)
            {
                // A table that cannot be probed, for example because privileges are missing or the
                // object is invalid, is traced and given no columns instead of failing the whole
                // schema load.
                DiagContext.DataSourceView.TraceError("Unable to get columns for table '[{0}].[{1}]'. {2}", tableSchema, tableName, ex);
                return new Column[0];
            }
        }

        /// <summary>
        /// Builds indexes from the IndexColumns collection and labels each one primary or unique by
        /// looking it up in the PrimaryKeys and UniqueKeys collections.
        /// </summary>
        private static IEnumerable<SchemaItem> GetIndexSchema(DbConnection connection, SchemaFilter filter)
        {
            // The slots differ per collection: key restrictions take the owner and name in slots 0
            // and 1, while IndexColumns takes them in slots 2 and 3. Unset slots stay null and
            // mean no restriction.
            string[] uniqueKeysRestrictions = new string[3];
            string[] indexColumnsRestrictions = new string[4];

            if (filter != null)
            {
                uniqueKeysRestrictions[0] = filter.SchemaName;
                uniqueKeysRestrictions[1] = filter.SchemaItemName;
                indexColumnsRestrictions[2] = filter.SchemaName;
                indexColumnsRestrictions[3] = filter.SchemaItemName;
            }

            var uniqueKeys = connection.GetSchema(UniqueKey.CollectionName, uniqueKeysRestrictions).Rows;
            // The same restriction array serves both key collections because they share the same
            // slot layout.
            var primaryKeys = connection.GetSchema(PrimaryKey.CollectionName, uniqueKeysRestrictions).Rows;
            var indexColumns = connection.GetSchema(IndexColumn.CollectionName, indexColumnsRestrictions).Rows;

            // Keys are "OWNER:INDEX_NAME" strings, so an index such as HR's PK_EMP is matched as
            // "HR:PK_EMP".
            var unique = uniqueKeys.Cast<DataRow>().Select(row => $@"{row[UniqueKey.Owner]}:{row[UniqueKey.IndexName]}").ToList();
            var primary = primaryKeys.Cast<DataRow>().Select(row => $@"{row[PrimaryKey.Owner]}:{row[PrimaryKey.IndexName]}").ToList();

            // An index found in the primary list is also flagged unique. Rows are grouped by index
            // name alone, and the flags come from the group's first row. For example, two PK_EMP
            // rows for EMP_ID and DEPT_ID become one primary, unique Index with those two columns
            // in row order.
            return indexColumns.
                Cast<DataRow>().
                Select(row => new { row, name = (string)row[IndexColumn.Name] }).
                Select(s => new { s, fullName = $@"{s.row[IndexColumn.Owner]}:{s.name}" }).
                Select(s => new { s, isPrimary = primary.Contains(s.fullName) }).
                Select(s => new { s, isUnique = unique.Contains(s.s.fullName) || primary.Contains(s.s.fullName) }).
                Select(s => new { s, columnName = (string)s.s.s.s.row[IndexColumn.ColumnName] }).
                Select(s => new { name = s.s.s.s.s.name, isPrimary = s.s.s.isPrimary, isUnique = s.s.isUnique, columnName = s.columnName }).
                ToList().
                GroupBy(x => x.name).
                Select(x => new Index("", x.Key, x.First().isPrimary, x.First().isUnique, x.Select(y => new IndexedColumn(y.columnName))));
        }

        /// <summary>
        /// Builds foreign keys by pairing each ForeignKeys row with its ForeignKeyColumns rows and
        /// grouping the pairs by constraint name.
        /// </summary>
        private static IEnumerable<SchemaItem> GetForeignKeySchema(DbConnection connection, SchemaFilter filter)
        {
            // Slot 0 holds the owner and slot 1 the name; the same array restricts both
            // collections.
            string[] foreignKeysRestrictions = new string[3];

            if (filter != null)
            {
                foreignKeysRestrictions[0] = filter.SchemaName;
                foreignKeysRestrictions[1] = filter.SchemaItemName;
            }

            var foreignKeys = connection.GetSchema(ForeignKeyInfo.CollectionName, foreignKeysRestrictions).Rows;
            var foreignKeyColumns = connection.GetSchema(ForeignKeyColumn.CollectionName, foreignKeysRestrictions).Rows;

            // The pairing is a full cross join filtered on owner, constraint name and table name,
            // so its cost grows with the product of the two row counts. Each matching pair yields
            // one source and target column reference, and every pair in a constraint becomes one
            // ConstraintRelation of the ForeignKey, with the referenced name taken from the first
            // pair.
            return foreignKeys.
                Cast<DataRow>().
                SelectMany(row => foreignKeyColumns.Cast<DataRow>(), (row, columnRow) => new { row, columnRow }).
                Where(s => s.row[ForeignKeyInfo.Owner].Equals(s.columnRow[ForeignKeyColumn.Owner]) && s.row[ForeignKeyInfo.Name].Equals(s.columnRow[ForeignKeyColumn.Name]) && s.row[ForeignKeyInfo.TableName].Equals(s.columnRow[ForeignKeyColumn.TableName])).
                Select(s => new { s, name = (string)s.row[ForeignKeyInfo.Name] }).
                Select(s => new { s, referencedName = (string)s.s.row[ForeignKeyInfo.PrimaryKeyName] }).
                Select(s => new { s, sourceTableSchema = (string)s.s.s.row[ForeignKeyInfo.Owner] }).
                Select(s => new { s, sourceTableName = (string)s.s.s.s.row[ForeignKeyInfo.TableName] }).
                Select(s => new { s, sourceColumn = (string)s.s.s.s.s.columnRow[ForeignKeyColumn.ColumnName] }).
                Select(s => new { s, targetTableSchema = (string)s.s.s.s.s.s.row[ForeignKeyInfo.PrimaryKeyOwner] }).
                Select(s => new { s, targetTableName = (string)s.s.s.s.s.s.s.row[ForeignKeyInfo.PrimaryKeyTableName] }).
                Select(s => new { s, targetColumn = (string)s.s.s.s.s.s.s.s.row[ForeignKeyInfo.PrimaryKeyName] }).
                Select(s => new { name = s.s.s.s.s.s.s.s.name, referencedName = s.s.s.s.s.s.s.referencedName, source = new ColumnReference(s.s.s.s.s.s.sourceTableSchema, s.s.s.s.s.sourceTableName, s.s.s.s.sourceColumn), target = new ColumnReference(s.s.s.targetTableSchema, s.s.targetTableName, s.targetColumn) }).
                ToList().
                GroupBy(x => x.name).
                Select(x => new ForeignKey("", x.Key, x.First().referencedName, x.Select(y => new ConstraintRelation(y.source, y.target))));
        }

        /// <summary>
        /// Builds Procedure items from the Procedures collection, running one ProcedureParameters
        /// query per procedure to fill its inputs and result.
        /// </summary>
        private static IEnumerable<SchemaItem> GetProcedures(DbConnection connection, SchemaFilter filter)
        {
            string[] restrictions = new string[2];

            if (filter != null)
            {
                restrictions[0] = filter.SchemaName;
                restrictions[1] = filter.SchemaItemName;
            }

            var procedures = connection.GetSchema(ProcedureColumn.CollectionName, restrictions).Rows;

            // Parameters in Result mode are split out: the first one becomes the procedure's
            // result, or null if there is none, and all the others become the read-only input
            // list.
            return procedures.
                Cast<DataRow>().
                Select(row => new { row, owner = ToString(row[ProcedureColumn.Owner]) }).
                Select(s => new { s, name = ToString(s.row[ProcedureColumn.Name]) }).
                Select(s => new { schemaName = s.s.owner, name = s.name }).
                Select(row => new { row, parameters = GetParameters(connection, row.schemaName, row.name) }).
                Select(s => new { s, inputs = s.parameters.Where(x => x.Mode != ParameterMode.Result).ToList().AsReadOnly() }).
                Select(s => new { s, result = s.s.parameters.FirstOrDefault(x => x.Mode == ParameterMode.Result) }).
                Select(s => new Procedure(s.s.s.row.schemaName, s.s.s.row.name, s.s.inputs, s.result));
        }

        /// <summary>
        /// Reads one procedure's parameters and returns them in ascending POSITION order.
        /// </summary>
        private static IEnumerable<Parameter> GetParameters(DbConnection connection, string procedureSchema, string procedureName)
        {
            string[] restrictions = new string[] { procedureSchema, procedureName };
            // A missing POSITION becomes -1, and any negative position marks the return value
            // (Result mode) instead of reading IN_OUT. Result parameters are not nullable; all
            // others are. A parameter has a default when DEFAULT_VALUE is non-empty.
            IEnumerable<KeyValuePair<int, Parameter>> parameters = connection.GetSchema(ParameterColumn.CollectionName, restrictions).Rows.
                Cast<DataRow>().
                Select(row => new { row, name = ToString(row[ParameterColumn.Name]) }).
                Select(s => new { s, position = ToInt32(s.row[ParameterColumn.Position], -1) }).
                Select(s => new { s, dataType = ToString(s.s.row[ParameterColumn.DataType]) }).
                Select(s => new { s, defaultValue = ToString(s.s.s.row[ParameterColumn.DefaultValue]) }).
                Select(s => new { s, mode = s.s.s.position < 0 ? ParameterMode.Result : ToParameterMode(ToString(s.s.s.s.row[ParameterColumn.Mode])) }).
                Select(s => new { s, isNullable = s.mode != ParameterMode.Result }).
                Select(s => new { s, parameter = new Parameter(s.s.s.s.s.s.name, MapDataType(s.s.s.s.dataType), s.s.s.s.dataType, s.s.mode, !string.IsNullOrEmpty(s.s.s.defaultValue), s.isNullable) }).
                Select(s => new KeyValuePair<int, Parameter>(s.s.s.s.s.s.position, s.parameter));
            // The sort is stable, and a return value at -1 comes first.
            return parameters.OrderBy(pair => pair.Key).Select(pair => pair.Value);
        }

        private static Type MapDataType(string dataType)
        {
            // Null or empty names and unknown types such as "xmltype" map to object; for example
            // "NUMBER" maps to decimal.
            return !string.IsNullOrEmpty(dataType) && DataTypeMap.TryGetValue(dataType, out Type type) ? type : typeof(object);
        }

        private static ParameterMode ToParameterMode(string value)
        {
            // Only "OUT" and "IN/OUT", matched without regard to case, change the mode; "IN", null
            // or any other text gives Input.
            return string.Compare(value, "OUT", StringComparison.OrdinalIgnoreCase) == 0 ?
                ParameterMode.Output :
                (string.Compare(value, "IN/OUT", StringComparison.OrdinalIgnoreCase) == 0 ? ParameterMode.InOut : ParameterMode.Input);
        }

        private static string ToString(object value)
        {
            // Database nulls become null rather than an empty string, and numbers are formatted
            // with the invariant culture.
            return value == null || value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static int ToInt32(object value, int defaultValue)
        {
            // Only null and DBNull fall back to the default; a value that cannot be converted
            // still throws from Convert.ToInt32.
            return value == null || value is DBNull ?
                defaultValue :
                Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
