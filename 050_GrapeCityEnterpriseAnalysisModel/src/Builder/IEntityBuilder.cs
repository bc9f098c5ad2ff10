using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder
{
    /// <summary>
    /// Provides methods to create and configures an entity.
    /// </summary>
    public interface IEntityBuilder
    {
        /// <summary>
        /// Specifies a dataMember, a table, a view or an expression that is bound to current entity.
        /// </summary>
        /// <param name="binding">The dataMember, table, view or expression to bind</param>
        /// <param name="bindingType">Specifies the expression type of the binding. Default is DataMember.</param>
        /// <returns>The builder instance.</returns>
        IEntityBuilder SetBinding(string binding, EntityBindingType bindingType = EntityBindingType.DataMember);

        /// <summary>
        /// Adds an attribute to the current entity.
        /// </summary>
        /// <param name="attributeName">Name of the attribute</param>
        /// <param name="attributeBuilder">Attribute builder of the attribute</param>
        /// <returns>The builder instance.</returns>
        IEntityBuilder AddAttribute(string attributeName, Action<IAttributeBuilder> attributeBuilder);

        /// <summary>
        /// Specifies a flag to hide the entity.
        /// </summary>
        IEntityBuilder Hide();

        IEntityBuilder SetEntityId(string id);

        /// <summary>
        /// Sets the kind of data source the entity reads. A model of this version has one data
        /// source, which every entity reads, so this only has to name the kind the model uses.
        /// </summary>
        IEntityBuilder SetDataSource(DataSourceType dataSourceType);

        IEntityBuilder SetEntityParameterCollection(IEntityParameterCollection entityParameterCollection);
    }
}
