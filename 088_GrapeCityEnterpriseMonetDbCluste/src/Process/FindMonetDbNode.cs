/*
 * Pipeline stage that finds the MonetDB node holding the context's schema and stores it on the
 * context for later stages. A normal run requires an existing node. A rebuild requires that none
 * exists yet, then has the cluster select an available node within a 20-second span. During the
 * lookup, a cluster error with code 100000003 is treated as no node found. Every other cluster
 * error from the lookup or the selection is rethrown wrapped as a cannot-get-node exception.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class FindMonetDbNode : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly IMonetDbClusterClient _client;

        public FindMonetDbNode(StageCallDelegate next, IMonetDbClusterClient client)
        {
            _next = next;
            _client = client;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            // The schema name is the lookup key, so an empty one fails before any cluster call.
            if (string.IsNullOrEmpty(context.SchemaName))
                throw Exceptions.ModelDocumentIdIsEmpty();

            try
            {
                context.LogFindMonetDbNode();
                MonetDbNode? monetDbNode;

                try
                {
                    monetDbNode = await _client.FindMonetDbNodeAsync(context.SchemaName, context.Token).ConfigureAwait(false);
                }
                catch (MonetDbClusterException ex) when (ex.ErrorCode == 100000003)
                {
                    // This one error code is handled like a null result, so the rebuild path below
                    // can still select a node.
                    monetDbNode = default;
                }

                if (monetDbNode == null)
                {
                    if (!context.Rebuild)
                        throw Exceptions.CannotGetMonetDbNode();
                    else 
                    {
                        // The 20-second span and the context token are both passed to the cluster
                        // client for the selection.
                        monetDbNode = await _client.SelectOneAvailableNodeAsync(context.SchemaName, TimeSpan.FromSeconds(20), context.Token).ConfigureAwait(false);
                    }
                }
                else
                {
                    // A rebuild is refused when the schema already has a node.
                    if (context.Rebuild)
                        throw Exceptions.CannotRebuild(context.SchemaName, monetDbNode);
                }

                context.MonetDbNode = monetDbNode;
            }
            catch (MonetDbClusterException ex)
            {
                // Cluster errors from this block are rewrapped, so callers see the cannot-get-node
                // exception with the cluster error passed in.
                throw Exceptions.CannotGetMonetDbNode(ex);
            }

            // The next stage runs outside the try, so cluster errors it throws are not rewrapped
            // here.
            await _next(context).ConfigureAwait(false);
        }
    }
}
