using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    /// <summary>
    /// Defines methods to manage a semantic model draft.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "IModelDraftStorage.cs")]
    public interface IModelDraftStorage : IDisposable
    {
        /// <summary>
        /// Returns the semantic model.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        /// <returns>The <see cref="SemanticModel"/> instance.</returns>
        SemanticModel GetSemanticModel(string modelId, IStorageSession session);

        /// <summary>
        /// Returns the semantic model draft.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        /// <returns>The <see cref="ModelDraft"/> instance.</returns>
        Envelope<ModelDraft> GetModelDraft(string modelId, IStorageSession session);

        /// <summary>
        /// Returns model of specified semantic model.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        /// <returns>The <see cref="Document"/> instance.</returns>
        Envelope<Grapecity.Enterprise.Server.Storage.Document> GetModel(string modelId, IStorageSession session);

        /// <summary>
        /// Removes model draft.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        void RemoveModelDraft(string modelId, IStorageSession session);

        /// <summary>
        /// Removes all model drafts.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        void RemoveModelDrafts(string modelId);

        /// <summary>
        /// Marks that Begin Save.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        void BeginSave(string modelId, IStorageSession session);

        /// <summary>
        /// Marks that End Save.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        void EndSave(string modelId, IStorageSession session);

        /// <summary>
        /// Marks that Model Changed.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        void SetModelChanged(string modelId, IStorageSession session);

        /// <summary>
        /// Removes all model drafts not saved to persistent storage.
        /// </summary>
        /// <param name="modelId">The identifier of the semantic model.</param>
        /// <param name="session">The storage service session.</param>
        void RemoveAllUnChangedMemoryModel(string modelId, IStorageSession session);
    }
}
