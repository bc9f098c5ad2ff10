namespace GrapeCity.Enterprise.Identity.Database.Initializer
{

    /// <summary>
    /// Storage factory
    /// </summary>
    public interface IStorageFactory<TStorageModel> where TStorageModel : class
    {
        /// <summary>
        /// Get data producer
        /// </summary>
        IStorageProducer<TStorageModel> GetProducer();
    }
}
