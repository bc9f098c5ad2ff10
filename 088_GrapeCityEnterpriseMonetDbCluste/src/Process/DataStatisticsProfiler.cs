/*
 * Pipeline stage that, when the context carries a data-statistics feature, makes sure the
 * statistics table for the schema exists on the context's MonetDB node. On a non-rebuild run it
 * also reads back each usable entity's stored boundary values and inserted row count into the
 * feature. On a rebuild it first creates the schema, then the statistics table, and skips the
 * read. The read uses a connection from the data-source bridge, not the cluster client. Whether or
 * not the feature is present, control then passes to the next stage.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class DataStatisticsProfiler : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly IMonetDbClusterClient _client;
        private readonly MonetDbSqlBuilder _sqlBuilder;
        private readonly IDataSourceBridgeFactory _bridgeFactory;
        private readonly ILogger _logger;

        public DataStatisticsProfiler(StageCallDelegate next, IMonetDbClusterClient client, MonetDbSqlBuilder monetDbSqlBuilder, IDataSourceBridgeFactory bridgeFactory, ILoggerFactory loggerFactory)
        {
            _next = next;
            _client = client;
            _sqlBuilder = monetDbSqlBuilder;
            _bridgeFactory = bridgeFactory;
            // A null logger factory falls back to the no-op logger, so later logging calls need no
            // null checks.
            _logger = (ILogger?)loggerFactory?.CreateLogger<DataStatisticsProfiler>() ?? NullLogger<DataStatisticsProfiler>.Instance;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            var feature = context.Features.Get<IDataStatisticsFeature>();

            if (feature is not null)
            {
                // This stage needs MonetDbNode already set on the context; a missing node throws
                // before any SQL is sent.
                var node = context.MonetDbNode ?? throw Exceptions.CannotGetMonetDbNode();
                if (context.Rebuild)
                {
                    // The schema is created before the statistics table because that table is
                    // created inside the schema.
                    var ddl = _sqlBuilder.CreateSchema(context.SchemaName);

                    await _client.RunDDLCommandAsync(ddl, node, true, context.Token).ConfigureAwait(false);
                }

                // This runs on every pass that has the feature, not only on rebuild, so the select
                // below always has a table to read.
                await _client.RunDDLCommandAsync(_sqlBuilder.CreateDataStatisticsTable(context.SchemaName), node, true, context.Token).ConfigureAwait(false);

                var entities = context.UsableEntities.ToArray();
                // A rebuild has nothing stored to read, and an empty entity list would give an
                // empty IN list, so both cases skip the query.
                if (!context.Rebuild && entities.Any())
                {
                    StringBuilder sb = new();
                    sb.Append("select EntityId,PreviousBoundaryValues,InsertedRows from ");
                    // Double quotes in the schema name and single quotes in entity ids are
                    // doubled, so each value stays one quoted identifier or literal; for example a
                    // schema named a"b is written as "a""b".
                    sb.Append($"\"{context.SchemaName?.Replace("\"", "\"\"")}\".");
                    sb.Append($"\"$$DataStatistics\" ");
                    sb.Append($"where EntityId in ({string.Join(',', entities.Select(p => $"'{p.Id?.Replace("'", "''")}'"))});");

                    // The bridge is chosen by the user's claims and opened with the node's
                    // connection string; connection, command and reader are disposed when the
                    // block ends.
                    var client = _bridgeFactory.GetBridge(context.UserClaims);
                    using var conn = client.CreateConnection("MonetDB", node.ConnectionString);
                    conn.Open();
                    using var command = conn.CreateCommand();
                    command.CommandText = sb.ToString();
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        var entityId = reader.GetString(0);
                        var dt = reader.GetString(1);
                        var rowno = reader.GetInt64(2);
                        // Rows whose id matches no usable entity are skipped; the match is an
                        // ordinal string comparison.
                        var entity = entities.FirstOrDefault(p => p.Id.Equals(entityId));
                        if (entity == null)
                            continue;
                        // Only entities with an incremental update setting take the stored
                        // boundary values and previous row count.
                        if (feature.ExistIncrementalUpdateSetting(entity))
                        {
                            feature.DecodePreviousValues(entity, dt);
                            feature.SetPreviousRowNo(entity, rowno);
                            // The IsEnabled check keeps SupportIncrementalUpdate from being
                            // evaluated when debug logging is off.
                            if (_logger.IsEnabled(LogLevel.Debug))
                                _logger.LogDebug("entity '{entity}' support incremental update: {result}", entity.Name, feature.SupportIncrementalUpdate(entity));
                        }
                    }
                }
            }

            await _next(context);
        }
    }
}
