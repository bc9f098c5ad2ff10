using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Maps the model's enumerations to the designer's view-model ones and back, member by meaning.
    /// </summary>
    internal static class ViewModelEnumConverter
    {
        public static ViewModelAttributeLogicalDataType ToViewModel(this AttributeLogicalDataType dataType) => dataType switch
        {
            AttributeLogicalDataType.Numeric => ViewModelAttributeLogicalDataType.Number,
            AttributeLogicalDataType.Text => ViewModelAttributeLogicalDataType.Text,
            AttributeLogicalDataType.Boolean => ViewModelAttributeLogicalDataType.Boolean,
            AttributeLogicalDataType.Blob => ViewModelAttributeLogicalDataType.Binary,
            AttributeLogicalDataType.Guid => ViewModelAttributeLogicalDataType.GUID,
            AttributeLogicalDataType.Date => ViewModelAttributeLogicalDataType.Date,
            AttributeLogicalDataType.DateTime => ViewModelAttributeLogicalDataType.DateTime,
            _ => ViewModelAttributeLogicalDataType.Unknown
        };

        public static AttributeLogicalDataType ToModel(this ViewModelAttributeLogicalDataType dataType) => dataType switch
        {
            ViewModelAttributeLogicalDataType.Number => AttributeLogicalDataType.Numeric,
            ViewModelAttributeLogicalDataType.Text => AttributeLogicalDataType.Text,
            ViewModelAttributeLogicalDataType.Boolean => AttributeLogicalDataType.Boolean,
            ViewModelAttributeLogicalDataType.Binary => AttributeLogicalDataType.Blob,
            ViewModelAttributeLogicalDataType.GUID => AttributeLogicalDataType.Guid,
            ViewModelAttributeLogicalDataType.Date => AttributeLogicalDataType.Date,
            ViewModelAttributeLogicalDataType.DateTime => AttributeLogicalDataType.DateTime,
            _ => AttributeLogicalDataType.Unknown
        };

        public static AttributeViewLogicalDataType ToView(this AttributeLogicalDataType dataType)
            => (AttributeViewLogicalDataType)(int)dataType.ToViewModel();

        public static ViewModelAttributeBindingType ToViewModel(this AttributeBindingType bindingType)
            => bindingType == AttributeBindingType.Expression ? ViewModelAttributeBindingType.PrimitiveSQLExpression : ViewModelAttributeBindingType.DatabaseTableColumn;

        public static AttributeBindingType ToModel(this ViewModelAttributeBindingType bindingType)
            => bindingType == ViewModelAttributeBindingType.PrimitiveSQLExpression ? AttributeBindingType.Expression : AttributeBindingType.Native;

        public static ViewModelEntityBindingType ToViewModel(this EntityBindingType bindingType) => bindingType switch
        {
            EntityBindingType.Native => ViewModelEntityBindingType.DatabaseTable,
            EntityBindingType.Query => ViewModelEntityBindingType.CustomSQLTable,
            EntityBindingType.Embedded => ViewModelEntityBindingType.LocalEntity,
            _ => throw new InvalidOperationException($"Entity binding type {bindingType} has no designer counterpart.")
        };

        public static EntityBindingType ToModel(this ViewModelEntityBindingType bindingType) => bindingType switch
        {
            ViewModelEntityBindingType.DatabaseTable => EntityBindingType.Native,
            ViewModelEntityBindingType.CustomSQLTable => EntityBindingType.Query,
            ViewModelEntityBindingType.LocalEntity => EntityBindingType.Embedded,
            _ => throw new InvalidOperationException($"Entity binding type {bindingType} has no model counterpart.")
        };

        public static ViewModelSecurityFilterOperator ToViewModel(this SecurityFilterOperator @operator) => @operator switch
        {
            SecurityFilterOperator.Equals => ViewModelSecurityFilterOperator.Equal,
            SecurityFilterOperator.NotEquals => ViewModelSecurityFilterOperator.NotEqual,
            SecurityFilterOperator.In => ViewModelSecurityFilterOperator.In,
            _ => ViewModelSecurityFilterOperator.NotIn
        };

        public static SecurityFilterOperator ToModel(this ViewModelSecurityFilterOperator @operator) => @operator switch
        {
            ViewModelSecurityFilterOperator.Equal => SecurityFilterOperator.Equals,
            ViewModelSecurityFilterOperator.NotEqual => SecurityFilterOperator.NotEquals,
            ViewModelSecurityFilterOperator.In => SecurityFilterOperator.In,
            _ => SecurityFilterOperator.NotIn
        };

        public static ViewModelSecurityFilterContextType ToViewModel(this SecurityFilterContextType contextType)
            => contextType == SecurityFilterContextType.Organization ? ViewModelSecurityFilterContextType.OrganizationContextProperty : ViewModelSecurityFilterContextType.UserContextProperty;

        public static SecurityFilterContextType ToModel(this ViewModelSecurityFilterContextType contextType)
            => contextType == ViewModelSecurityFilterContextType.OrganizationContextProperty ? SecurityFilterContextType.Organization : SecurityFilterContextType.User;

        /// <summary>
        /// The first five relation types are listed in the same order in all three enumerations.
        /// </summary>
        public static ViewModelRelationType ToViewModel(this RelationType relationType)
            => relationType <= RelationType.MultiToOptional ? (ViewModelRelationType)(int)relationType : throw new InvalidOperationException($"Relation type {relationType} has no designer counterpart.");

        public static RelationViewType ToView(this RelationType relationType)
            => (RelationViewType)(int)relationType.ToViewModel();

        public static CalculatedExpressionViewType ToView(this CalculatedExpressionType type)
            => type == CalculatedExpressionType.Measure ? CalculatedExpressionViewType.Measure : CalculatedExpressionViewType.CalculatedColumn;

        public static ModelType ToModel(this ViewModelModelType modelType)
            => modelType == ViewModelModelType.CacheMode ? ModelType.CacheMode : ModelType.Live;
    }
}
