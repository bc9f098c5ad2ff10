/*
 * Builds an ILocalEntity from a preview view model, copying each attribute binding's name, binding
 * and CLR type name.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Extensions
{
    internal static class PreviewEntityViewModelExtensions
    {
        public static ILocalEntity ToLocalEntity(this PreviewEntityViewModel viewModel)
        {
            // There is no null check here, unlike the EntityViewModel version, so a null view
            // model throws.
            List<LocalAttributeImpl> attributes = new List<LocalAttributeImpl>();
            foreach (var a in viewModel.AttributeBindings)
            {
                attributes.Add(new LocalAttributeImpl()
                {
                    Name = a.Name,
                    Binding = a.Binding,
                    CLRDataTypeName = a.CLRDataTypeName
                });
            }

            // The entity's Id is taken from the entity binding's Binding string, and the Binding
            // property is left unset.
            return new LocalEntityImpl()
            {
                Id = viewModel.EntityBinding.Binding,
                Attributes = attributes
            };
        }
    }
}
