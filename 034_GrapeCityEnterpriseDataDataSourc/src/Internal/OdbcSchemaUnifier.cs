/*
 * Converts the driver's raw GetSchema results for tables, columns and views into the common schema
 * layout. An empty target table is created for the collection. Mapping rules then copy chosen
 * source columns under unified names, and where clauses can filter the rows. Any other collection
 * name raises a CollectionNotSupported error.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC.Internal
{
    internal class OdbcSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            var result = CreateEmptySchema(collectionName);

            // The match ignores case, so "Tables" and "TABLES" both take the tables branch.
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        var tablesSchema = GetCollection(connection, "tables", restrictionValues);

                        var mappingRules = new List<SchemaMapping>()
                        {
                            new SchemaMapping(){OriginColumn="TABLE_SCHEM",TargetColumn="TableSchema",ValueMapping=(o)=>o},
                            new SchemaMapping(){OriginColumn="TABLE_NAME",TargetColumn="TableName",ValueMapping=(o)=>o},

                        };

                        // Two where clauses are passed. One accepts a TABLE_TYPE of TABLE or BASE
                        // TABLE in any case, and the other rejects rows whose schema is sys.
                        SchemaTableMapping(tablesSchema, result, mappingRules, new[] {
                            new SchemaMappingWhereClause { OriginColumn = "TABLE_TYPE", Predicate = (o) => StringComparer.InvariantCultureIgnoreCase.Equals(o, "BASE TABLE") || StringComparer.InvariantCultureIgnoreCase.Equals(o, "TABLE") },
                            new SchemaMappingWhereClause { OriginColumn = "TABLE_SCHEM", Predicate = (o) => !StringComparer.InvariantCultureIgnoreCase.Equals(o, "sys") }
                            });
                        break;
                    }
                case "columns":
                    {
                        // Unlike the tables and views branches, this passes collectionName as
                        // received, so the caller's casing reaches the driver.
                        var columnsSchema = GetCollection(connection, collectionName, restrictionValues);

                        var mappingRules = new List<SchemaMapping>()
                        {
                            new SchemaMapping(){OriginColumn="COLUMN_NAME",TargetColumn="ColumnName",ValueMapping=(o)=>o},
                            new SchemaMapping(){OriginColumn="DATA_TYPE",TargetColumn="DataType",ValueMapping=(o)=>
                                OdbcDataTypeMappings.GetClrType((short)o)
                            },
                            new SchemaMapping(){OriginColumn="TABLE_SCHEM",TargetColumn="TableSchema",ValueMapping=(o)=>o},
                            new SchemaMapping(){OriginColumn="TABLE_NAME",TargetColumn="TableName",ValueMapping=(o)=>o},

                        };
                        // There is no where clause here, so every column row that the restrictions
                        // return is mapped.
                        SchemaTableMapping(columnsSchema, result, mappingRules);
                        break;
                    }
                case "views":
                    {
                        var viewsSchema = GetCollection(connection, "views", restrictionValues);

                        var mappingRules = new List<SchemaMapping>()
                        {
                            new SchemaMapping(){OriginColumn="TABLE_SCHEM",TargetColumn="TableSchema",ValueMapping=(o)=>o },
                            new SchemaMapping(){OriginColumn="TABLE_NAME",TargetColumn="TableName",ValueMapping=(o)=>o},
                        };

                        // Rejects views whose schema is in OdbcSchemaUnifierHelper's list (sys,
                        // information_schema), ignoring case. A null or non-string TABLE_SCHEM
                        // becomes null through as, matches no entry and so passes.
                        SchemaTableMapping(viewsSchema, result, mappingRules,
                            @where: new SchemaMappingWhereClause() { OriginColumn = "TABLE_SCHEM", Predicate = (o) => !(OdbcSchemaUnifierHelper.FilterTableSchemaName().Any(r => StringComparer.InvariantCultureIgnoreCase.Equals(o as string, r))) }
                        );
                        break;
                    }
                default:
                    {
                        // The error carries the requested name, or an empty string when the name
                        // is null.
                        throw new GcException(GcErrorCode.CollectionNotSupported)
                            .AddInfo("CollectionName", collectionName ?? String.Empty);
                    }
            }
            return result;
        }

        /// <summary>
        /// Passes straight through to DbConnection.GetSchema, where restrictionValues may be null
        /// to apply no restrictions.
        /// </summary>
        private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            return connection.GetSchema(collectionName, restrictionValues);
        }
    }
}
