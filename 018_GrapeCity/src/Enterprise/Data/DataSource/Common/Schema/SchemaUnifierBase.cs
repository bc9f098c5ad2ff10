/*
 * Base for schema unifiers that turn a provider's own schema tables into fixed DataTable layouts
 * chosen by collection name. A subclass implements UnifySchema. CustomDataSourceSchemaUnifier, for
 * example, calls CreateEmptySchema for the target layout and ValidateRestrictionValues, then
 * SchemaTableMapping to copy origin rows through per-column value mappings and optional row
 * filters. DescriptionMapping copies column descriptions between two column tables keyed by
 * schema, table and column name. GetTable materializes a data reader into a DataTable. The nested
 * classes are plain field holders these helpers consume.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public abstract class SchemaUnifierBase
    {
        public abstract DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues);

        /// <summary>
        /// Copies origin rows into target. A row passes when where is null or every clause's
        /// predicate accepts its origin-column value; an empty array passes all rows. Each clause
        /// column must exist in origin, or the indexer throws. Mappings whose origin column is
        /// absent are skipped, leaving that target cell at its default. A mapping returning C# null
        /// drops the whole row, but DBNull is copied as a value. Example: o =&gt; o on a DBNull
        /// cell writes DBNull, while o =&gt; null discards the row.
        /// </summary>
        protected static void SchemaTableMapping(DataTable origin, DataTable target, List<SchemaMapping> mappings, SchemaMappingWhereClause[] where)
        {
            foreach (DataRow row in origin.Rows)
            {
                if (where == null || where.All(p => p.Predicate(row[p.OriginColumn])))
                {
                    var ignoreRow = false;
                    var tRow = target.NewRow();

                    foreach (SchemaMapping mapping in mappings)
                    {
                        if (origin.Columns.Contains(mapping.OriginColumn))
                        {
                            var value = mapping.ValueMapping(row[mapping.OriginColumn]);
                            if (value != null)
                            {
                                tRow[mapping.TargetColumn] = value;
                            }
                            else
                            {
                                // The detached row from NewRow is abandoned and never added, so
                                // target is unchanged.
                                ignoreRow = true;
                                break;
                            }
                        }
                    }

                    if (!ignoreRow)
                    {
                        target.Rows.Add(tRow);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one clause into a one-element array; a null clause stays null, so every row
        /// passes.
        /// </summary>
        protected static void SchemaTableMapping(DataTable origin, DataTable target, List<SchemaMapping> mappings, SchemaMappingWhereClause @where = null)
        {
            SchemaTableMapping(origin, target, mappings, @where == null ? null : new SchemaMappingWhereClause[] { @where });
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Subcolumns and columns share one layout,
        /// whose table name is columns, and any other name throws NotSupportedException.
        /// </summary>
        public static DataTable CreateEmptySchema(string collectionName)
        {
            switch (collectionName.ToLower())
            {
                case "tables":
                    return CreateEmptyTableCollectionSchema();
                case "subcolumns":
                case "columns":
                    return CreateEmptyColumnCollectionSchema();
                case "views":
                    return CreateEmptyViewCollectionSchema();
                case "foreignkeys":
                    return CreateEmptyForeignKeyCollectionSchema();
                case "procedures":
                    return CreateEmptyProceduresCollectionSchema();
                case "procedure parameters":
                    return CreateEmptyProceduresParametersCollectionSchema();
                case "uniquecolumns":
                    return CreateEmptyUniqueColumnsCollectionSchema();
            }

            throw new NotSupportedException("Specified collection name is not supported.");
        }

        public static DataTable CreateEmptyUniqueColumnsCollectionSchema()
        {
            return new DataTable("uniquecolumns")
            {
                Columns =
                {
                    {"Schema", typeof(string)},
                    {"Table", typeof(string)},
                    {"Column", typeof(string)}
                }
            };
        }

        public static DataTable CreateEmptyProceduresParametersCollectionSchema()
        {
            return new DataTable("procedure parameters")
            {
                Columns =
                {
                    {"ProcedureName", typeof(string)},
                    {"ParameterName", typeof(string)},
                    {"ParameterType", typeof(Type)},
                    {"TypeSupplement", typeof(string)},
                    {"ParameterPosition", typeof(int)},
                    {"ParameterMode", typeof(string)},
                    {"SchemaName", typeof(string)}
                }
            };
        }

        public static DataTable CreateEmptyTableCollectionSchema()
        {
            return new DataTable("tables")
            {
                Columns =
                {
                    {"TableSchema", typeof(string)},
                    {"TableName", typeof(string)}
                }
            };
        }

        /// <summary>
        /// No column sets a default, so cells a mapping does not write stay DBNull.
        /// </summary>
        public static DataTable CreateEmptyColumnCollectionSchema()
        {
            return new DataTable("columns")
            {
                Columns =
                {
                    {"ColumnName", typeof(string)},
                    {"DataType", typeof(Type)},
                    {"TableSchema", typeof(string)},
                    {"TableName", typeof(string)},
                    {"Path", typeof(string)},
                    {"IsSubTable", typeof(bool)},
                    {"TypeSupplement", typeof(string)},
                    {"Description", typeof(string)},
                    {"NotNull", typeof(bool)},
                    {"IsContainTimeZone", typeof(bool)}
                }
            };
        }

        /// <summary>
        /// Reuses the tables layout, so views carry the same two columns and differ only in table
        /// name.
        /// </summary>
        public static DataTable CreateEmptyViewCollectionSchema()
        {
            var dataTable = CreateEmptyTableCollectionSchema();
            dataTable.TableName = "views";

            return dataTable;
        }

        public static DataTable CreateEmptyForeignKeyCollectionSchema()
        {
            return new DataTable("foreignkeys")
            {
                Columns =
                {
                    {"Schema", typeof(string)},
                    {"Table", typeof(string)},
                    {"Column", typeof(string)},
                    {"ReferencedSchema", typeof(string)},
                    {"ReferencedTable", typeof(string)},
                    {"ReferencedColumn", typeof(string)}
                }
            };
        }

        public static DataTable CreateEmptyProceduresCollectionSchema()
        {
            return new DataTable("procedures")
            {
                Columns =
                {
                    {"ProcedureSchema", typeof(string)},
                    {"ProcedureName", typeof(string)}
                }
            };
        }

        /// <summary>
        /// Null means no restrictions and passes. Any other array must hold exactly four entries,
        /// else ArgumentException; their contents are not checked here.
        /// </summary>
        protected static void ValidateRestrictionValues(string[] restrictionValues)
        {
            if (restrictionValues == null)
            {
                return;
            }

            if (restrictionValues.Length != 4)
            {
                throw new ArgumentException("RestrictionValues must be an string array with length equaling 4.");
            }
        }

        /// <summary>
        /// For each origin row with a non-empty string Description, writes it to the first target
        /// row whose TableSchema, TableName and ColumnName all match. Origin needs the three key
        /// columns, and target also needs Description, or the indexers throw; an origin without
        /// Description copies nothing. Example: origin (DBNull, "Orders", "Id", "Key") matches
        /// target (DBNull, "Orders", "Id"), because both schemas read as null.
        /// </summary>
        public static void DescriptionMapping(DataTable origin, DataTable target)
        {
            for (var i = 0; i < origin.Rows.Count; i++)
            {
                var schemaName = origin.Rows[i]["TableSchema"] as string;
                var tableName = origin.Rows[i]["TableName"] as string;
                var columnName = origin.Rows[i]["ColumnName"] as string;
                var description = string.Empty;

                if (origin.Columns.Contains("Description"))
                {
                    // A non-string description becomes null through as and is skipped like an
                    // empty one.
                    description = origin.Rows[i]["Description"] as string;
                }

                if (string.IsNullOrEmpty(description))
                {
                    continue;
                }

                for (var j = 0; j < target.Rows.Count; j++)
                {
                    var row = target.Rows[j];
                    // A target key cell holding anything but a string, DBNull included, compares
                    // as null.
                    if (schemaName == row["TableSchema"] as string && tableName == row["TableName"] as string && columnName == row["ColumnName"] as string)
                    {
                        row["Description"] = description;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one column per reader field with its name and field type, then copies every
        /// remaining row. The reader is advanced to its end but not closed. Rows read before the
        /// call are not included, and duplicate field names make Columns.Add throw.
        /// </summary>
        public static DataTable GetTable(DbDataReader dataReader)
        {
            DataTable dataTable = new DataTable();

            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                DataColumn column = new DataColumn();
                column.DataType = dataReader.GetFieldType(i);

                column.ColumnName = dataReader.GetName(i);
                dataTable.Columns.Add(column);
            }

            while (dataReader.Read())
            {
                DataRow row = dataTable.NewRow();

                for (int i = 0; i < dataReader.FieldCount; i++)
                {
                    // Null fields arrive as DBNull and are accepted because AllowDBNull defaults
                    // to true.
                    row[i] = dataReader[i];
                }
                dataTable.Rows.Add(row);
                row = null;
            }
            return dataTable;
        }

        /// <summary>
        /// One origin-to-target column copy. SchemaTableMapping drops the row when ValueMapping
        /// returns null.
        /// </summary>
        protected class SchemaMapping
        {
            public string OriginColumn;
            public string TargetColumn;
            public Func<object, object> ValueMapping;
        }

        /// <summary>
        /// Row filter for SchemaTableMapping: Predicate receives the row's value in OriginColumn.
        /// </summary>
        protected class SchemaMappingWhereClause
        {
            public string OriginColumn;
            public Predicate<object> Predicate;
        }

        protected class RestrictionValuesMapping
        {
            public string Restrictions;
            public Func<object, bool> ValueMapping;
        }
    }
}
