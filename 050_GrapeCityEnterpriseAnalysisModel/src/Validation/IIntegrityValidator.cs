using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Validation
{
    /// <summary>
    /// Provides an interface for integrity validators.
    /// </summary>
    internal interface IIntegrityValidator
    {
        /// <summary>
        /// Checks the integrity of a data analysis model.
        /// </summary>
        /// <param name="dataAnalysisModel">A data analysis model</param>
        void Validate(IDataAnalysisModel dataAnalysisModel);
    }
}
