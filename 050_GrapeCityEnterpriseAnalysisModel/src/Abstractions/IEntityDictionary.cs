using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Provides methods to search ancestor entities.
    /// </summary>
    public interface IEntityDictionary
    {
        /// <summary>
        /// Gets an ancestor entity by name.
        /// </summary>
        /// <param name="name">The name of the target entity.</param>
        /// <returns>
        /// The target entity instance. If the entity is not found, returns null.
        /// </returns>
        [SuppressMessage("Microsoft.Naming", "CA1716")]
        IEntity FindEntityByName(string name);
    }
}
