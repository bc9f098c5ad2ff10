/*
 * Describes a semantic-model unit made of one entity and one binding, both required at
 * construction.
 */
using System;

using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public sealed class AttributeDescription : ISemanticModelUnitDescription
    {
        #region Fields

        private readonly Entity _entity;
        private readonly Binding _binding;

        #endregion

        #region Constructors

        public AttributeDescription(Entity entity, Binding binding)
        {
            // Null arguments are rejected here, so Entity and the element of Bindings are never
            // null.
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            _entity = entity;
            _binding = binding;
        }

        #endregion

        #region ISemanticModelUnitDescription members

        public Entity Entity
        {
            get { return _entity; }
        }

        public Binding[] Bindings
        {
            // Each read builds a new one-element array, so changing the returned array does not
            // alter the stored binding.
            get { return new[] { _binding }; }
        }

        #endregion
    }
}
