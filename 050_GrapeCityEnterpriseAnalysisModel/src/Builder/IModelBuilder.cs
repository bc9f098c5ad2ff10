using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder
{
    /// <summary>
    /// Provides methods to create and configures a data analysis model.
    /// </summary>
    public interface IModelBuilder
    {
        /// <summary>
        /// Specifies an embedded datasource.
        /// </summary>
        /// <param name="datasource">Instance of the embedded datasource</param>
        /// <returns>The builder instance.</returns>
        IModelBuilder UseEmbeddedDatasource(IEmbeddedDataSource datasource);

        /// <summary>
        /// Specifies a referenced datasource.
        /// </summary>
        /// <param name="datasource">Instance of the referenced datasource</param>
        /// <returns>The builder instance.</returns>
        IModelBuilder UseReferencedDatasource(IReferencedDatasource datasource);

        /// <summary>
        /// Adds an entity to the current model.
        /// </summary>
        /// <param name="entityName">Name of the entity</param>
        /// <param name="entityBuilder">Entity builder of the entity</param>
        /// <returns>The builder instance.</returns>
        IModelBuilder AddEntity(string entityName, Action<IEntityBuilder> entityBuilder);

        /// <summary>
        /// Adds a relation to the current model.
        /// </summary>
        /// <param name="relationName">Name of the relation</param>
        /// <param name="relationBuilder">Relation builder of the relation</param>
        /// <returns>The builder instance.</returns>
        IModelBuilder AddRelation(string relationName, Action<IRelationBuilder> relationBuilder);

        /// <summary>
        /// Creates a new data analysis model that reflects current builder settings.
        /// And validates its integrity.
        /// </summary>
        /// <returns>Instance of a new data analysis model.</returns>
        IDataAnalysisModel Build();

        /// <summary>
        /// Marks an entity as loaded incrementally, by the values of one of its attributes.
        /// </summary>
        IModelBuilder AddIncrementalEntity(string entityId, string attributeId);
    }
}
