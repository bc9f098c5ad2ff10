/*
 * Collects a row count for the tables of a relational data source view and stores it as each
 * table's "RowCount" statistical property. It uses the view's first data source and a single
 * connection, opened once and disposed when Run ends. Query-based tables are counted by running
 * their query as a subquery. Other tables go to the statistics provider of the data source's
 * registered provider factory, and counts that come back null are not stored.
 */
using System;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools
{
    public class TableStatisticsProvider : IDataSourceViewGeneratorTool
    {
        public void Run(DataSourceView dataSourceView)
        {
            DiagContext.DataSourceView.TraceVerbose("Started running TableStatisticsProvider tool.");

            if (dataSourceView is null) throw new ArgumentNullException(nameof(dataSourceView));

            // The cast throws InvalidCastException for a view that is not relational.
            var relationalDSV = (RelationalDataSourceView)dataSourceView;
            var dataSource = relationalDSV.DataSources[0];
            var sqlStatisticsProvider = DataProviderRegistry.GetFactory(dataSource.Provider).CreateStatisticsProvider();
            using var connection = dataSource.CreateConnection();
            connection.Open();
            foreach (var dbItem in relationalDSV.Tables)
            {
                ulong? rowCount;
                if (dbItem is LogicalTable logicalTable)
                {
                    using var command = connection.CreateCommand();
                    // e.g. QueryText "SELECT * FROM Orders" becomes "SELECT COUNT(1) FROM (SELECT
                    // * FROM Orders) tableStat". The alias names the derived table, which many
                    // databases require.
                    command.CommandText = string.Format("SELECT COUNT(1) FROM ({0}) tableStat", logicalTable.QueryText);
                    using var reader = command.ExecuteReader();
                    // A count query that returns no row ends the whole run, so later tables get no
                    // count and the closing trace is not written.
                    if (!reader.Read()) return;
                    var value = reader.GetValue(0);
                    // A database null gives no count; any other value is converted to ulong.
                    rowCount = value == DBNull.Value ? null : Convert.ToUInt64(value);
                }
                else
                {
                    rowCount = sqlStatisticsProvider.GetTableRowCount((IRelationalDbConnection)connection, dbItem.DbSchemaName, dbItem.DbTableName);
                }
                if (rowCount != null)
                {
                    dbItem.StatisticalProperties["RowCount"] = rowCount;
                }
            }
            DiagContext.DataSourceView.TraceVerbose("Ended running TableStatisticsProvider tool.");
        }
    }
}
