using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// What the upload validation of an analysis model document learns about it and hands on as
    /// the document's extended information: whether the model is cached.
    /// </summary>
    public class AnalysisModelInfo
    {
        public ModelType ModelType { get; set; }
    }
}
