/*
 * Metadata of a data model document: id, title, last update time and model type.
 */
using System;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IModelMeta
    {
        string DocumentId { get; }
        string DocumentTitle { get; }
        DateTime LastUpdated { get; }
        ModelType ModelType { get; }
    }
}
