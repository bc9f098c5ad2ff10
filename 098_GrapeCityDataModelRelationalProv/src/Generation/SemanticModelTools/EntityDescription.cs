/*
 * Describes a semantic-model unit by a single required binding; unlike AttributeDescription it
 * carries no entity.
 */
using System;

using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public class EntityDescription : ISemanticModelUnitDescription
    {
        #region Fields

        private readonly Binding _binding;

        #endregion

        #region Constructors

        public EntityDescription(Binding binding)
        {
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            _binding = binding;
        }

        #endregion

        #region ISemanticModelUnitDescription members

        public Binding[] Bindings
        {
            // Returns a fresh one-element array on each read, so callers cannot replace the stored
            // binding through it.
            get { return new[] { _binding }; }
        }

        #endregion
    }
}
