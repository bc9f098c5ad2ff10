using System;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    /// <summary>
    /// Represents a validation result.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class ValidationResult
    {
        /// <summary>
        /// Gets or sets the "problems" associated with a model.
        /// </summary>
        public Message[] Messages { get; set; }

        /// <summary>
        /// Gets or sets the model validation status.
        /// </summary>
        public ValidationStatus Status { get; set; }
    }

    /// <summary>
    /// Base for model items that have a name and a description.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public abstract class ModelItemContract
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Describes an entity's default security filter, either as a reference to an existing filter
    /// or as an operation comparing an attribute with a user context value.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class SecurityFilterContract
    {
        public Guid Id { get; set; }

        public string FilterName { get; set; }

        ///  <summary>
        /// Gets or sets filter referenced by path.
        ///  </summary>
        public string ExistingFilterPath { get; set; }

        /// <summary>
        /// Gets or sets a reference to the single entity attribute for filters compared against literal value.
        /// </summary>
        public string AttributePath { get; set; }

        /// <summary>
        /// Gets or sets an expression with a user context key.
        ///  or literal value. For <c>startsWith</c> and <c>endsWith</c> filters literal value is used.
        ///  or <c>member.key</c> for membership filters.
        /// </summary>
        public string Expression
        {
            get; set;
        }

        /// <summary>
        /// Function name of the filter expression, for example startsWith or endsWith.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Returns null when the entity has no default filter or the filter has no attribute;
        /// throws when a filter of its own lacks a function expression.
        /// </summary>
        public static SecurityFilterContract CreateFromEntity(Entity entity)
        {
            if (entity.DefaultSecurityFilter == null)
                return null;

            GrapeCity.DataModel.SemanticModeling.Definition.Attribute attribute = entity.DefaultSecurityFilter.Attribute;
            if (attribute == null)
                return null;

            // An attribute owned by another entity means the filter is reused from elsewhere, so
            // only its path is returned.
            bool isExistingFilter = !ReferenceEquals(attribute.Entity, entity);
            // A null attribute name becomes an empty string.
            string filterName = attribute.Name ?? "";

            if (isExistingFilter)
            {
                string path = AttributeExtension.CreatePath(entity.DefaultSecurityFilter);
                return new SecurityFilterContract { Id = attribute.Id, FilterName = filterName, ExistingFilterPath = path };
            }

            // A filter defined on this entity must be a function call, since its operation and
            // arguments are read from it.
            if (attribute.Expression == null || !(attribute.Expression.Node is FunctionNode))
                throw new Exception("Filter expression is null");

            var function = attribute.Expression.Node as FunctionNode;
            string operation = function.FunctionName;
            var attributeReference = FindAttributeReference(function);

            return new SecurityFilterContract
            {
                Id = attribute.Id,
                FilterName = filterName,
                AttributePath = attributeReference == null ? null : attributeReference.Name,
                Expression = "UserContext." + SemanticExpressionHelper.GetUserContextKey(function),
                Operation = operation
            };
        }

        /// <summary>
        /// Returns the first argument that is an attribute reference with a resolved attribute, or
        /// null when there is none.
        /// </summary>
        private static GrapeCity.DataModel.SemanticModeling.Definition.Expression FindAttributeReference(FunctionNode function)
        {
            return function.Arguments.Where(x =>
            {
                var node = x.Node as AttributeReferenceNode;
                return node != null && node.Attribute != null;
            }).FirstOrDefault();
        }
    }

    /// <summary>
    /// Request data for changing a security filter; same fields as SecurityFilterContract but
    /// without the id.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class UpdateSecurityFilterContract
    {
        public string FilterName { get; set; }

        ///  <summary>
        /// Gets or sets filter referenced by path.
        ///  </summary>
        public string ExistingFilterPath { get; set; }

        /// <summary>
        /// Gets or sets a reference to the single entity attribute for filters compared against literal value.
        /// </summary>
        public string AttributePath { get; set; }

        /// <summary>
        /// Gets or sets an expression with a user context key.
        ///  or literal value. For <c>startsWith</c> and <c>endsWith</c> filters literal value is used.
        ///  or <c>member.key</c> for membership filters.
        /// </summary>
        public string Expression
        {
            get; set;
        }

        /// <summary>
        /// Operation.
        /// </summary>
        public string Operation { get; set; }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class ParameterValueContract
    {
        /// <summary>
        /// Gets or sets the expression to use as the parameter value.
        /// </summary>
        public ValueContract Value { get; set; }

        /// <summary>
        /// Gets or sets the parameter name.
        /// </summary>
        public string Label { get; set; }
    }

    /// <summary>
    /// Refers to a model attribute by its path.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class AttributeReferenceContract
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// Parameter value as a string; IsSpecial marks a value that is not a plain literal.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class ValueContract
    {
        public string StringValue { get; set; }

        /// <summary>
        /// When true, StringValue is not taken as a plain literal.
        /// </summary>
        public bool IsSpecial { get; set; }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class ParameterContract
    {
        /// <summary>
        /// Gets or sets the parameter name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the expression to use as the parameter value.
        /// </summary>
        public ValueContract Value { get; set; }

        /// <summary>
        /// Describes how the user is prompted for this parameter.
        /// </summary>
        public PromptContract PromptDescription { get; set; }
    }

    /// <summary>
    /// Prompt text, default, allowed values and whether null is accepted for a parameter.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
    public sealed class PromptContract
    {
        public string Prompt { get; set; }

        public ParameterValueContract DefaultValue { get; set; }

        /// <summary>
        /// Tells where the valid values come from, for example the ValidValues list or an attribute
        /// reference.
        /// </summary>
        public ParameterValidValuesDomain ValidValuesDomain { get; set; }

        public ParameterValueContract[] ValidValues { get; set; }

        public AttributeReferenceContract AttributeReference { get; set; }

        public bool AllowNull { get; set; }
    }
}
