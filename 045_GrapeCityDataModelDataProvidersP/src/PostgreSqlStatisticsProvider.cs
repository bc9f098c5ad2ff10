/*
 * Supplies PostgreSQL-specific SQL for table statistics: a random-sample subquery used as a table
 * source, and a row count read from the server's statistics view rather than counted with
 * COUNT(*).
 */
using System;
using System.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    class PostgreSqlStatisticsProvider : StatisticsProvider
    {
        public PostgreSqlStatisticsProvider(SyntaxProvider syntaxProvider) : base(syntaxProvider)
        {
        }

        public override string GetSampleFormat(string serverVersion, string tableName, string tableAlias, GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableType tableType, int rowCount)
        {
            // Sorts the whole table by random() and keeps the first rowCount rows; for table t, 10
            // rows and alias s this yields (SELECT * FROM t ORDER BY random() limit 10) s.
            return string.Format("(SELECT * FROM {0} ORDER BY random() limit {1}) {2}", tableName, rowCount, tableAlias);
        }

        public override ulong? GetTableRowCount(IRelationalDbConnection connection, string tableSchema, string tableName)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                // n_live_tup is the statistics collector's estimate of live rows, so it can lag
                // behind the real count; the :Name placeholders match the syntax provider's
                // parameter format.
                command.CommandText = "SELECT n_live_tup FROM pg_stat_user_tables WHERE schemaname = :SchemaName AND relname = :TableName";

                IDataParameter parameter;
   
                parameter = command.CreateParameter();
                parameter.Name = "SchemaName";
                parameter.Value = tableSchema;
                command.Parameters.Add(parameter);

                parameter = command.CreateParameter();
                parameter.Name = "TableName";
                parameter.Value = tableName;
                command.Parameters.Add(parameter);

                using (IDataReader reader = command.ExecuteReader())
                {
                    // With no statistics row, no user table matched; the method returns null, and
                    // debug builds also stop on the assertion.
                    if (!reader.Read())
                    {
                        Debug.Assert(false);
                        return null;
                    }

                    var rowCount = reader.GetValue(0);
                    return rowCount == DBNull.Value ? null : Convert.ToUInt64(rowCount);
                }
            }
        }
    }
}
