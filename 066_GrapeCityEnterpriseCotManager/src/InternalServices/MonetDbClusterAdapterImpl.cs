/*
 * Finds database nodes through the cluster client. Create asks the client to select an available
 * node for a schema and table, Get finds the node already holding one, and GetAll lists every
 * node. Each result is converted to AnalysisDbInfo. Any failure is wrapped in a
 * CotManagerException with its own code, so callers see only that exception type, with the cause
 * kept as the inner exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.CotManager.InternalServices
{
    internal class MonetDbClusterAdapterImpl : IMonetDbClusterAdapter
    {
        #nullable disable
        private readonly IMonetDbClusterClient _monetDbClusterClient;

        public MonetDbClusterAdapterImpl(IServiceProvider services)
        {
            _monetDbClusterClient = services.GetRequiredService<IMonetDbClusterClient>();
        }

        public async Task<AnalysisDbInfo> Create(string schemaName, string tableName)
        {
            var cacheKey = GenerateKey(schemaName, tableName);
            try
            {
                // The client is given 20 seconds to pick a node; whatever it throws becomes error
                // code 10142.
                var node = await _monetDbClusterClient.SelectOneAvailableNodeAsync(schemaName, tableName,
                        TimeSpan.FromSeconds(20));

                return node.Convert();
            }
            catch (Exception ex)
            {
                throw Exceptions.CannotFindAvailableMonetDBNode(ex);
            }
        }

        public async Task<AnalysisDbInfo> Get(string schemaName, string tableName)
        {
            try
            {
                var node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName, tableName);

                return node.Convert();
            }
            catch (Exception ex)
            {
                throw Exceptions.FailedToLocateDatabase(ex);
            }
        }

        public async Task<AnalysisDbInfo[]> GetAll()
        {
            try
            {
                var allNodes = await _monetDbClusterClient.GetAllMonetDbNodesAsync();

                // Returns an empty array when the client returns no nodes; the conversion keeps
                // the client's order.
                return allNodes.Select(node => node.Convert()).ToArray();
            }
            catch (Exception ex)
            {
                throw Exceptions.FailedToGetAllDbInfos(ex);
            }
        }

        private static string GenerateKey(string schemaName, string tableName)
        {
            return schemaName + ":" + tableName;
        }

        /// <summary>
        /// Two nodes are equal only when both NodeID and ConnectionString match. The hash XORs the
        /// same two parts, so equal nodes always hash alike.
        /// </summary>
        private class MonetDbNodeComparer : IEqualityComparer<MonetDbNode>
        {
            public bool Equals(MonetDbNode? x, MonetDbNode? y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (x is null || y is null)
                    return false;

                if (x.NodeID.Equals(y.NodeID) == false || x.ConnectionString.Equals(y.ConnectionString) == false)
                    return false;

                return true;
            }

            public int GetHashCode(MonetDbNode obj)
            {
                return obj.NodeID.GetHashCode() ^ obj.ConnectionString.GetHashCode();
            }
        }
    }
}
