using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    /// <summary>
    /// Fills and drops the MonetDB cache of a model document (schema "N" + document id).
    /// </summary>
    internal class CachedModelTaskManager : ICachedModelTaskManager
    {
        private readonly IMonetDbCacheFactory _cacheFactory;
        private readonly IMonetDbClusterClient _monetDbClusterClient;

        public CachedModelTaskManager(IMonetDbCacheFactory cacheFactory, IMonetDbClusterClient monetDbClusterClient)
        {
            _cacheFactory = cacheFactory;
            _monetDbClusterClient = monetDbClusterClient;
        }

        private static ModelId GetModelId(string modelDocId) => new ModelId { ModelDocumentId = modelDocId, FixedModelDocumentId = "N" + modelDocId };

        private static IEnumerable<Claim> GetClaims(IUser user) =>
            user != null && user.ExtendedInfo.TryGetValue("Claims", out var claims) ? claims as IEnumerable<Claim> : null;

        public Task RebuildModelAsync(string modelDocId, IUser user, IDataAnalysisModel dataAnalysisModel)
        {
            return _cacheFactory.ReloadData(GetModelId(modelDocId), dataAnalysisModel.Model.Entities.ToArray(),
                dataAnalysisModel.IncrementalEntities, CancellationToken.None, users: GetClaims(user), rebuild: true);
        }

        public Task ReBuildModelInMemoryForBuildInSamplesAsync(string modelDocId, IUser user, IDataAnalysisModel dataAnalysisModel)
        {
            return _cacheFactory.GetData(GetModelId(modelDocId), dataAnalysisModel.Model.Entities.ToArray(),
                dataAnalysisModel.IncrementalEntities, CancellationToken.None, users: GetClaims(user));
        }

        public Task BuildEmptyModelAsync(string modelDocId, IDataAnalysisModel dataAnalysisModel)
        {
            return _cacheFactory.ReloadData(GetModelId(modelDocId), Array.Empty<IEntity>(), null, CancellationToken.None, rebuild: true);
        }

        public async Task DropModelAsync(string modelDocId)
        {
            var schemaName = "N" + modelDocId;
            var node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName);
            if (node != null)
            {
                await _monetDbClusterClient.RunDDLCommandAsync($@"drop schema if exists ""{schemaName.Replace("\"", "\"\"")}"" cascade;", node);
            }
        }
    }
}
