using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// This interface provides method to build data analysis model with 
    ///  given DataSource.
    /// </summary>
    public interface IAutoModelBuilder
    {
        /// <summary>
        /// Builds data analysis model with given DataSource.
        /// </summary>
        public IDataAnalysisModel MapToModel(IDataSource datasource);

        /// <summary>
        /// Builds a model of the given type over an embedded data source with the given id.
        /// </summary>
        public IDataAnalysisModel MapToModel(string dataSourceId, IEmbeddedDataSource datasource, bool notFilterUnsupported, ModelType modelType);

    }
}
