/*
 * Builds one SELECT query per usable entity of the request and hands the set, wrapped in a
 * MultipleDataSourceEnumerable, to the next stage as pipeline state. ProcessAsync resolves a
 * connection factory from the user claims and builds each query with GenerateQuery, which can
 * append an incremental-update where clause taken from the data-statistics feature. It then stores
 * the enumerable with SetState and invokes the next stage. The enumerable is disposed only after
 * the awaited downstream call returns, so later stages work with it while it is still open.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.Logging;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    /// <summary>
    /// 读取主数据库数据的处理流水线
    /// </summary>
    internal class ReadRemoteData : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly IDataSourceBridgeFactory _dataSourceBridgeFactory;
        private readonly ILoggerFactory _loggerFactory;

        public ReadRemoteData(StageCallDelegate next, IDataSourceBridgeFactory dataSourceBridgeFactory, ILoggerFactory loggerFactory)
        {
            _next = next;
            _dataSourceBridgeFactory = dataSourceBridgeFactory;
            _loggerFactory = loggerFactory;
        }

        public async Task ProcessAsync(GetDataContext getDataContext)
        {
            var connectionFactory = _dataSourceBridgeFactory.GetBridge(getDataContext.UserClaims);
            var incrementalUpdateFeature = getDataContext.Features.Get<IDataStatisticsFeature>();
            // The Select is lazy; ToArray below builds every query exactly once, before the
            // enumerable is created.
            var singleQueries = getDataContext.UsableEntities.Select(entity =>
            {
                return GenerateQuery(_dataSourceBridgeFactory, incrementalUpdateFeature, entity);
            });
            using (var multipleDataSourceEnumerable = new MultipleDataSourceEnumerable(singleQueries.ToArray(), connectionFactory.CreateConnection, getDataContext.Token, _loggerFactory))
            {
                getDataContext.SetState(multipleDataSourceEnumerable);
                await _next.Invoke(getDataContext).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each column is aliased to its quoted attribute name: attributes bound to c1 and c2 and
        /// named A and B give "select c1 as &lt;quoted A&gt;, c2 as &lt;quoted B&gt; from T". A
        /// SQL-bound entity's binding is a query text, so it is wrapped as a derived table with the
        /// alias tmp. Provider and connection string come from the entity's owning embedded data
        /// source.
        /// </summary>
        private static SingleQuery GenerateQuery(IDataSourceBridgeFactory dataSourceBridgeFactory, IDataStatisticsFeature incrementalUpdateFeature, IEntity entity)
        {
            var dataSource = entity.OwnerDataSource.Read<IEmbeddedDataSource>();
            var dsUtil = dataSourceBridgeFactory.GetUtility(dataSource.Provider);
            string tableName = entity.Binding;
            var attributes = entity.Attributes;

            var columns = string.Join(", ", attributes.Select(attr => attr.Binding + " as " + dsUtil.QuoteName(attr.Name)));
            var query = entity.BindingType == EntityBindingType.Sql ? $"select {columns} from ({tableName}) tmp" : $"select {columns} from {tableName}";
            (string, object)[] parameters = null;

            // With no feature, or an entity that does not support incremental updates, the
            // full-table query is kept and parameters stay null.
            if (incrementalUpdateFeature != null && incrementalUpdateFeature.SupportIncrementalUpdate(entity))
            {
                var whereClause = incrementalUpdateFeature.GenerateRemoteQueryWhereClause(entity, dsUtil, out parameters);
                // An empty clause adds no filter, but any parameters returned through the out
                // argument are still passed on with the query.
                if (!string.IsNullOrEmpty(whereClause))
                {
                    query = query + " " + whereClause;
                }
            }

            return new SingleQuery
            {
                Entity = entity,
                Query = query,
                ProviderName = dataSource.Provider,
                ConnectionString = dataSource.ConnectionString,
                Parameters = parameters,
            };
        }
    }
}
