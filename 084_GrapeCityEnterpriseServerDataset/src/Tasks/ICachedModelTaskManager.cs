/*
 * Manages cached data analysis models by document id: rebuild for a user, rebuild in memory for
 * built-in samples, build an empty model, and drop one.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    internal interface ICachedModelTaskManager
    {
        Task RebuildModelAsync(string modelDocId, IUser user, IDataAnalysisModel dataAnalysisModel);

        Task ReBuildModelInMemoryForBuildInSamplesAsync(string modelDocId, IUser user, IDataAnalysisModel dataAnalysisModel);

        /// <summary>
        /// Takes no IUser, unlike both rebuild methods.
        /// </summary>
        Task BuildEmptyModelAsync(string modelDocId, IDataAnalysisModel dataAnalysisModel);

        Task DropModelAsync(string modelDocId);
    }
}
