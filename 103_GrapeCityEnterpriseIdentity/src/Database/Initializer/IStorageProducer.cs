using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{

    /// <summary>
    /// Storage producer
    /// </summary>
    public interface IStorageProducer<TStorageModel> where TStorageModel : class
    {
        /// <summary>
        /// Produce data
        /// </summary>
        IEnumerable<TStorageModel> Produce();
    }
}
