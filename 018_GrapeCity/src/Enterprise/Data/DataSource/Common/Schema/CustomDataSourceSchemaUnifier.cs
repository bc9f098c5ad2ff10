/*
 * Answers schema requests for a custom data source by reading the connection's own schema
 * collections and copying them into the fixed layouts SchemaUnifierBase defines. UnifySchema
 * builds the empty target table first, then validates the restrictions and reduces them to one
 * table name. It queries GetSchema with that name and maps origin columns by name into the target.
 * For columns, a JSON SchemaDefinition in the connection string can also tag columns declared as
 * Date. Views and unique columns come back empty without touching the connection.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.DataType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public class CustomDataSourceSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues) {
            // Unknown names already throw inside CreateEmptySchema, before the restrictions are
            // checked. Names it accepts but the switch below does not, such as subcolumns,
            // procedures and procedure parameters, reach the default case and throw the same
            // NotSupportedException.
            var schema = CreateEmptySchema(collectionName); 
            ValidateRestrictionValues(restrictionValues);
            var restrictedTableNames = ConvertToRestrictedTableNames(restrictionValues);

            switch (collectionName.ToLower()) {
                case "tables":
                {
                    var origin = GetCollection(connection, restrictedTableNames, collectionName);
                    // Only TableName is copied, so TableSchema keeps its DBNull default.
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "TableName",
                            TargetColumn = "TableName",
                            ValueMapping = o => o
                        }
                    };

                    SchemaTableMapping(origin, schema, schemaMappings);
                }
                    break;
                case "columns":
                {
                    var origin = GetCollection(connection, restrictedTableNames, collectionName);
                    // The IsContainTimeZone entry is keyed on the DataType origin column, so it
                    // runs only when that column exists; it then writes false for each copied row.
                    // TableSchema, Description and NotNull are not copied.
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "ColumnName",
                            TargetColumn = "ColumnName",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "DataType",
                            TargetColumn = "DataType",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "TableName",
                            TargetColumn = "TableName",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "Path",
                            TargetColumn = "Path",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "IsSubTable",
                            TargetColumn = "IsSubTable",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "DataType",
                            TargetColumn = "IsContainTimeZone",
                            ValueMapping = o => false
                        }
                    };

                    SchemaTableMapping(origin, schema, schemaMappings);
                    
                    // TypeSupplement is filled only from a SchemaDefinition entry; without one it
                    // stays DBNull.
                    var connectionStringBuilder = new GCConnectionStringBuilder(connection.ConnectionString);
                    if (connectionStringBuilder.GetItem("SchemaDefinition") != null)
                    {
                        UserSchema connectionSchema;
                        try
                        {
                            // Any deserialization failure, malformed JSON included, is replaced by
                            // GcException E_60058, and the underlying error is not kept.
                            connectionSchema = JsonConvert.DeserializeObject<UserSchema>(connectionStringBuilder.GetItem("SchemaDefinition"));
                        }
                        catch
                        {
                            throw new GcException(GcErrorCode.E_60058);
                        }

                        // Each row is matched by NewTableName against its TableName and
                        // NewColumnName against its ColumnName. A null schema, or a missing table
                        // or column, yields a null type and leaves the row unchanged. Example: a
                        // definition column Orders.Created with DataType "Date" sets
                        // TypeSupplement to "Date" on that row.
                        for (int i = 0; i < schema.Rows.Count; i++)
                        {
                            var dataType = connectionSchema?.Tables.FirstOrDefault(r => r.NewTableName == (schema.Rows[i]["TableName"] as string))
                        ?.Columns.FirstOrDefault(c => c.NewColumnName == (schema.Rows[i]["ColumnName"] as string))
                        ?.DataType;
                            // Only the Date logical type is recognised, compared by its name
                            // string; other declared types change nothing.
                            if (nameof(GrapeCity.Data.DataSource.Common.DataType.UserSchema.LogicalDataType.Date) == dataType)
                            {
                                schema.Rows[i]["TypeSupplement"] = nameof(GrapeCity.Data.DataSource.Common.DataType.UserSchema.LogicalDataType.Date); 
                            }
                        }
                    }
                }
                    break;
                // These collections are not queried, so the empty target table is returned as
                // built.
                case "views":
                case "uniquecolumns":
                    break;
                case "foreignkeys":
                {
                    var origin = GetCollection(connection, restrictedTableNames, collectionName);
                    // Provider column names are renamed to the target layout, for example
                    // ForeignKeyTableName becomes ReferencedTable. Schema and ReferencedSchema are
                    // not copied.
                    var schemaMappings = new List<SchemaMapping>
                    {
                        new SchemaMapping
                        {
                            OriginColumn = "TableName",
                            TargetColumn = "Table",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "ColumnName",
                            TargetColumn = "Column",
                            ValueMapping = o => o
                        },
                        new SchemaMapping
                        {
                            OriginColumn = "ForeignKeyTableName",
                            TargetColumn = "ReferencedTable",
                            ValueMapping = o => o
                        },
                        new SchemaMapping {
                            OriginColumn = "ForeignKeyColumnName",
                            TargetColumn = "ReferencedColumn",
                            ValueMapping = o => o
                        }
                    };

                    SchemaTableMapping(origin, schema, schemaMappings);
                }
                    break;
                default:
                    throw new NotSupportedException("Specified collection name is not supported.");
            }

            return schema;
        }

        private string[] ConvertToRestrictedTableNames(string[] restrictedValues)
        {
            // After ValidateRestrictionValues a non-null array has four entries, so index 2
            // exists. It is taken as the table name and the other three are dropped, so {null,
            // null, "Orders", null} gives {"Orders"}.
            if (restrictedValues != null && restrictedValues.Any())
            {
                return new []{restrictedValues[2]};
            }
            return null;
        }

        private DataTable GetCollection(DbConnection connection, string[] restrictedTableNames, string collectionName)
        {
            // The collection name goes out in its given casing, unlike the lowercased switch, and
            // null restrictions pass straight through.
            return connection.GetSchema(collectionName, restrictedTableNames);
        }
    }
}
