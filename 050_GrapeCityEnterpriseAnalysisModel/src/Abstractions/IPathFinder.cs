namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Provides methods to find relations and paths between entities which are ignorant of direction.
    /// </summary>
    public interface IPathFinder
    {
        /// <summary>
        /// Finds the shortest path to travel from an entity to another entity, regardless of direction.
        /// </summary>
        /// <param name="baseEntity">The base entity.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <returns>
        /// The shortest path between entities. If target entity is not found, returns null.
        /// </returns>
        IEntityPath FindPathIgnoringDirection(IEntity baseEntity, IEntity targetEntity);

        /// <summary>
        /// Finds a relation by name.
        /// </summary>
        /// <param name="name">The name of the target relation.</param>
        /// <returns>
        /// A relation that has the specified name. If not found, returns null.
        /// </returns>
        IRelation FindRelationByName(string name);

        /// <summary>
        /// Finds an entity by name.
        /// </summary>
        /// <param name="entityName">The name of the target entity.</param>
        /// <returns>
        /// An entity that has the specified name. If not found, returns null.
        /// </returns>
        IEntity FindEntityByName(string entityName);
    }
}
