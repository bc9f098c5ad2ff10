using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Represents a sequence of relations (edges) from a entity (vertex) to another entity (vertex).
    /// The direction is ignored between vertexes.
    /// </summary>
    public interface IEntityPath
    {
        /// <summary>
        /// Gets the relations on this path.
        /// </summary>
        IReadOnlyList<IRelation> GetRelations();
        
        /// <summary>
        /// Reverses the direction of the path.
        /// </summary>
        IEntityPath Reverse();

        /// <summary>
        /// Gets the entities which this path passes through.
        /// </summary>
        IReadOnlyList<IEntity> GetVertexes();
    }
}
