using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Entity Parameter to describe the <see cref="SemanticModeling.Semantic.Definition.DAPs.EntityProcedureParameter"/> in Semantic Model.
    /// This is used to wrap <see cref="SemanticModeling.Semantic.Definition.DAPs.EntityProcedureParameter"/> for new entity procedure configure UI.
    /// </summary>
    public sealed class EntityProcedureUiParameter
    {
        /// <summary>
        /// Parameter Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indicates whether this parameter is a special paramter
        /// </summary>
        public bool IsSpecial { get; set; }

        /// <summary>
        /// Value of parameter
        /// </summary>
        /// <remarks>
        /// Remarks to new generation client: 
        /// If this parameter is special, it can only assigned with one of the values in special parameter list.
        /// </remarks>
        public string Value { get; set; }

        /// <summary>
        /// Prompt message of parameter
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// Default value of parameter
        /// </summary>
        /// <remarks>
        /// Remarks to new generation client: 
        /// If this parameter is special, it can only assigned with one of the values in special parameter list.
        /// </remarks>
        public EntityProcedureUiParameterValue DefaultValue { get; set; }

        /// <summary>
        /// Legal values of parameter
        /// </summary>
        /// <remarks>
        /// This property will overwrite <see cref="EntityProcedureUiParameter.ValidValues" />
        /// </remarks>
        public EntityProcedureUiParameterValidValuesDomain ValidValuesDomain { get; set; }

        /// <summary>
        /// Legal values of parameter
        /// </summary>
        /// <remarks>
        /// Remarks to new generation client: 
        /// This property is deprecated! Please use <see cref="EntityProcedureUiParameter.ValidValuesDomain" /> instead!
        /// </remarks>
        public IEnumerable<EntityProcedureUiParameterValue> ValidValues { get; set; }

        /// <summary>
        /// Attribute reference for this parameter.
        /// </summary>
        public EntityProcedureUiAtributeReference AttributeReference { get; set; }

        /// <summary>
        /// Indicates whether this parameter's value could be null.
        /// </summary>
        public bool AllowNull { get; set; }
    }

    /// <summary>
    /// Entity parameter value for describing the <see cref="SemanticModeling.Semantic.Definition.DAPs.EntityProcedureParameter"/>
    /// </summary>
    public sealed class EntityProcedureUiParameterValue
    {
        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Label 
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Indicates whether this value is special
        /// </summary>
        public bool IsSpecial { get; set; }
    }

    /// <summary>
    /// Attribute reference for describing the reference used to generate parameter's value list.
    /// </summary>
    public sealed class EntityProcedureUiAtributeReference
    {
        /// <summary>
        /// Reference name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Reference path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Values which come from the reference
        /// </summary>
        public IEnumerable<EntityProcedureUiParameterValue> Values { get; set; }
    }

    /// <summary>
    /// Binding description
    /// </summary>
    public sealed class RelationEntityDescription
    {
        /// <summary>
        /// Binding name
        /// </summary>
        public string Binding { get; set; }

        /// <summary>
        /// Entity name
        /// </summary>
        public string Entity { get; set; }

        /// <summary>
        /// Entity Id
        /// </summary>
        public Guid EntityId { get; set; }

        /// <summary>
        /// Entity description
        /// </summary>
        public string ActAs { get; set; }

        /// <summary>
        /// Binding description
        /// </summary>
        public string Description { get; set; }
    }
}
