/*
 * Supplies Oracle-specific table statistics to the shared statistics base: a row-limited subquery
 * that stands in for a table when sampling, and a row count read from the catalog instead of
 * counting rows. The count comes from the num_rows statistic that Oracle stores in all_tables, so
 * it may be stale or absent.
 */
using System;

using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.DataProviders.Oracle
{
    internal class OracleStatisticsProvider : StatisticsProvider
    {
        public OracleStatisticsProvider(SyntaxProvider syntaxProvider) : base(syntaxProvider)
        {            
        }

        public override string GetSampleFormat(string serverVersion, string tableName, string tableAlias, TableType tableType, int rowCount)
        {
            // For tableName T, alias a and rowCount 100 this yields "(SELECT * FROM T WHERE rownum
            // <= 100) a"; rownum caps the rows without any ordering.
            return $"(SELECT * FROM {tableName} WHERE rownum <= {rowCount}) {tableAlias}";
        }

        public override ulong? GetTableRowCount(IRelationalDbConnection connection, string tableSchema, string tableName)
        {
            using (var cmd = connection.CreateCommand())
            {
                // Schema and table are bound as named parameters and matched exactly, so they must
                // be in the case Oracle stores them in.
                cmd.CommandText = @"SELECT num_rows FROM all_tables WHERE owner = :SchemaName AND table_name = :TableName";

                { var p = cmd.CreateParameter(); p.Name = "SchemaName"; p.Value = tableSchema; cmd.Parameters.Add(p); }

                { var p = cmd.CreateParameter(); p.Name = "TableName"; p.Value = tableName; cmd.Parameters.Add(p); }

                using (var reader = cmd.ExecuteReader())
                {
                    // No row means the table is not visible in all_tables, which is reported as an
                    // unknown count.
                    if (!reader.Read())
                        return null;
                    var o = reader.GetValue(0);
                    // num_rows is NULL until statistics are gathered, which also becomes null.
                    return !DBNull.Value.Equals(o) ? Convert.ToUInt64(o) : null;
                }
            }
        }
    }
}
