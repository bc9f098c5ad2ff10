using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Decides whether a dataset model supports incremental update.
    /// </summary>
    public interface IIncrementalUpdatableDatasetChecker
    {
        bool SupportIncrementalUpdate(DataSetDocument datasetModel);
    }
}
