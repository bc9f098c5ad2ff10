using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    internal partial class CacheModeManager
    {
        /// <summary>
        /// Compares every cache schema on every node with its cache-mode model, live or
        /// soft-deleted, and clears what the model no longer has; a schema that fails is logged and
        /// the sweep goes on with the next one.
        /// </summary>
        private async Task CompareAndClearAllCacheMode(CancellationToken cancellationToken)
        {
            var metas = await GetCacheModeMeta(cancellationToken);
            if (metas.Length == 0)
            {
                return;
            }

            using var session = _storageSessionFactory.OpenSession(Users.LocalAdmin);
            var models = (await GetAllModels(session, session.Query<Document>()))
                .Concat(await GetAllModels(session, session.QuerySoftDeleted<Document>()))
                .GroupBy(m => PatchSchemaName(m.Id))
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var schema in metas.SelectMany(m => m.Schemas))
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    models.TryGetValue(schema.Name, out var modelEnvelope);
                    await CompareAndClearCacheCore(modelEnvelope, schema.Name, schema);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to compare and clear cache schema {schema}", schema.Name);
                }
            }
        }
    }
}
