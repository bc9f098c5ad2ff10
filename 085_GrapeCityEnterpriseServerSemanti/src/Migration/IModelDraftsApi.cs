using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Defines methods to access <see cref="ModelDraft" />.
    /// </summary>
    public interface IModelDraftsApi
    {
        /// <summary>
        /// Returns <see cref="ModelDraft"/> for the specified model.
        /// </summary>
        /// <param name="id">The identifier of the semantic model.</param>
        /// <returns>The model draft.</returns>
        Envelope<ModelDraft> Draft(string id);
    }
}
