using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using ProviderEntityParameterDataType = GrapeCity.Enterprise.AnalysisModel.Provider.Facade.EntityParameterDataType;
using ServiceEntityParameterDataType = GrapeCity.Enterprise.AnalysisService.Facade.EntityParameterDataType;
using ProviderEntityParameter = GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IEntityParameter;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Extensions
{
    /// <summary>
    /// The value type a data source gives an entity parameter, in the model's and the analysis
    /// service's terms.
    /// </summary>
    internal static class EntityParameterDataTypeExtensions
    {
        public static EntityParameterViewModel ToEntityParameterViewModel(this ProviderEntityParameter parameter) => new EntityParameterViewModel
        {
            ParameterName = parameter.ParameterName,
            ValueType = parameter.ValueType.ToLogicalDataType(),
            LiteralValue = parameter.LiteralValue,
            IsMultivalued = parameter.IsMultivalued
        };

        public static AttributeLogicalDataType ToLogicalDataType(this ProviderEntityParameterDataType dataType) => dataType switch
        {
            ProviderEntityParameterDataType.Integer => AttributeLogicalDataType.Number,
            ProviderEntityParameterDataType.Float => AttributeLogicalDataType.Number,
            ProviderEntityParameterDataType.Bit => AttributeLogicalDataType.Boolean,
            ProviderEntityParameterDataType.String => AttributeLogicalDataType.Text,
            ProviderEntityParameterDataType.DateTime => AttributeLogicalDataType.DateTime,
            _ => throw new InvalidOperationException("Unsupported EntityParameterDataType enumeration value.")
        };

        public static ServiceEntityParameterDataType ToServiceDataType(this ProviderEntityParameterDataType dataType) => dataType switch
        {
            ProviderEntityParameterDataType.Integer => ServiceEntityParameterDataType.Number,
            ProviderEntityParameterDataType.Float => ServiceEntityParameterDataType.Number,
            ProviderEntityParameterDataType.Bit => ServiceEntityParameterDataType.Boolean,
            ProviderEntityParameterDataType.String => ServiceEntityParameterDataType.Text,
            ProviderEntityParameterDataType.DateTime => ServiceEntityParameterDataType.DateTime,
            _ => throw new InvalidOperationException("Unsupported EntityParameterDataType enumeration value.")
        };
    }
}
