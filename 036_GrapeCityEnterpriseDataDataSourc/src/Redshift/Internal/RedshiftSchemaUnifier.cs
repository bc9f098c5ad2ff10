/*
 * Adjusts Postgres schema unification for Redshift. Column metadata is read from
 * information_schema.columns and filtered in memory, and foreign-key and unique-column lookups
 * yield empty tables. GetColumns loads every row ordered by ordinal_position and optionally
 * narrows them by schema and table name. It then copies the chosen rows into the caller's schema
 * table through SchemaTableMapping, using a fixed list of column mappings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Redshift.Internal
{
    internal class RedshiftSchemaUnifier : PostgresSchemaUnifier
    {
        public override void GetColumns(DbConnection connection, string[] restrictionValues, DataTable schema)
        {
            // The query has no WHERE clause, so every visible column is fetched and restrictions
            // are applied afterwards on the loaded DataTable.
            var query = "select * from information_schema.columns order by ordinal_position";
            var command = connection.CreateCommand();
            command.CommandText = query;
            DataTable dt;
            using (var dataReader = command.ExecuteReader())
            {
                DataTable schemaTable = new DataTable();
                schemaTable.Load(dataReader);
                // Clone copies the structure without rows, giving an empty table of the same shape
                // to import matches into.
                DataTable newSchemaTable = schemaTable.Clone();
                dt = schemaTable;

                // Entry 1 is the schema name and entry 2 the table name, so at least three entries
                // are expected; entry 0 is not read.
                if (restrictionValues != null && restrictionValues.Any())
                {
                    string schemaName = restrictionValues[1];
                    string tableName = restrictionValues[2];
                    // When both names are empty, dt stays the full unfiltered table.
                    if(!string.IsNullOrEmpty(schemaName) || !string.IsNullOrEmpty(tableName))
                    {
                        // This builds a DataTable.Select filter expression, not SQL, with single
                        // quotes doubled for the expression literal. For example, schema "public"
                        // and table "o'rd" give " table_schema = 'public' and table_name =
                        // 'o''rd'".
                        var str = new StringBuilder();
                        if(!string.IsNullOrEmpty(schemaName))
                        {
                            str.Append(@" table_schema = '").Append(schemaName.Replace("'", "''")).Append(@"'");
                            if(!string.IsNullOrEmpty(tableName))
                            {
                                str.Append(@" and table_name = '").Append(tableName.Replace("'", "''")).Append(@"'");
                            }
                        }
                        else if(!string.IsNullOrEmpty(tableName))
                        {
                            str.Append(@" table_name = '").Append(tableName.Replace("'", "''")).Append(@"'");
                        }
                        query = str.ToString();
                        foreach (var dataRow in schemaTable.Select(query))
                        {
                            newSchemaTable.ImportRow(dataRow);
                        }

                        dt = newSchemaTable;
                    }
                }
            }
            // data_type feeds three targets: the CLR type, the date supplement and the time-zone
            // flag.
            var mappings = new List<SchemaMapping>()
            {
                new SchemaMapping()
                {
                    OriginColumn="column_name",
                    TargetColumn="ColumnName",
                    ValueMapping=o=>o
                },
                new SchemaMapping()
                {
                    OriginColumn="data_type",
                    TargetColumn="DataType",
                    ValueMapping=o=> PostgresDataTypeMappings.FindMapping(o as string)?.ClrType,
                },
                new SchemaMapping()
                {
                    OriginColumn="table_schema",
                    TargetColumn="TableSchema",
                    ValueMapping=o=>o
                },
                new SchemaMapping()
                {
                    OriginColumn="table_name",
                    TargetColumn="TableName",
                    ValueMapping=o=>o
                },
                new SchemaMapping()
                {
                    OriginColumn="data_type",
                    TargetColumn="TypeSupplement",
                    ValueMapping=o=> StringComparer.InvariantCultureIgnoreCase.Equals("date",o) ? "Date" : DBNull.Value,
                },
                new SchemaMapping
                {
                    OriginColumn="is_nullable",
                    TargetColumn="NotNull",
                    ValueMapping=o=>
                    {
                        // "NO" in any case gives true. Otherwise a parseable boolean is inverted,
                        // so "false" gives true and "true" gives false. "YES", other text and
                        // non-string values such as DBNull all give false.
                        return o switch
                        {
                            string a => a.Equals("NO", StringComparison.OrdinalIgnoreCase) ? true :
                            bool.TryParse(a, out var b) ? !b : false,
                            _ => false
                        };
                    },
                },
                new SchemaMapping
                {
                    OriginColumn="data_type",
                    TargetColumn="IsContainTimeZone",
                    ValueMapping = o=>
                    {
                        // Only "timetz" and "time with time zone" are matched, ignoring case.
                        return StringComparer.InvariantCultureIgnoreCase.Equals("timetz",o) ||
                                StringComparer.InvariantCultureIgnoreCase.Equals("time with time zone", o);
                    }
                },
            };
            SchemaTableMapping(dt, schema, mappings);
        }
        /// <summary>
        /// Returns a table with no columns or rows, so no foreign keys are reported.
        /// </summary>
        public override DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
        {
            return new DataTable();
        }
        /// <summary>
        /// Returns a table with no columns or rows, so no unique columns are reported.
        /// </summary>
        public override DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
        {
            return new DataTable();
        }
    }
}
