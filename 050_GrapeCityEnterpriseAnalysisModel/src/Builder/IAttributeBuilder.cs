using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder
{
    /// <summary>
    /// Provides methods to create and configures an attribute.
    /// </summary>
    public interface IAttributeBuilder
    {
        /// <summary>
        /// Specifies a dataMember, a column or an expression that is bound to current attribute.
        /// </summary>
        /// <param name="binding">The dataMember, column or expression to bind</param>
        /// <param name="bindingType">Specifies the expression type of the binding. Default is DataMember.</param>
        /// <returns>The builder instance.</returns>
        IAttributeBuilder SetBinding(string binding, AttributeBindingType bindingType = AttributeBindingType.DataMember);

        /// <summary>
        /// Specifies the logical data type of current attribute.
        /// </summary>
        /// <param name="dataType">Logical data type</param>
        /// <returns>The builder instance.</returns>
        IAttributeBuilder SetDataType(AttributeLogicalDataType dataType);

        /// <summary>
        /// Adds a security filter to current attribute.
        /// </summary>
        /// <param name="operator">The comparison operator used by the filter.</param>
        /// <param name="contextType">The type of the context property.</param>
        /// <param name="contextPropertyName">The name of the context property.</param>
        /// <returns>The builder instance.</returns>
        IAttributeBuilder AddSecurityFilter(SecurityFilterOperator @operator, SecurityFilterContextType contextType, string contextPropertyName);

        /// <summary>
        /// Specifies if values of current attribute must be unique.
        /// </summary>
        /// <param name="flag">Unique -> true; Not unique -> false</param>
        /// <returns>The builder instance.</returns>
        IAttributeBuilder IsUnique(bool flag);

        /// <summary>
        /// Specifies if values of current attribute can be null.
        /// </summary>
        /// <param name="flag">Nullable -> true; Not Nullable -> false</param>
        /// <returns>The builder instance.</returns>
        IAttributeBuilder IsNullable(bool flag);
        /// <summary>
        /// Specifies a flag to hide the attribute.
        /// </summary>
        IAttributeBuilder Hide();

        IAttributeBuilder SetAttributeId(string id);

        IAttributeBuilder SetCLRDataType(string clrDataTypeName);

        IAttributeBuilder SetIsDate(bool isDate);

        IAttributeBuilder SetDataVizAIHint(DataVizAIHint hint);

        /// <summary>
        /// Sets the column name in the data source of a renamed attribute.
        /// </summary>
        IAttributeBuilder SetOriginName(string originName);

        /// <param name="flag">Date-time values carry a time zone -> true; they don't -> false; unknown -> null</param>
        IAttributeBuilder IsContainTimeZone(bool? flag);
    }
}
