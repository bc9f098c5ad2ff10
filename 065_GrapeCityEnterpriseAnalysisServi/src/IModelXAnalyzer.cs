/*
 * An analyzer over data models that can also list the models and load one model's content.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IModelXAnalyzer : IDataAnalyzer
    {
        Task<IReadOnlyList<IModelMeta>> ListModels();
        Task<IModelView> GetModelContent(string dataModelDocumentId);
    }
}
