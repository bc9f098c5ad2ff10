/*
 * Serves model drafts and shares one JSON settings object. The object omits type names and
 * null-valued members. Draft passes the given id and the session captured at construction to the
 * draft storage, and returns the storage's envelope unchanged.
 */
using Newtonsoft.Json;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorApi.cs")]
    public sealed class ModelDraftsApi : IModelDraftsApi
    {
        /// <summary>
        /// A single static instance shared by every caller of JsonSettings, so changing its
        /// properties affects all serialization that uses it.
        /// </summary>
        [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "BaseApi.cs")]
        protected static readonly JsonSerializerSettings BaseJsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore
            };

        public static JsonSerializerSettings JsonSettings
        {
            get { return BaseJsonSettings; }
        }

        private readonly IModelDraftStorage _modelDraftStorage;
        private readonly IStorageSession _session;

        /// <summary>
        /// The session is fixed here, so every Draft call on this instance reads through the same
        /// session.
        /// </summary>
        internal ModelDraftsApi(IModelDraftStorage modelDraftStorage, IStorageSession session)
        {
            _modelDraftStorage = modelDraftStorage;
            _session = session;
        }

        public Envelope<ModelDraft> Draft(string id)
        {
            return _modelDraftStorage.GetModelDraft(id, _session);
        }
    }
}
