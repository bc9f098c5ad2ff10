namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
    /// <summary>
    /// Tracks one context value across rows so incremental retrieval can resume where the last one
    /// stopped.
    /// </summary>
    public interface IContextValueProvider
    {
        /// <summary>
        /// Get context value of current data row
        /// </summary>
        object GetValue(object[] dataRow);
        /// <summary>
        /// Accumulate the context value when retrieving incremental data.
        /// </summary>
        object Accumulate(object previous, object current);
        /// <summary>
        /// Encode and Decode convert the accumulated value to stored text and back.
        /// </summary>
        string Encode(object accumulatedValue);
        object Decode(string historicValue);
    }
}
