using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder
{
    /// <summary>
    /// Provides methods to create and configures a relation.
    /// </summary>
    public interface IRelationBuilder
    {
        /// <summary>
        /// Sets a relation type.
        /// </summary>
        /// <param name="type">The relation type.</param>
        /// <returns>The builder instance.</returns>
        IRelationBuilder SetRelationType(RelationType type);

        /// <summary>
        /// Sets an entity and attributes on the source side.
        /// </summary>
        /// <param name="entitySelector">A selector function that returns an entity on the source side.</param>
        /// <param name="attributeSelectors">Selector functions that return attributes on the source side.</param>
        /// <returns>The builder instance.</returns>
        /// <remarks>
        /// The entity returned from <paramref name="entitySelector"/> must be included in the <paramref name="attributeSelectors"/>. 
        /// </remarks>
        IRelationBuilder SetSource(Func<IModel, IEntity> entitySelector, params Func<IEntity, IAttribute>[] attributeSelectors);

        /// <summary>
        /// Sets an entity and attributes on the target side.
        /// </summary>
        /// <param name="entitySelector">A selector function that returns an entity on the target side.</param>
        /// <param name="attributeSelectors">Selector functions that return attributes on the target side.</param>
        /// <returns>The builder instance.</returns>
        /// <remarks>
        /// The entity returned from <paramref name="entitySelector"/> must be included in the <paramref name="attributeSelectors"/>. 
        /// </remarks>
        IRelationBuilder SetTarget(Func<IModel, IEntity> entitySelector, params Func<IEntity, IAttribute>[] attributeSelectors);

        /// <summary>
        /// Enables cross filtering in both directions. Integrity code 96031 requires this on
        /// one-to-one relations.
        /// </summary>
        IRelationBuilder EnableBiDirectionCrossFiltering();
        /// <summary>
        /// Marks the relation as inactive. Like the other members, it returns the same builder so
        /// calls can be chained.
        /// </summary>
        IRelationBuilder Deactive();
    }
}
