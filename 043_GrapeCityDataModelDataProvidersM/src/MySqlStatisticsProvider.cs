/*
 * Builds MySQL SQL for sampling a table and reads a table's row count from the information_schema
 * TABLES view, matched by schema and table name. The sample text wraps the table in a LIMIT
 * subquery with an alias so a larger query can select from it.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    internal class MySqlStatisticsProvider : StatisticsProvider
    {
        public MySqlStatisticsProvider(SyntaxProvider syntaxProvider) : base(syntaxProvider)
        {

        }

        public override string GetSampleFormat(string serverVersion, string tableName, string tableAlias, TableType tableType, int rowCount)
        {
            // Example: tableName "t", rowCount 10 and tableAlias "s" give "(SELECT * FROM t LIMIT
            // 10) s"; serverVersion and tableType do not change the text.
            return string.Format("(SELECT * FROM {0} LIMIT {1}) {2}", tableName, rowCount, tableAlias);
        }

        public override ulong? GetTableRowCount(IRelationalDbConnection connection, string tableSchema, string tableName)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT TABLE_ROWS FROM information_schema.TABLES WHERE TABLE_SCHEMA = @SchemaName AND TABLE_NAME = @TableName";

                var p1 = cmd.CreateParameter();
                // The parameter names are set without the "@" that the command text uses.
                p1.Name = "SchemaName";
                p1.Value = tableSchema;
                cmd.Parameters.Add(p1);

                var p2 = cmd.CreateParameter();
                p2.Name = "TableName";
                p2.Value = tableName;
                cmd.Parameters.Add(p2);

                using (var reader = cmd.ExecuteReader())
                {
                    // No matching row returns null, as does a NULL TABLE_ROWS value; any other
                    // value is converted to ulong.
                    if (reader.Read())
                    {
                        var v0 = reader.GetValue(0);
                        return v0 == DBNull.Value ? null : Convert.ToUInt64(v0);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
    }
}
