/*
 * Turns a view model that is bound to a local entity into an ILocalEntity, copying the entity's
 * Id, its binding and each attribute's name, binding and CLR type name.
 */
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using System.Collections.Generic;
using System.Runtime;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Extensions
{
    internal static class EntityViewModelExtensions
    {
        public static ILocalEntity ToLocalEntity(this EntityViewModel viewModel)
        {
            // Both a null view model and one bound some other way give null, so callers must check
            // the result before using it.
            if (viewModel == null || viewModel.BindingType != ViewModelEntityBindingType.LocalEntity)
            {
                return null;
            }

            List<LocalAttributeImpl> attributes = new List<LocalAttributeImpl>();
            // Attributes are copied in their original order, one LocalAttributeImpl each.
            viewModel.Attributes.ForEach(a =>
            {
                attributes.Add(new LocalAttributeImpl()
                {
                    Name = a.Name,
                    Binding = a.Binding,
                    CLRDataTypeName = a.CLRDataTypeName
                });
            });

            return new LocalEntityImpl()
            {
                Id = viewModel.Id,
                Binding = viewModel.Binding,
                Attributes = attributes
            };
        }
    }
}
